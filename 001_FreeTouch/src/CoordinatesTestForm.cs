using System.Windows.Forms;

namespace FreeTouch
{
    /// <summary>
    /// The window of the hidden Test menu item.
    /// </summary>
    public class CoordinatesTestForm : Form
    {
        public CoordinatesTestForm()
        {
            Text = "Coordinates Test";
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
