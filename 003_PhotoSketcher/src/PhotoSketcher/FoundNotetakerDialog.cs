/*
 * Tells the user, in a small top-most dialog with a translated title and message, that the pen was
 * found; Check opens it without waiting, and a static flag lets it do so only once while the
 * process runs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// Tells, once a run, that the pen was found.
    /// </summary>
    public class FoundNotetakerDialog : Form
    {
        /// <summary>
        /// Set before the first dialog opens and never cleared, so later Check calls do nothing,
        /// even after that dialog has closed.
        /// </summary>
        private static bool shown;

        private FoundNotetakerDialog()
        {
            Text = Strings.Translate("ProductName");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(320, 90);
            Controls.Add(new Label { Text = Strings.Translate("FoundNotetakerMsg"), Location = new Point(12, 12), Size = new Size(296, 36) });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(233, 56) };
            // Check shows this form modelessly, and a button's DialogResult does not close a
            // modeless form, so the click closes it directly.
            ok.Click += delegate { Close(); };
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>
        /// Shows the dialog, without waiting, the first time it is asked.
        /// </summary>
        public static void Check()
        {
            if (!shown)
            {
                shown = true;
                new FoundNotetakerDialog().Show();
            }
        }
    }
}
