using System;
using System.Drawing;
using System.Collections.Generic;

namespace PhotoSketcher
{
	public enum MouseCursor : int
	{	
		DefaultAndWait = 65575,
		Wait = 65557,
		Pointer = 65553,
		IShapedCursor = 65555
	}

	/// <summary>
	/// A stroke is a series of Cartesian image points that are associated with 
	/// colour configuration information. 
	/// </summary>
	public class Stroke
	{
		public float Width = 100;
		public PointF[] points;
		public Color Color;
		public bool Eraser = false;
	}

	public class Strokes : List<Stroke>
	{
		/// <summary>
		/// The copy is shallow and shares the same Stroke objects.
		/// </summary>
		public Strokes Clone()
		{
			Strokes Copy = new Strokes();
			Copy.AddRange(this);
			return Copy;
		}
	}

	public static class StrokeBuilder
	{
		public static int Index = 0;
		/// <summary>
		/// This buffer is reused by every stroke and holds at most 30000 points.
		/// </summary>
		public static PointF[] ImagePoints = new PointF[30000];
		public static bool InStroke = false;

		public static void PenDown(PointF ImagePoint)
		{
			Index = 0;
			ImagePoints[0] = ImagePoint;
			InStroke = true;
		}

		public static void PenMove(PointF ImagePoint)
		{
			Index++;
			ImagePoints[Index] = ImagePoint;
		}

		public static Stroke PenUp(Color color, float Width, bool Eraser)
		{
			InStroke = false;
			// An Index of 0 means only the pen-down point was recorded, so no stroke is returned.
			if(Index > 0)
			{
				Stroke s = new Stroke();
				s.Color = color;
				s.Width = Width;
				s.Eraser = Eraser;

				// Index is the last point's index: the pen-down point and every move are copied.
				s.points = new PointF[Index + 1];
				Array.Copy(ImagePoints, s.points, Index + 1);
				Index = 0;
				return s;
			}
			else
				return null;
		}
	}	
}
