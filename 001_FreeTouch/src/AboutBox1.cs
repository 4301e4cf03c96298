/*
 * Builds a fixed-size dialog in code that shows the product name and version, the firmware version
 * passed in, and one button. Chinese text is used only when language is exactly "Chinese"; any
 * other value, null included, gives English.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FreeTouch
{
    /// <summary>
    /// The about box: the product, its version and the firmware version of the pen, in English or
    /// Chinese.
    /// </summary>
    public class AboutBox1 : Form
    {
        public AboutBox1(string firmwareVersion, string language)
        {
            bool chinese = language == "Chinese";
            Text = (chinese ? "关于 " : "About ") + Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 120);

            Label product = new Label { Text = Application.ProductName + " " + Application.ProductVersion, Location = new Point(12, 12), Size = new Size(296, 20) };
            Label firmware = new Label { Name = "labelFirmware", Text = (chinese ? "固件版本: " : "Firmware version: ") + firmwareVersion, Location = new Point(12, 40), Size = new Size(296, 40) };
            // A button with DialogResult set closes a modal ShowDialog with OK without a click
            // handler.
            Button ok = new Button { Text = chinese ? "确定" : "OK", DialogResult = DialogResult.OK, Location = new Point(233, 85) };
            Controls.Add(product);
            Controls.Add(firmware);
            Controls.Add(ok);
            // Making the same button the accept and cancel button means Enter and Escape both
            // close the dialog with OK.
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
