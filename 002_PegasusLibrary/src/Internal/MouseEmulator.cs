using System.Collections.Concurrent;
using System.Drawing;
using System.Windows.Forms;

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// Holds the mouse emulation setting of the device. While it is on, the pen in contact moves
    /// the system cursor by its own motion, as a mouse moves it.
    /// </summary>
    internal static class MouseEmulator
    {
        private static Point last;

        public static bool Enabled { get; set; }

        /// <summary>
        /// A pen down only marks where the motion starts; each move after it moves the cursor.
        /// </summary>
        public static void PenContact(int x, int y, bool penDown)
        {
            if (Enabled && !penDown)
            {
                Mouse.MouseMove(x - last.X, y - last.Y, true);
            }
            last = new Point(x, y);
        }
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
    /// thread, so posted messages reach Core.ProcessMsesages there, in the order they were posted.
    /// </summary>
    internal class UserMessageLoopForm : Form
    {
        private readonly ConcurrentQueue<Message> messages = new ConcurrentQueue<Message>();

        public UserMessageLoopForm()
        {
            CreateHandle();
        }

        /// <summary>
        /// Queues the message for the UI thread. Mono may run BeginInvoke calls out of order, so
        /// each one takes whatever is queued, oldest first.
        /// </summary>
        public void PostMessage(int msg, int wParam, int lParam)
        {
            messages.Enqueue(Message.Create(Handle, msg, (System.IntPtr)wParam, (System.IntPtr)lParam));
            BeginInvoke((MethodInvoker)DispatchMessages);
        }

        private void DispatchMessages()
        {
            Message m;
            while (messages.TryDequeue(out m))
            {
                WndProc(ref m);
            }
        }

        protected override void WndProc(ref Message m)
        {
            Core.ProcessMsesages(ref m);
            base.WndProc(ref m);
        }
    }
}
