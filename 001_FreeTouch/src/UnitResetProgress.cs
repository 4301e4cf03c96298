/*
 * Shows a topmost dialog with a message and a marquee progress bar, and closes itself when a timer
 * set to the given milliseconds fires once. ControlBox is off, so the title bar offers no close
 * button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FreeTouch
{
    /// <summary>
    /// A small window with a message and a moving progress bar that closes itself after the time
    /// given.
    /// </summary>
    public class UnitResetProgress : Form
    {
        private readonly Timer closeTimer = new Timer();

        public UnitResetProgress(string title, string message, int milliseconds)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            TopMost = true;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 80);

            Label label = new Label { Text = message, Location = new Point(12, 12), Size = new Size(296, 20) };
            ProgressBar progress = new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 44), Size = new Size(296, 20) };
            Controls.Add(label);
            Controls.Add(progress);

            // A Windows Forms timer needs an interval of at least 1, so a zero or negative
            // milliseconds value makes this assignment throw.
            closeTimer.Interval = milliseconds;
            // The tick disables the timer before closing, so Close runs only once.
            closeTimer.Tick += delegate { closeTimer.Enabled = false; Close(); };
            closeTimer.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is disposed only on an explicit Dispose, not when a finalizer runs.
            if (disposing) closeTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
