/*
 * Looks up strings by key in the assembly's embedded UpdateResources table, for the culture last
 * set through Lang, starting from the invariant culture.
 */
using System.Globalization;
using System.Resources;

namespace RentaZo.UpdateRunner
{
    internal static class UpdateResourceManager
    {
        private static ResourceManager resources = new ResourceManager("RentaZo.UpdateRunner.UpdateResources", typeof(UpdateResourceManager).Assembly);
        private static CultureInfo culture = CultureInfo.InvariantCulture;

        public static string Lang
        {
            set
            {
                // The culture is static, so each set applies to every later lookup in the process.
                culture = new CultureInfo(value);
            }
        }

        public static string GetString(string key)
        {
            return resources.GetString(key, culture);
        }
    }
}
