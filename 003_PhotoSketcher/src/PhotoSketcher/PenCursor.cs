/*
 * Keeps one lazily created borderless, top-most, disabled form that shows the cursor image at
 * CursorLocation plus Offset. Setting CursorLocation and calling ShowCursor both go through Place.
 * Place does nothing until ShowCursor has been called and an Image is set. After that it shows the
 * window while the location lies in ClipRect and hides it otherwise. Setting Image alone neither
 * places nor shows the window, so a cursor shown before any image appears only at the next move.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// The pen's cursor: a small top-most borderless window with the cursor image that follows
    /// the pen. It shows only while shown and inside ClipRect. The window is disabled, so showing
    /// it never takes the focus: the keys keep reaching the window under it.
    /// </summary>
    public static class PenCursor
    {
        private static Form window;
        private static bool shown;
        private static Point cursorLocation;
        private static Image image;

        /// <summary>
        /// Tested against CursorLocation without Offset, so the image itself may reach past this
        /// rectangle.
        /// </summary>
        public static Rectangle ClipRect { get; set; }

        public static Point Offset { get; set; }

        public static Point CursorLocation
        {
            get { return cursorLocation; }
            set
            {
                cursorLocation = value;
                Place();
            }
        }

        public static Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Window.BackgroundImage = image;
                if (image != null)
                {
                    // The window takes the image's size. A null image clears the background and
                    // keeps the last size.
                    Window.Size = image.Size;
                }
            }
        }

        public static void ShowCursor()
        {
            shown = true;
            Place();
        }

        public static void HideCursor()
        {
            shown = false;
            // Checks the field rather than Window, so hiding before any use creates no form.
            if (window != null)
            {
                window.Hide();
            }
        }

        private static Form Window
        {
            get
            {
                if (window == null)
                {
                    window = new Form();
                    window.FormBorderStyle = FormBorderStyle.None;
                    window.StartPosition = FormStartPosition.Manual;
                    window.ShowInTaskbar = false;
                    window.TopMost = true;
                    // Disabled so that clicks and keys never go to this window.
                    window.Enabled = false;
                    window.Size = new Size(16, 16);
                }
                return window;
            }
        }

        private static void Place()
        {
            if (!shown || image == null)
            {
                return;
            }
            // Moved even when the point lies outside ClipRect. For example, location (100, 50)
            // with Offset (-8, -8) puts the window at (92, 42).
            Window.Location = new Point(cursorLocation.X + Offset.X, cursorLocation.Y + Offset.Y);
            if (ClipRect.Contains(cursorLocation))
            {
                // Calls Show only when the window is hidden, so each move of a visible cursor only
                // relocates it.
                if (!Window.Visible)
                {
                    Window.Show();
                }
            }
            else
            {
                Window.Hide();
            }
        }
    }
}
