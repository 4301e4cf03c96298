/*
 * Wraps a GDI+ Bitmap so single pixels can be read and written through raw memory pointers instead
 * of Bitmap.GetPixel. Lock pins the whole image for reading and writing and stores the BitmapData
 * that GetPixel, SetPixel and GetIntensity index into, so those calls must come between Lock and
 * Unlock. CopyTo and Dim do their own locking. Only the 32bpp ARGB and 24bpp RGB layouts are
 * handled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace PhotoSketcher
{
	public class FastBitmap : IDisposable, ICloneable
	{
		public Bitmap InternalBitmap;
		/// <summary>
		/// Non-null only while the bitmap is locked; Unlock and Dispose test it to know whether
		/// UnlockBits is needed.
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

		~FastBitmap()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Unlock runs on both paths, but the managed Bitmap is disposed only when called from
		/// Dispose(), not from the finalizer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			Unlock();
			if(disposing)
			{
				InternalBitmap.Dispose();
			}
		}

		private FastBitmap()
		{
		}

		/// <summary>
		/// The copy wraps a Bitmap.Clone of the image and starts unlocked, because its _bitmapData
		/// is left null.
		/// </summary>
		public object Clone()
		{
			FastBitmap inst = new FastBitmap();
			inst.InternalBitmap = (Bitmap)InternalBitmap.Clone();
			return inst;
		}

		public int Width
		{
			get 
			{
				return InternalBitmap.Width;
			}
		}

		public int Height
		{
			get 
			{
				return InternalBitmap.Height;
			}
		}

		public void Lock()
		{
			_bitmapData = InternalBitmap.LockBits(new Rectangle(0, 0, 
				InternalBitmap.Width, InternalBitmap.Height), 
				ImageLockMode.ReadWrite, InternalBitmap.PixelFormat);
		}

		public Color GetPixel(int x, int y)
		{
			if(_bitmapData.PixelFormat == PixelFormat.Format32bppArgb)
			{
				unsafe
				{
					// Pixels are stored as blue, green, red, alpha; for example, x = 2 and y = 1
					// with a 400-byte stride give offset 400 + 8 = 408.
					byte * row = (byte *)_bitmapData.Scan0 + (y * _bitmapData.Stride) + (x * 4);

					byte b = row[0];
					byte g = row[1];
					byte r = row[2];
					byte a = row[3];

					return System.Drawing.Color.FromArgb(a, r, g, b);
				}
			}
			else if(_bitmapData.PixelFormat == PixelFormat.Format24bppRgb)
			{
				unsafe
				{
					byte * row = (byte *)_bitmapData.Scan0 + (y * _bitmapData.Stride) + (x * 3);

					byte b = row[0];
					byte g = row[1];
					byte r = row[2];

					// FromArgb with three arguments sets alpha to 255.
					return System.Drawing.Color.FromArgb(r, g, b);
				}
			}
			
			// Any other pixel format yields Color.Empty, and SetPixel writes nothing for such a
			// format.
			return Color.Empty;
		}

		public void SetPixel(int x, int y, Color c)
		{
			if(_bitmapData.PixelFormat == PixelFormat.Format32bppArgb)
			{
				unsafe
				{
					byte * row = (byte *)_bitmapData.Scan0 + (y * _bitmapData.Stride) + (x * 4);

					row[0] = c.B;
					row[1] = c.G;
					row[2] = c.R;
					row[3] = c.A;
				}
			}
			else if(_bitmapData.PixelFormat == PixelFormat.Format24bppRgb)
			{
				unsafe
				{
					byte * row = (byte *)_bitmapData.Scan0 + (y * _bitmapData.Stride) + (x * 3);

					row[0] = c.B;
					row[1] = c.G;
					row[2] = c.R;
				}
			}
				
		}

		/// <summary>
		/// This locks both bitmaps itself, the same one once, and always unlocks them, even on an
		/// exception, so neither may already be locked.
		/// </summary>
		public void CopyTo(FastBitmap bitmap, int destx, int desty, int srcx, int srcy, int width, int height)
		{
			try
			{
				Lock();
				if(bitmap != this)
				{
					bitmap.Lock();
				}

				for(int y = 0; y < height; y ++)
				{
					for(int x = 0; x < width; x ++)
					{
						Color c = GetPixel(srcx + x, srcy + y);
						bitmap.SetPixel(destx + x, desty + y, c);
					}
				}
			}
			finally
			{
				// Unlock does nothing on a bitmap that is not locked, so calling it on both is
				// harmless when bitmap is this.
				Unlock();
				bitmap.Unlock();
			}
		}

		public byte GetIntensity(int x, int y)
		{
			Color c = GetPixel(x, y);
			// This is a weighted luminance, with 0.5 added so the cast rounds: pure red gives 76.5
			// + 0.5 = 77, and white gives 255.5, which becomes 255.
			return (byte)((c.R * 0.3) + (c.G * 0.59) + (c.B * 0.11) + 0.5);
		}

		public void Unlock()
		{
			if(_bitmapData != null)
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
			Lock();

			for(int y = 0; y < InternalBitmap.Height; y ++)
			{
				for(int x = 0; x < InternalBitmap.Width; x ++)
				{
					Color c = GetPixel(x, y);
					// Each colour channel is halved; alpha is kept.
					SetPixel(x, y, Color.FromArgb(c.A, c.R / 2, c.G / 2, c.B / 2));
				}
			}

			Unlock();
		}
	}
}
