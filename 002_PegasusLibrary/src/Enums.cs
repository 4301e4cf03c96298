using System;

namespace Pegasus.Library
{
    /// <summary>
    /// The battery state reported by the pen packets.
    /// </summary>
    public enum BatteryStatus
    {
        Normal,
        Low
    }

    /// <summary>
    /// The pen modes that can be set on the device.
    /// </summary>
    public enum PenMode
    {
        Pen,
        Mouse,
        Tablet,
        Coordinate
    }

    /// <summary>
    /// The device position on the page.
    /// </summary>
    public enum DevicePosition
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public delegate void PenEventDelegate(object source, PenEventArgs e);
    public delegate void PenButtonDelegate(object source, EventArgs e);
    public delegate void BatteryStatusDelegate(object source, BatteryStatusEventArgs e);
    public delegate void PenModeDelegate(object source, PenModeEventArgs e);
    public delegate void PenDownloadProgressDelegate(object source, PenDownloadProgressEventArgs e);
    public delegate void PenDownloadCompletedDelegate(object source, PenDownloadCompletedEventArgs e);
    public delegate void DetectCompletedDelegate(object source, DetectCompletedEventArgs e);
    public delegate void RawDataDelegate(object source, RawDataEventArgs e);
}

namespace Pegasus.Library.Internal
{
    internal enum TabMode
    {
        Reserved,
        XYMode,
        TabletMode,
        MobileMode
    }

    /// <summary>
    /// The message ids posted to the message loop form; ProcessMsesages takes 0x401 to 0x427.
    /// </summary>
    internal enum PenActions
    {
        PenDown = 0x401,
        PenMove,
        PenUp,
        PenHover,
        BatteryState,
        PenButtonDown,
        PenButtonUp,
        PenDownloadProgress,
        Connect,
        Disconnect
    }

    internal enum UsbDownloadState
    {
        None,
        Downloading
    }

    /// <summary>
    /// Product codes carried in the PID byte of the version reply.
    /// </summary>
    internal enum XPDeviceProduct
    {
        Swing = 51
    }
}
