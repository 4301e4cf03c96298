/*
 * Wraps a System.Drawing Bitmap so pixels can be read and written through raw pointers. Callers
 * Lock the bitmap, which stores the BitmapData that GetPixel, SetPixel and GetIntensity address
 * through, then Unlock it afterwards; CopyTo and Dim do this pairing themselves. Only the 24bpp
 * RGB and 32bpp ARGB layouts are decoded. A bitmap comes from a size and format, from a file, or
 * from a capture of one screen.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace FreeTouch
{
    internal class FastBitmap : IDisposable, ICloneable
    {
        public Bitmap InternalBitmap;
        /// <summary>
        /// Set only between Lock and Unlock; null means unlocked, which lets Unlock and Dispose
        /// skip a second UnlockBits.
        /// </summary>
        private BitmapData _bitmapData;

        public FastBitmap(int width, int height, PixelFormat fmt)
        {
            InternalBitmap = new Bitmap(width, height, fmt);
        }

        public FastBitmap(string filename)
        {
            InternalBitmap = new Bitmap(filename);
        }

        public FastBitmap(Screen screen)
        {
            Rectangle bounds = screen.Bounds;
            InternalBitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(InternalBitmap))
            {
                // Copies from the screen's position on the desktop to the bitmap's origin, so a
                // monitor placed at (1920,0) lands at (0,0).
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
        }

        ~FastBitmap()
        {
            // Finalization only releases the lock and leaves the managed Bitmap to its own
            // finalizer.
            Dispose(false);
        }        

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            Unlock();
            if (disposing)
                InternalBitmap.Dispose();
        }

        private FastBitmap()
        {}
        
        public object Clone()
        {
            // The new wrapper holds whatever InternalBitmap.Clone returns and starts unlocked,
            // whatever the lock state of this one.
            return new FastBitmap {InternalBitmap = (Bitmap) this.InternalBitmap.Clone()};
        }

        public int Width
        {
            get { return InternalBitmap.Width; }
        }

        public int Height
        {
            get { return InternalBitmap.Height; }
        }

        public void Lock()
        {
            // Locks the whole image in its own pixel format, so GetPixel and SetPixel see the byte
            // layout they branch on.
            _bitmapData = InternalBitmap.LockBits(new Rectangle(0, 0, InternalBitmap.Width, InternalBitmap.Height),
                ImageLockMode.ReadWrite, InternalBitmap.PixelFormat);
        }

        public unsafe Color GetPixel(int x, int y)
        {
            if (_bitmapData.PixelFormat == PixelFormat.Format32bppArgb)
            {
                // Stride is the byte length of one row including padding; at x=2, y=1 with stride
                // 12 in 24bpp the offset is 12+6=18. Bytes sit in memory as B, G, R, A.
                byte* p = (byte*) _bitmapData.Scan0 + y*_bitmapData.Stride + x*4;
                return Color.FromArgb(*(p + 3), *(p + 2), *(p + 1), *(p + 0));
            }
            else if (_bitmapData.PixelFormat == PixelFormat.Format24bppRgb)
            {
                byte* p = (byte*) _bitmapData.Scan0 + y*_bitmapData.Stride + x*3;
                return Color.FromArgb(*(p + 2), *(p + 1), *(p + 0));
            }
            // Any other format yields Color.Empty, and SetPixel writes nothing for it.
            return Color.Empty;
        }

        public unsafe void SetPixel(int x, int y, Color c)
        {
            if (_bitmapData.PixelFormat == PixelFormat.Format32bppArgb)
            {
                byte* p = (byte*) _bitmapData.Scan0 + y*_bitmapData.Stride + x*4;
                *p = c.B;
                *(p + 1) = c.G;
                *(p + 2) = c.R;
                *(p + 3) = c.A;
            }
            else if (_bitmapData.PixelFormat == PixelFormat.Format24bppRgb)
            {
                byte* p = (byte*) _bitmapData.Scan0 + y*_bitmapData.Stride + x*3;
                *p = c.B;
                *(p + 1) = c.G;
                *(p + 2) = c.R;
            }
        }

        public void CopyTo(FastBitmap bitmap, int destx, int desty, int srcx, int srcy, int width, int height)
        {
            try
            {
                Lock();
                // A copy within one bitmap locks it once.
                if (bitmap != this)
                    bitmap.Lock();
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        Color color = GetPixel(srcx + j, srcy + i);
                        bitmap.SetPixel(destx + j, desty + i, color);
                    }
                }
            }
            finally
            {
                Unlock();
                // When bitmap is this, the first Unlock already cleared _bitmapData, so this call
                // does nothing.
                bitmap.Unlock();
            }
        }

        public byte GetIntensity(int x, int y)
        {
            Color c = GetPixel(x, y);
            // The weights sum to 1.0, so white gives 255.5 and truncates to 255; the added 0.5
            // rounds, so pure red's 76.5 becomes 77.
            return (byte) ((c.R*0.3) + (c.G*0.59) + (c.B*0.11) + 0.5);
        }

        public void Unlock()
        {
            if (_bitmapData != null)
            {
                InternalBitmap.UnlockBits(_bitmapData);
                _bitmapData = null;
            }
        }

        public void Save(string filename, ImageFormat format)
        {
            InternalBitmap.Save(filename, format);
        }

        public void Save(string filename)
        {
            InternalBitmap.Save(filename);
        }

        public void Dim()
        {
            // Dim locks and unlocks around its own loop, so callers need not.
            Lock();
            for (int y = 0; y < InternalBitmap.Height; y++)
            {
                for (int x = 0; x < InternalBitmap.Width; x++)
                {
                    Color pixel = GetPixel(x, y);
                    // Halves each colour channel with integer division, so 255 becomes 127 and 1
                    // becomes 0; alpha is kept.
                    SetPixel(x, y, Color.FromArgb(pixel.A, pixel.R/2, pixel.G/2, pixel.B/2));
                }
            }
            Unlock();
        }
    }
}
