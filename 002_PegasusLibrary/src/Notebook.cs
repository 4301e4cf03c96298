using System.Collections.Generic;
using System.Drawing;

namespace Pegasus.Library
{
    /// <summary>
    /// One point of a downloaded note: State is Core.PENDOWN, PENMOVE or PENUP.
    /// </summary>
    public class PointState
    {
        public short State;
        public int x;
        public int y;
    }

    /// <summary>
    /// A downloaded note: its points in order, and the product it came from.
    /// </summary>
    public class Note
    {
        public List<PointState> Data = new List<PointState>();
        public int PID;
        public bool IsDataFlipped;
    }

    /// <summary>
    /// The notes downloaded from the pen.
    /// </summary>
    public class Notebook
    {
        public List<Note> Notes = new List<Note>();

        public Notebook()
        {
        }

        /// <summary>
        /// The data holds 6-byte pen packets (the layout Core.ParsePacket reads): contact starts or
        /// continues a stroke, and the first packet without contact ends it. A packet whose first
        /// byte lacks the 0x40 mark, such as the 0xFF filler, is skipped.
        /// </summary>
        public Notebook(byte[] data, int pid)
        {
            Note note = new Note();
            note.PID = pid;
            bool down = false;
            for (int i = 0; i + 6 <= data.Length; i += 6)
            {
                if ((data[i] & 0xC0) != 0x40)
                {
                    continue;
                }
                PointState ps = new PointState();
                ps.x = (short)(data[i + 3] << 8 | data[i + 2]);
                ps.y = (short)(data[i + 5] << 8 | data[i + 4]);
                if ((data[i + 1] & 0x01) == 0x01)
                {
                    ps.State = down ? Internal.Core.PENMOVE : Internal.Core.PENDOWN;
                    down = true;
                }
                else if (down)
                {
                    ps.State = Internal.Core.PENUP;
                    down = false;
                }
                else
                {
                    continue;
                }
                note.Data.Add(ps);
            }
            if (note.Data.Count > 0)
            {
                Notes.Add(note);
            }
        }
    }

    /// <summary>
    /// The strokes of a note with the device placement they were written at.
    /// </summary>
    public class RawStrokes
    {
        public int DeviceAngle;
        public int DeviceOffsetX;
        public int DeviceOffsetY;
        public int DPIx1000;
        public List<RawStroke> Items = new List<RawStroke>();
    }

    public class RawStroke
    {
        public Point[] Points;

        public RawStroke(int count)
        {
            Points = new Point[count];
        }
    }
}
