using System;
using System.Windows.Forms;

namespace FreeTouch
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. Any argument forces calibration on the first
        /// connect. The main form is never shown (Mono does not honour its TransparencyKey): only
        /// the tray icon shows, and the program ends when Exit closes the form.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            frmMain main = new frmMain(args.Length > 0);
            main.Disposed += delegate { Application.ExitThread(); };
            Application.Run();
        }
    }
}
