/*
 * Clips a picture box to the fully opaque pixels of its bitmap, so the control's drawn and
 * clickable area follows the image outline. The path is built row by row from runs of alpha-255
 * pixels and is applied only when the image is shown unscaled at the control's origin.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PhotoSketcher
{
    internal static class RegionHelper
    {
        /// <summary>
        /// Builds a path covering the fully opaque pixels of the bitmap.
        /// </summary>
        static GraphicsPath CalculateControlGraphicsPath(Bitmap bitmap)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            int opaqueX = 0;

            //扫描每一个像素点，发现某一点非透明则获取该点坐标后开始找繁殖透明点，并作为宽度 再将高度设为1 加入Region
            for (int by = 0; by < bitmap.Height; by++)
            {
                opaqueX = 0;

                for (int bx = 0; bx < bitmap.Width; bx++)
                {
                    Color pixelColor = bitmap.GetPixel(bx, by);

                    // Only alpha 255 counts, so any partly transparent pixel, such as an
                    // anti-aliased edge, is left out of the region.
                    if (pixelColor.A == 255)
                    {
                        opaqueX = bx;

                        int tx = opaqueX;

                        // Example: alphas 0,255,255,128,255 in a row of width 5 give the
                        // rectangles (1,y,2,1) and (4,y,1,1).
                        while (++tx < bitmap.Width)
                        {
                            if (bitmap.GetPixel(tx, by).A < 255)
                            {
                                break;
                            }
                        }

                        graphicsPath.AddRectangle(new Rectangle(opaqueX, by, tx - opaqueX, 1));
                        // bx jumps to the first non-opaque pixel or the row end, and the loop
                        // increment then moves past it, since that pixel cannot start a run.
                        bx = tx;
                    }
                }
            }

            return graphicsPath;
        }

        /// <summary>
        /// Clips the picture box to the opaque area of its image.
        /// </summary>
        public static void ApplyPictureBoxRegion(PictureBox pictureBox)
        {
            // Non-Bitmap images such as metafiles give null here and leave the region unchanged.
            Bitmap image = pictureBox != null ? pictureBox.Image as Bitmap : null;

            if (pictureBox == null || image == null)
            {
                return;
            }

            //调整控件大小非图像大小控件尺寸重绘区域
            if (pictureBox.SizeMode == PictureBoxSizeMode.Normal ||
                pictureBox.SizeMode == PictureBoxSizeMode.AutoSize)
            {
                GraphicsPath graphicsPath = CalculateControlGraphicsPath(image);
                pictureBox.Region = new Region(graphicsPath);
                graphicsPath.Dispose();
            }
        }
    }
}
