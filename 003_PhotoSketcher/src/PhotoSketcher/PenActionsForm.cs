/*
 * Builds a chooser of six pen widths as picture boxes stacked 40 pixels apart. The form paints a
 * sample line of each width at each box's bounds and frames the one that matches PenWidthID. The
 * caller sets PenWidthID before showing the form and reads it after the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// The pen actions window: six widths, 1 to 6. A tap or click on one sets PenWidthID and
    /// closes it; Escape closes it unchanged.
    /// </summary>
    public class PenActionsForm : LayeredWithRegions
    {
        /// <summary>
        /// Indexed by width, so slot 0 stays empty and slots 1 to 6 hold the buttons.
        /// </summary>
        private readonly PenPictureBox[] widthButtons = new PenPictureBox[7];

        public int PenWidthID { get; set; }

        public PenActionsForm()
        {
            Text = Strings.Translate("PenWidth");
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            KeyPreview = true;
            // Six rows of 40 pixels plus a 10-pixel margin give 250 pixels. The last button starts
            // at 5 + 5·40 = 205 and ends at 241.
            ClientSize = new Size(130, 6 * 40 + 10);
            for (int width = 1; width <= 6; width++)
            {
                PenPictureBox button = new PenPictureBox();
                button.Bounds = new Rectangle(5, 5 + (width - 1) * 40, 120, 36);
                button.BackColor = Color.White;
                // Tag holds the width as a boxed int, which the click handler unboxes into
                // PenWidthID.
                button.Tag = width;
                button.Click += WidthButton_Click;
                widthButtons[width] = button;
                Controls.Add(button);
            }
            Paint += PenActionsForm_Paint;
            KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Escape) Close(); };
        }

        private void WidthButton_Click(object sender, EventArgs e)
        {
            PenWidthID = (int)((Control)sender).Tag;
            Close();
        }

        /// <summary>
        /// Each button shows a line of its width; the chosen one is framed.
        /// </summary>
        private void PenActionsForm_Paint(object sender, PaintEventArgs e)
        {
            for (int width = 1; width <= 6; width++)
            {
                Rectangle bounds = widthButtons[width].Bounds;
                using (Pen pen = new Pen(Common.PenColor, width))
                {
                    // A horizontal line through the row's centre, inset 15 pixels on each side. In
                    // the first row it runs at y = 5 + 36/2 = 23, from x 20 to x 110.
                    e.Graphics.DrawLine(pen, bounds.Left + 15, bounds.Top + bounds.Height / 2, bounds.Right - 15, bounds.Top + bounds.Height / 2);
                }
                if (width == PenWidthID)
                {
                    // Width and height less one keep the frame's right and bottom edges inside the
                    // bounds. A PenWidthID outside 1 to 6 frames nothing.
                    e.Graphics.DrawRectangle(Pens.Red, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                }
            }
        }
    }
}
