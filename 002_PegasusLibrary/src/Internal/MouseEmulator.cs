using System.Drawing;
using System.Windows.Forms;

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// Holds the mouse emulation setting of the device.
    /// </summary>
    internal static class MouseEmulator
    {
        public static bool Enabled { get; set; }
    }

    /// <summary>
    /// Moves the system cursor.
    /// </summary>
    internal static class Mouse
    {
        /// <summary>
        /// Relative moves add dx and dy to the cursor position; absolute ones put it there.
        /// </summary>
        public static void MouseMove(int dx, int dy, bool relative)
        {
            Point position = relative ? Cursor.Position : Point.Empty;
            Cursor.Position = new Point(position.X + dx, position.Y + dy);
        }
    }

    /// <summary>
    /// A form that is never shown. Its handle is made on the thread that first uses Core, the UI
    /// thread, so posted messages reach Core.ProcessMsesages there.
    /// </summary>
    internal class UserMessageLoopForm : Form
    {
        public UserMessageLoopForm()
        {
            CreateHandle();
        }

        public void PostMessage(int msg, int wParam, int lParam)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                Message m = Message.Create(Handle, msg, (System.IntPtr)wParam, (System.IntPtr)lParam);
                WndProc(ref m);
            });
        }

        protected override void WndProc(ref Message m)
        {
            Core.ProcessMsesages(ref m);
            base.WndProc(ref m);
        }
    }
}
