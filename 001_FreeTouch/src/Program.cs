using System;
using System.Windows.Forms;

namespace FreeTouch
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. Any argument forces calibration on the first
        /// connect.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain(args.Length > 0));
        }
    }
}
