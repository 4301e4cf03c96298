using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// A small window with a moving progress bar, shown while the photo goes up to a service.
    /// </summary>
    public class UploadProgressBar : Form
    {
        public UploadProgressBar(string service)
        {
            Text = service;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 70);
            Controls.Add(new Label { Text = "Uploading to " + service + "...", Location = new Point(12, 12), Size = new Size(296, 20) });
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 38), Size = new Size(296, 20) });
        }
    }
}
