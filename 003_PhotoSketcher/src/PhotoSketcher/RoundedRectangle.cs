/*
 * Builds closed GraphicsPath outlines of rectangles whose chosen corners are rounded. The main
 * Create walks clockwise from the top-left corner. At each corner it adds a quarter arc or two
 * straight lines, and it joins the corners with straight edges. The shorter overloads fill in all
 * corners and a radius of 5.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PhotoSketcher
{
	public abstract class RoundedRectangle
	{
		/// <summary>
		/// Flag values combine bitwise, so TopLeft | BottomRight rounds just those two corners; All
		/// sets all four bits.
		/// </summary>
		public enum RectangleCorners
		{
			None = 0,
			TopLeft = 1,
			TopRight = 2,
			BottomLeft = 4,
			BottomRight = 8,
			All = 15
		}

		/// <summary>
		/// Each rounded corner is a quarter arc inside a square of side 2*radius. For x=0, y=0,
		/// width=100, height=40, radius=10, the top edge runs from (10,0) to (90,0), and the
		/// top-right arc sits in the 20 by 20 box at (80,0).
		/// </summary>
		public static GraphicsPath Create(int x, int y, int width, int height, 
	int radius, RectangleCorners corners)
		{
			int xw = x + width;
			int yh = y + height;
			int xwr = xw - radius;
			int yhr = yh - radius;
			int xr = x + radius;
			int yr = y + radius;
			int r2 = radius * 2;
			int xwr2 = xw - r2;
			int yhr2 = yh - r2;

			GraphicsPath p = new GraphicsPath();
			p.StartFigure();

			//	Top Left Corner
			if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
				p.AddArc(x, y, r2, r2, 180, 90);
			else
			{
				// A square corner is two lines through the rectangle's own corner point. They
				// start and end where an arc would, so the following edge begins at the same point
				// either way.
				p.AddLine(x, yr, x, y);
				p.AddLine(x, y, xr, y);
			}

			//	Top Edge
			p.AddLine(xr, y, xwr, y);

			//	Top Right Corner
			if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
				p.AddArc(xwr2, y, r2, r2, 270, 90);
			else
			{
				p.AddLine(xwr, y, xw, y);
				p.AddLine(xw, y, xw, yr);
			}

			//	Right Edge
			p.AddLine(xw, yr, xw, yhr);

			//	Bottom Right Corner
			if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
				p.AddArc(xwr2, yhr2, r2, r2, 0, 90);
			else
			{
				p.AddLine(xw, yhr, xw, yh);
				p.AddLine(xw, yh, xwr, yh);
			}

			//	Bottom Edge
			p.AddLine(xwr, yh, xr, yh);

			//	Bottom Left Corner
			if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
				p.AddArc(x, yhr2, r2, r2, 90, 90);
			else
			{
				p.AddLine(xr, yh, x, yh);
				p.AddLine(x, yh, x, yhr);
			}

			//	Left Edge
			p.AddLine(x, yhr, x, yr);

			// Joins the end of the left edge back to the start of the figure.
			p.CloseFigure();

			return p;
		}

		public static GraphicsPath Create(Rectangle rect, int radius, 
			RectangleCorners c)
		{
			return Create(rect.X, rect.Y, rect.Width, rect.Height, radius, c);
		}

		public static GraphicsPath Create(int x, int y, int width, int height, int radius)
		{
			return Create(x, y, width, height, radius, RectangleCorners.All);
		}

		public static GraphicsPath Create(Rectangle rect, int radius)
		{
			return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
		}

		public static GraphicsPath Create(int x, int y, int width, int height)
		{
			// A radius of 5 is the default when none is given.
			return Create(x, y, width, height, 5);
		}

		public static GraphicsPath Create(Rectangle rect)
		{
			return Create(rect.X, rect.Y, rect.Width, rect.Height);
		}
	}
}
