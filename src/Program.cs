using System;
using System.Windows.Forms;

namespace RentaZo.UpdateRunner
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // args[0] is the language and args[1] the installed major.minor.build.
            UpdateRunner ur = new UpdateRunner(args);
            ur.Update();
        }
    }
}
