// Stand-in for the Tablet PC ink assembly (Microsoft.Ink), which is Windows only and not served by
// any package registry. It holds only the members that the pen library's Core calls: strokes are
// kept as point lists and saved as base64 text of their coordinates.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;

namespace Microsoft.Ink
{
    public enum PersistenceFormat
    {
        InkSerializedFormat,
        Base64InkSerializedFormat
    }

    public class DrawingAttributes
    {
        public float Width = 53;
    }

    public class Stroke
    {
        public DrawingAttributes DrawingAttributes = new DrawingAttributes();

        public Point[] Points { get; private set; }

        internal Stroke(Point[] points)
        {
            Points = (Point[])points.Clone();
        }

        public void Transform(Matrix transform)
        {
            Point[] points = Points;
            transform.TransformPoints(points);
            Points = points;
        }
    }

    public class Strokes : List<Stroke>
    {
        public new int Add(Stroke stroke)
        {
            base.Add(stroke);
            return Count - 1;
        }
    }

    public class Ink
    {
        private readonly Strokes strokes = new Strokes();

        public Strokes CreateStrokes()
        {
            return new Strokes();
        }

        public Stroke CreateStroke(Point[] points)
        {
            Stroke stroke = new Stroke(points);
            strokes.Add(stroke);
            return stroke;
        }

        /// <summary>
        /// Binary form: per stroke its point count, width, then X and Y of each point. The base64
        /// form is that data behind the header "Base64[", closed by a zero byte.
        /// </summary>
        public byte[] Save(PersistenceFormat format)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (Stroke stroke in strokes)
            {
                writer.Write(stroke.Points.Length);
                writer.Write(stroke.DrawingAttributes.Width);
                foreach (Point point in stroke.Points)
                {
                    writer.Write(point.X);
                    writer.Write(point.Y);
                }
            }
            writer.Flush();
            if (format != PersistenceFormat.Base64InkSerializedFormat)
            {
                return stream.ToArray();
            }
            return Encoding.UTF8.GetBytes("Base64[" + Convert.ToBase64String(stream.ToArray()) + "\0");
        }
    }
}
