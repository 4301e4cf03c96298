using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace PhotoSketcher
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application. The first argument is the photo to open. When
        /// the program already runs, the photo is handed to that window through WM_COPYDATA and
        /// this start ends.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Common.FileNameArgument = args[0];
            }

            bool firstInstance;
            using (Mutex running = new Mutex(true, "PhotoSketcher.Running", out firstInstance))
            {
                if (!firstInstance)
                {
                    SendToRunningInstance(Common.FileNameArgument ?? "");
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
        }

        private static void SendToRunningInstance(string FileName)
        {
            IntPtr window = Win32.FindWindow(null, Strings.Translate("ProductName"));
            if (window == IntPtr.Zero)
            {
                return;
            }

            Win32.CopyDataStruct data = new Win32.CopyDataStruct();
            data.lpData = Marshal.StringToHGlobalUni(FileName);
            data.cbData = (FileName.Length + 1) * 2;
            try
            {
                Win32.SendMessage(window, Win32.WM_COPYDATA, IntPtr.Zero, ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(data.lpData);
            }
        }
    }
}
