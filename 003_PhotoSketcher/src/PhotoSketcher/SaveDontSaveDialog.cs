/*
 * Builds a fixed-size modal question box with a translated message and three buttons. Their
 * DialogResult values (Yes, No, Cancel) close the dialog and become ShowDialog's result.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// Asks whether to save the changes: Yes (save), No (don't save) or Cancel.
    /// </summary>
    public class SaveDontSaveDialog : Form
    {
        public SaveDontSaveDialog()
        {
            Text = Strings.Translate("ProductName");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 100);
            Controls.Add(new Label { Text = Strings.Translate("SaveDontSaveMsg"), Location = new Point(12, 12), Size = new Size(336, 36) });
            // The buttons sit 81 pixels apart on one row, with Save on the left.
            Button save = new Button { Text = Strings.Translate("Save"), DialogResult = DialogResult.Yes, Location = new Point(111, 62) };
            Button dontSave = new Button { Text = Strings.Translate("DontSave"), DialogResult = DialogResult.No, Location = new Point(192, 62) };
            Button cancel = new Button { Text = Strings.Translate("Cancel"), DialogResult = DialogResult.Cancel, Location = new Point(273, 62) };
            Controls.AddRange(new Control[] { save, dontSave, cancel });
            // Enter picks Save and Escape picks Cancel, whichever button has the focus.
            AcceptButton = save;
            CancelButton = cancel;
        }
    }
}
