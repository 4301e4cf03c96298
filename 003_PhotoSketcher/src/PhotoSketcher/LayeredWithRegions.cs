using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// A skinned borderless window whose look is one bitmap: the images of its picture boxes back
    /// to front, then what its Paint handlers draw (the strokes over the photo). The bitmap is its
    /// background, its opaque pixels are its region, and each picture box shows its own part of
    /// the bitmap, so the strokes are seen over the photo box too.
    /// </summary>
    public class LayeredWithRegions : Form
    {
        private Bitmap layer;

        public LayeredWithRegions()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.Black;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is PictureBox)
            {
                e.Control.Paint += Child_Paint;
            }
        }

        /// <summary>
        /// Draws the window anew and takes its region from the result.
        /// </summary>
        public void UpdateLayeredBitmap()
        {
            if (!DrawLayer())
            {
                return;
            }
            Region = OpaqueRegion(layer);
            ShowLayer();
        }

        /// <summary>
        /// Draws the window anew with the region it has, as while a stroke is drawn.
        /// </summary>
        public void RefreshLayeredBitmap()
        {
            if (DrawLayer())
            {
                ShowLayer();
            }
        }

        /// <summary>
        /// Clips each picture box to the opaque part of its image.
        /// </summary>
        public void UpdateControlsRegions()
        {
            foreach (Control control in Controls)
            {
                RegionHelper.ApplyPictureBoxRegion(control as PictureBox);
            }
        }

        private bool DrawLayer()
        {
            if (ClientSize.Width <= 0 || ClientSize.Height <= 0)
            {
                return false;
            }
            Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Transparent);
                // Controls[0] is in front, so the last one is drawn first.
                for (int i = Controls.Count - 1; i >= 0; i--)
                {
                    PictureBox box = Controls[i] as PictureBox;
                    PenPictureBox penBox = box as PenPictureBox;
                    if (box == null || !box.Visible || (penBox != null && !penBox.Visible))
                    {
                        continue;
                    }
                    if (box.BackColor.A == 255)
                    {
                        using (Brush brush = new SolidBrush(box.BackColor))
                        {
                            g.FillRectangle(brush, box.Bounds);
                        }
                    }
                    if (box.Image != null)
                    {
                        DrawBoxImage(g, box);
                    }
                }
                OnPaint(new PaintEventArgs(g, ClientRectangle));
            }
            Bitmap old = layer;
            layer = bitmap;
            if (old != null)
            {
                old.Dispose();
            }
            return true;
        }

        private static void DrawBoxImage(Graphics g, PictureBox box)
        {
            Rectangle bounds = box.Bounds;
            switch (box.SizeMode)
            {
                case PictureBoxSizeMode.StretchImage:
                    g.DrawImage(box.Image, bounds);
                    break;
                case PictureBoxSizeMode.Zoom:
                    float zoom = System.Math.Min((float)bounds.Width / box.Image.Width, (float)bounds.Height / box.Image.Height);
                    SizeF size = new SizeF(box.Image.Width * zoom, box.Image.Height * zoom);
                    g.DrawImage(box.Image, bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
                    break;
                case PictureBoxSizeMode.CenterImage:
                    g.DrawImage(box.Image, bounds.X + (bounds.Width - box.Image.Width) / 2, bounds.Y + (bounds.Height - box.Image.Height) / 2, box.Image.Width, box.Image.Height);
                    break;
                default:
                    g.SetClip(bounds);
                    g.DrawImage(box.Image, bounds.X, bounds.Y, box.Image.Width, box.Image.Height);
                    g.ResetClip();
                    break;
            }
        }

        private void ShowLayer()
        {
            BackgroundImage = layer;
            Invalidate(true);
        }

        /// <summary>
        /// A picture box paints its part of the window's bitmap over its own image.
        /// </summary>
        private void Child_Paint(object sender, PaintEventArgs e)
        {
            Control box = (Control)sender;
            if (layer != null)
            {
                e.Graphics.DrawImage(layer, new Rectangle(Point.Empty, box.Size), box.Bounds, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// The region of the fully opaque pixels, row by row.
        /// </summary>
        private static Region OpaqueRegion(Bitmap bitmap)
        {
            GraphicsPath path = new GraphicsPath();
            BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                int[] row = new int[bitmap.Width];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < row.Length; x++)
                    {
                        if ((row[x] >> 24 & 0xFF) != 255)
                        {
                            continue;
                        }
                        int start = x;
                        while (x < row.Length && (row[x] >> 24 & 0xFF) == 255)
                        {
                            x++;
                        }
                        path.AddRectangle(new Rectangle(start, y, x - start, 1));
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return new Region(path);
        }
    }
}
