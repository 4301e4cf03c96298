using System;


namespace Pegasus.Library
{
    /// <summary>
    /// An EventArgs class to be used when reporting progress when downloading a notebooking from a pen.
    /// </summary>
    public class PenDownloadProgressEventArgs : EventArgs
    {

        /// <summary>
        /// The curret download progress, from 0-100.
        /// </summary>
        public int Progress { get; internal set; }

        /// <summary>
        /// A string representing the download progress.
        /// </summary>
        public override string ToString()
        {
            // Progress is printed as a bare number with no separator or percent sign, e.g.
            // "Download Progress:42".
            return "Download Progress:" + Progress;
        }
    }
    
    /// <summary>
    /// An EventArgs class to be used when reporting that a download has completed.
    /// </summary>
    public class PenDownloadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The notebook represenation of all downloaded strokes.
        /// </summary>
        public Notebook Notebook{ get; internal set ;}

        /// <summary>
        /// If an error occured during the process, it is passed throughg this field.
        /// </summary>
        public Exception Error;
        /// <summary>
        /// Indicates if the download was cancelled.
        /// </summary>
        public bool Cancelled;
    }

    /// <summary>
    /// An EventArgs class to be used when reporting that a Pen Device detection has completed.
    /// </summary>
    public class DetectCompletedEventArgs : EventArgs
    {
        
        /// <summary>
        /// If the detected device is connected succesfully, this property is true;
        /// </summary>
        public bool Detected { get; internal set; }

        /// <summary>
        /// Integer representing the port, which the Pen Device is found on. If the specified Pen device is a USB device, and the device was detected, this value is its ProductID. 
        /// </summary>
        public int Port { get; internal set; }

        /// <summary>
        /// If an error occured during the process, it is passed throughg this field.
        /// </summary>
        public Exception Error;
    }

    /// <summary>
    /// An EventArgs class to be used when reporting incoming raw data packets from the Pen device.
    /// </summary>
    public class RawDataEventArgs : EventArgs
    {
        /// <summary>
        /// The incoming Raw data represented as a byte array.
        /// </summary>
        public byte[] RawData { get; internal set; }

        /// <summary>
        /// A string representing the incoming packet bytes, in HEX format.
        /// </summary>
        public override string ToString()
        {
            // The hex text comes from the core helper; what it does with a null RawData is decided
            // there.
            return Internal.Core.ByteArrayToHexString(this.RawData);
        }
    }
}

namespace Pegasus.Library
{
    /// <summary>
    /// An EventArgs class to be used when reporting pen down, move, up, hover and button events.
    /// </summary>
    public class PenEventArgs : EventArgs
    {
        public int X { get; internal set; }

        public int Y { get; internal set; }

        public System.Drawing.Point Location
        {
            get { return new System.Drawing.Point(X, Y); }
        }
    }

    /// <summary>
    /// An EventArgs class to be used when reporting a battery status change.
    /// </summary>
    public class BatteryStatusEventArgs : EventArgs
    {
        public BatteryStatus Status { get; internal set; }
    }

    /// <summary>
    /// An EventArgs class to be used when reporting a pen mode change.
    /// </summary>
    public class PenModeEventArgs : EventArgs
    {
        public PenMode Mode { get; internal set; }
    }
}
