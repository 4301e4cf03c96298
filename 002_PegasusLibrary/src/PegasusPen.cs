using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Pegasus.Library;
using Pegasus.Library.Internal;

namespace Pegasus.Components
{
    /// <summary>
    /// The pen component that a form drops on its container. Enabling it registers it with Core
    /// and starts the device detection; Core then raises the pen events through it on the thread
    /// that first enabled a pen.
    /// </summary>
    public class PegasusPen : Component
    {
        private bool enabled;
        private readonly Device device = new Device();

        public event PenEventDelegate OnPenDown;
        public event PenEventDelegate OnPenMove;
        public event PenEventDelegate OnPenUp;
        public event PenEventDelegate OnPenHover;
        public event PenButtonDelegate OnPenButtonDown;
        public event PenButtonDelegate OnPenButtonUp;
        public event BatteryStatusDelegate OnBatteryStatus;
        public event EventHandler OnConnect;
        public event EventHandler OnDisconnect;
        public event EventHandler OnLowSignal;
        public event PenModeDelegate OnPenModeChange;
        public event EventHandler OnDownloadStarted;
        public event PenDownloadProgressDelegate OnDownloadProgress;
        public event PenDownloadCompletedDelegate OnDownloadCompleted;
        public event EventHandler OnDetectStarted;
        public event DetectCompletedDelegate OnDetectCompleted;
        public event RawDataDelegate OnRawDataReceived;

        public PegasusPen(IContainer container)
        {
            container.Add(this);
            EnableActivityEvents = true;
        }

        /// <summary>
        /// True registers the component with Core and starts detection; false unregisters it.
        /// </summary>
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value == enabled)
                {
                    return;
                }
                enabled = value;
                if (value)
                {
                    Core.RegisterComponent(this);
                    if (!Core.IsDetectionInProgress())
                    {
                        Core.StartDetect(this, false, InitialComPort);
                    }
                }
                else
                {
                    Core.UnRegisterComponent(this);
                }
            }
        }

        /// <summary>
        /// The serial port tried first, or -1 for none.
        /// </summary>
        public int InitialComPort { get; set; }

        /// <summary>
        /// Whether the last downloaded notebook was saved.
        /// </summary>
        public bool Saved
        {
            get { return Core.Saved; }
            set { Core.Saved = value; }
        }

        /// <summary>
        /// False holds back pen down, move, up and hover events.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableActivityEvents { get; set; }

        [Browsable(false)]
        public bool Connected
        {
            get { return Core.IsPenConnected(); }
        }

        [Browsable(false)]
        public Device Device
        {
            get { return device; }
        }

        [Browsable(false)]
        public bool Downloading { get; private set; }

        public bool IsPenConnected()
        {
            return Core.IsPenConnected();
        }

        public void SetCalibration(Matrix matrix)
        {
            if (Core.PenDevice == null)
            {
                throw new PegasusDeviceNotConnectedException();
            }
            Core.PenDevice.SetCalibration(matrix);
        }

        public void SendOSCommand(byte osVersion)
        {
            Core.SendOSCommand(osVersion);
        }

        public void DisconnectDevice()
        {
            Core.DisconnectDevice();
        }

        public void StopDownload()
        {
            Core.StopDownload();
        }

        protected override void Dispose(bool disposing)
        {
            Enabled = false;
            base.Dispose(disposing);
        }

        internal void DoPenDown(object sender, PenEventArgs e)
        {
            if (EnableActivityEvents && OnPenDown != null) OnPenDown(sender, e);
        }

        internal void DoPenMove(object sender, PenEventArgs e)
        {
            if (EnableActivityEvents && OnPenMove != null) OnPenMove(sender, e);
        }

        internal void DoPenUp(object sender, PenEventArgs e)
        {
            if (EnableActivityEvents && OnPenUp != null) OnPenUp(sender, e);
        }

        internal void DoPenHover(object sender, PenEventArgs e)
        {
            if (EnableActivityEvents && OnPenHover != null) OnPenHover(sender, e);
        }

        internal void DoPenButtonDown(object sender, PenEventArgs e)
        {
            if (OnPenButtonDown != null) OnPenButtonDown(sender, e);
        }

        internal void DoPenButtonUp(object sender, PenEventArgs e)
        {
            if (OnPenButtonUp != null) OnPenButtonUp(sender, e);
        }

        internal void DoBatteryStatus(object sender, BatteryStatusEventArgs e)
        {
            if (OnBatteryStatus != null) OnBatteryStatus(sender, e);
        }

        internal void DoConnect(object sender, EventArgs e)
        {
            if (OnConnect != null) OnConnect(sender, e);
        }

        internal void DoDisconnect(object sender, EventArgs e)
        {
            if (OnDisconnect != null) OnDisconnect(sender, e);
        }

        internal void DoLowSignal(object sender, EventArgs e)
        {
            if (OnLowSignal != null) OnLowSignal(sender, e);
        }

        internal void DoPenModeChange(object sender, PenModeEventArgs e)
        {
            if (OnPenModeChange != null) OnPenModeChange(sender, e);
        }

        /// <summary>
        /// The sender is the component that started the download.
        /// </summary>
        internal void DoDownloadStarted(object sender, EventArgs e)
        {
            Downloading = (sender == this);
            if (OnDownloadStarted != null) OnDownloadStarted(sender, e);
        }

        internal void DoDownloadProgress(object sender, PenDownloadProgressEventArgs e)
        {
            if (OnDownloadProgress != null) OnDownloadProgress(sender, e);
        }

        internal void DoDownloadCompleted(object sender, PenDownloadCompletedEventArgs e)
        {
            Downloading = false;
            if (OnDownloadCompleted != null) OnDownloadCompleted(sender, e);
        }

        internal void DoDetectStarted(object sender, EventArgs e)
        {
            if (OnDetectStarted != null) OnDetectStarted(sender, e);
        }

        internal void DoDetectCompleted(object sender, DetectCompletedEventArgs e)
        {
            if (OnDetectCompleted != null) OnDetectCompleted(sender, e);
        }

        internal void DoRawDataReceived(object sender, RawDataEventArgs e)
        {
            if (OnRawDataReceived != null) OnRawDataReceived(sender, e);
        }
    }
}
