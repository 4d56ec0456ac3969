/*
 * Holds a three-part version number that the runner bumps by Build to probe for updates and
 * formats as Major.Minor.Build for URLs and display.
 */
namespace RentaZo.UpdateRunner
{
	public class RentaZoVersion
	{
        public int Major = -1;
        public int Minor = -1;
        public int Build = -1;
        
        public RentaZoVersion()
		{
        }
        public RentaZoVersion(int major, int minor, int build)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
        }

        public override string ToString()
        {
            return Major.ToString() + "." + Minor.ToString() + "."+ Build.ToString() ;
        }
	}
}
