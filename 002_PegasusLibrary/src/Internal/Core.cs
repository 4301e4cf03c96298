/*
 * Core is a static hub that keeps at most one connected pen device in PenDevice, forwards commands
 * to it, and passes device events on to every registered PegasusPen. The USB and serial port
 * arrival handlers set PenDevice and request version data, and the removal handler clears it along
 * with the cached version and mode state. ParsePacket turns raw device packets into PenActions and
 * posts them through userMessageLoopForm. ProcessMsesages turns each such message back into a
 * CallEvent, which calls the matching Do* method for each registered component. Detection and
 * download run on BackgroundWorkers, and DownloadSync2 waits on a ManualResetEvent that the
 * download worker sets. Downloaded pages can also be converted into ink strokes or RawStrokes.
 */
#region using
using System;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32.SafeHandles;
using Pegasus.Components;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Ports;
#endregion

namespace Pegasus.Library.Internal
{
	/// <summary>
	/// Summary description for Core.
	/// </summary>
	internal static class Core
	{
		#region Public Members

		/// <summary>
		/// Base message id. ProcessMsesages only dispatches ids strictly above this value and below
		/// this value plus 40, so PenActions values must fall in 0x401..0x427 to reach CallEvent.
		/// </summary>
		public const int	WM_HCTNOTIFY	  = 0x400;		// 1024
		public const int	WM_BEGINSTROKE	= 0x401;		// 1025
		public const int	WM_RECEIVEDATA	= 0x402;		// 1026

		#endregion

		#region Private Members

		/// <summary>
		/// State codes compared against PointState.State when CreateInkStrokes and GetRawStrokes
		/// split page data into strokes.
		/// </summary>
		internal const short PENDOWN = 0x01;
		internal const short PENMOVE = 0x02;
		internal const short PENUP   = 0x03;

		// Ports
		private static UsbHidPort UsbHidPort = new UsbHidPort();
		/// <summary>
		/// Both ports share HidPort_OnSpecifiedDeviceRemoved, so removing either kind of device
		/// clears the same cached state.
		/// </summary>
		private static SerialHidPort SerialHidPort = new SerialHidPort();

		// Delegate List
		private static List<PegasusPen> Components = new List<PegasusPen>();

		// A Form to receive messages.
		private static UserMessageLoopForm userMessageLoopForm = new UserMessageLoopForm();

		// Pen State
		private static BatteryStatus BatteryStatus = BatteryStatus.Normal;

		// Pen Mode
		private static TabMode TabMode = TabMode.Reserved;

		// Product ID
		internal static uint PID = 0;

		// Firmware Version
		private static string FirmwareVersion = "0.0";
		private static string AnalogVersion = "0.0";
		private static string PadVersion = "0.0";

		// Pen Device
		public static IPenDevice PenDevice = null;

		// Last Downloaded Notebook
		public static bool Downloaded = false;

		// Downloaded Notebook Saved
		public static bool Saved = false;

		/// <summary>
		/// Set and cleared only inside DetectBackgroundWorker_DoWork. IsDetectionInProgress
		/// combines it with the worker's IsBusy.
		/// </summary>
		public static bool DetectInProgress = false;

		// Downloaded Notebook
		internal static Notebook notebook;

		// Downloading Component
		private static PegasusPen DownloadingComponent = null;

		// Detecting Component
		private static PegasusPen DetectingComponent = null;

		// Download manual reset event
		private static ManualResetEvent DownloadManualResetEvent = new ManualResetEvent(false);
		// The download worker's error, for DownloadSync2.
		private static Exception DownloadError;

		// Download background worker
		private static BackgroundWorker DownloadBackgroundWorker = new BackgroundWorker();

		// Device detection background worker
		private static BackgroundWorker DetectBackgroundWorker = new BackgroundWorker();

		internal static bool IsInitialized = false;

		// Actual Pen Status
		private static bool NextMoveIsPenDown = true;
		/// <summary>
		/// With NextMoveIsPenDown, this forms the contact state machine in ParsePacket.
		/// NextMoveIsPenDown decides whether a contact packet is reported as PenDown or PenMove.
		/// NextHoverIsPenUp makes a hover that follows contact emit a PenUp first.
		/// </summary>
		private static bool NextHoverIsPenUp  = false;
		internal static bool PenButtonState = false;

		/// <summary>
		/// Built lazily by PenToInkTranformMatrix and reused for every stroke after that.
		/// </summary>
		private static Matrix penToInkTranformMatrix = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Runs once before Core is first used. It wires the port arrival and removal events and
		/// both workers, so handlers exist before any detection or download starts.
		/// </summary>
		static Core()
		{
			// Register for Port events
			UsbHidPort.OnSpecifiedDeviceArrived += new EventHandler(UsbHidPort_OnSpecifiedDeviceArrived);
			UsbHidPort.OnSpecifiedDeviceRemoved += new EventHandler(HidPort_OnSpecifiedDeviceRemoved);
			SerialHidPort.OnSpecifiedDeviceArrived += new EventHandler(SerialHidPort_OnSpecifiedDeviceArrived);
			SerialHidPort.OnSpecifiedDeviceRemoved += new EventHandler(HidPort_OnSpecifiedDeviceRemoved);

			// Setup background worker for device detection
			DetectBackgroundWorker.WorkerReportsProgress = false;
			DetectBackgroundWorker.WorkerSupportsCancellation = false;
			DetectBackgroundWorker.DoWork += new DoWorkEventHandler(DetectBackgroundWorker_DoWork);
			DetectBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DetectBackgroundWorker_RunWorkerCompleted);

			// Setup background worker for tagged data download
			DownloadBackgroundWorker.WorkerReportsProgress = false;
			// Cancellation must stay enabled because StopDownload calls CancelAsync, which throws
			// on a worker that does not support it.
			DownloadBackgroundWorker.WorkerSupportsCancellation = true;
			DownloadBackgroundWorker.DoWork += new DoWorkEventHandler(DownloadBackgroundWorker_DoWork);
			DownloadBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DownloadBackgroundWorker_Completed);
		}

		#endregion

		#region Delegate List

		public static void RegisterComponent(PegasusPen Component)
		{
			Components.Add(Component);
		}
		/// <summary>
		/// If the component is mid-download, cancellation is requested and the caller blocks for
		/// one second before removal. Once the last component is gone, a serial device is closed
		/// and the device reference is dropped for either port type.
		/// </summary>
		public static void UnRegisterComponent(PegasusPen Component)
		{
			// Make sure that background thread is not running
			if (Component.Downloading)
			{
				Component.StopDownload();
				// Give it a second to abort
				Thread.Sleep(1000);
			}

			Components.Remove(Component);

			// Safe to disconnest port - nobody is using us.
			if ((PenDevice != null) && (Components.Count == 0))
			{
				if (PenDevice is SpecifiedSerialDevice)
				{
					(PenDevice as SpecifiedSerialDevice).Close();
				}
				PenDevice = null;
			}
		}

		#endregion
		#region Device Communication

		// Verify that a device is success-fully connected.
		//
		private static void VerifyDeviceIsConnected()
		{
			// Precondition for every device command: with no device attached, callers get
			// PegasusDeviceNotConnectedException instead of a null reference.
			if (PenDevice == null)
			{
				throw new PegasusDeviceNotConnectedException();
			}
		}

		#endregion
		#region Set/Get Parameter Methods

		internal static BatteryStatus GetBatteryStatus()
		{
			return BatteryStatus;
		}

		internal static string GetFirmwareVersion()
		{
			return FirmwareVersion;
		}

		internal static int GetDeviceID()
		{
			VerifyDeviceIsConnected();
			return PenDevice.GetDeviceID();
		}

		internal static void ClearDeviceID()
		{
			VerifyDeviceIsConnected();
			PenDevice.ClearDeviceID();
		}

		internal static void SetDeviceID(int DeviceID)
		{
			VerifyDeviceIsConnected();
			PenDevice.SetDeviceID(DeviceID);
		}

		// Send OS Command method.
		//
		internal static void SendOSCommand(byte osVersion)
		{
			VerifyDeviceIsConnected();
			PenDevice.SendOSCommand(osVersion);
		}

		// Disconnect Pen.
		//
		internal static void DisconnectDevice()
		{
			VerifyDeviceIsConnected();
			PenDevice.DisconnectDevice();
		}

		// Get Device Chip ID method.
		//
		internal static byte[] GetDeviceChipID()
		{
			VerifyDeviceIsConnected();
			return PenDevice.GetDeviceChipID();
		}

		/// <summary>
		/// PenMode.Mouse is sent as 0x02 and any other mode as 0x01. The tablet-mode byte is 0,
		/// which SetTabletMode pairs the other way round.
		/// </summary>
		internal static void SetPenMode(PenMode value)
		{
			VerifyDeviceIsConnected();

			byte penMode = 0x01;
			if (value == PenMode.Mouse)
			{
				penMode = 0x02;
			}
			PenDevice.SetTabletAndPenMode(0, penMode);
		}

		internal static bool GetTabletMode()
		{
			return (TabMode == TabMode.TabletMode);
		}

		/// <summary>
		/// Sends 0x02 for tablet mode and 0x01 for XY mode. The cached TabMode changes only when
		/// the device call returns true, so a failed call leaves GetTabletMode reporting the old
		/// state.
		/// </summary>
		internal static void SetTabletMode(bool value)
		{
			VerifyDeviceIsConnected();

			byte tabMode = 0x01;
			if (value)
			{
				tabMode = 0x02;
			}
			if (PenDevice.SetTabletAndPenMode(tabMode, 0))
			{
				if (value)
				{
					TabMode = TabMode.TabletMode;
				}
				else
				{
					TabMode = TabMode.XYMode;
				}
			}
		}

		/// <summary>
		/// PID stays 0 until ParseGetVersionResponse stores it. On 0, a version request is sent
		/// with any error swallowed, then the thread sleeps a second for the reply to arrive. The
		/// result can still be 0 if no reply came in time.
		/// </summary>
		internal static uint GetProductId()
		{
			if (PID == 0)
			{
				try
				{
					SendGetVersionCommand();
				}
				catch { ; }
				Thread.Sleep(1000);
			}
			return PID;
		}



		/// <summary>
		/// Pass-through to MouseEmulator, which ParsePacket also feeds through PenContact for every
		/// contact packet.
		/// </summary>
		internal static bool MouseEmulation
		{
			get
			{
				return MouseEmulator.Enabled;
			}
			set
			{
				MouseEmulator.Enabled = value;
			}
		}

		// No device command exists for the obsolete settings below: their values are kept here.
		private static DevicePosition DevicePosition = DevicePosition.Top;
		private static uint DeviceOffset = 0;
		private static uint DeviceAngle = 0;
		private static uint MouseResolution = 100;

		/// <summary>
		/// Always false. The position, offset, angle and resolution setters below only store values
		/// in fields and never reach the device.
		/// </summary>
		internal static bool IsOrientationSupported()
		{
			return false;
		}

		internal static DevicePosition GetDevicePosition()
		{
			return DevicePosition;
		}

		internal static void SetDevicePosition(DevicePosition value)
		{
			DevicePosition = value;
		}

		internal static uint GetDeviceOffset()
		{
			return DeviceOffset;
		}

		internal static void SetDeviceOffset(uint value)
		{
			DeviceOffset = value;
		}

		internal static uint GetDeviceAngle()
		{
			return DeviceAngle;
		}

		internal static void SetDeviceAngle(uint value)
		{
			DeviceAngle = value;
		}

		internal static uint GetMouseResolution()
		{
			return MouseResolution;
		}

		internal static void SetMouseResolution(uint value)
		{
			MouseResolution = value;
		}

		#endregion
		#region Fire Event Methods

		internal static void DoPenDown(int x, int y)
		{
			PenEventArgs e = new PenEventArgs();
			e.X = x;
			e.Y = y;

			// A snapshot is iterated, so a handler that registers or unregisters a component
			// during the callback doesn't modify the list being enumerated, which would throw.
			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenDown(PegasusPenComponent, e);
			}
		}

		internal static void DoPenMove(int x, int y)
		{
			PenEventArgs e = new PenEventArgs();
			e.X = x;
			e.Y = y;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenMove(PegasusPenComponent, e);
			}
		}

		internal static void DoPenUp(int x, int y)
		{
			PenEventArgs e = new PenEventArgs();
			e.X = x;
			e.Y = y;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenUp(PegasusPenComponent, e);
			}
		}

		internal static void DoPenHover(int x, int y)
		{
			PenEventArgs e = new PenEventArgs();
			e.X = x;
			e.Y = y;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenHover(PegasusPenComponent, e);
			}
		}

		internal static void DoBatteryStatus(BatteryStatus Status)
		{
			BatteryStatusEventArgs e = new BatteryStatusEventArgs();
			e.Status = Status;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoBatteryStatus(PegasusPenComponent, e);
			}
		}

		/// <summary>
		/// A new connection clears the download flags, so a notebook from an earlier device is no
		/// longer reported as downloaded or saved.
		/// </summary>
		internal static void DoConnect()
		{
			Downloaded = false;
			Saved = false;

			EventArgs e = new EventArgs();

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoConnect(PegasusPenComponent, e);
			}
		}

		internal static void DoDisconnect()
		{
			EventArgs e = new EventArgs();

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoDisconnect(PegasusPenComponent, e);
			}
		}

		internal static void DoLowSignal()
		{
			EventArgs e = new EventArgs();

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoLowSignal(PegasusPenComponent, e);
			}
		}

		internal static void DoPenModeChange(PenMode Mode)
		{
			PenModeEventArgs e = new PenModeEventArgs();
			e.Mode = Mode;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenModeChange(PegasusPenComponent, e);
			}
		}

		internal static void DoPenButtonDown(int x, int y)
		{
			PenEventArgs e = new PenEventArgs();
			e.X = x;
			e.Y = y;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenButtonDown(PegasusPenComponent, e);
			}
		}

		internal static void DoPenButtonUp(int x, int y)
		{
			PenEventArgs e = new PenEventArgs();
			e.X = x;
			e.Y = y;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoPenButtonUp(PegasusPenComponent, e);
			}
		}

		internal static void DoDownloadStarted()
		{
			EventArgs e = new EventArgs();

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				// The sender is DownloadingComponent, not the listener itself, so every component
				// learns which one started the download.
				PegasusPenComponent.DoDownloadStarted(DownloadingComponent, e);
			}
		}

		internal static void DoDownloadProgress(int ProgressPercent)
		{
			PenDownloadProgressEventArgs e = new PenDownloadProgressEventArgs();
			e.Progress = ProgressPercent;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoDownloadProgress(DownloadingComponent, e);
			}
		}

		/// <summary>
		/// The finally clears DownloadingComponent even if a listener throws, so the next
		/// StartDownload doesn't report a stale sender.
		/// </summary>
		internal static void DoDownloadCompleted(Notebook notebook, Exception error, bool cancelled)
		{
			try
			{
				PenDownloadCompletedEventArgs e = new PenDownloadCompletedEventArgs();
				e.Notebook = notebook;
				e.Error = error;
				e.Cancelled = cancelled;

				PegasusPen[] PegasusPens = Components.ToArray();
				foreach (PegasusPen PegasusPenComponent in PegasusPens)
				{
					PegasusPenComponent.DoDownloadCompleted(DownloadingComponent, e);
				}
			}
			finally
			{
				DownloadingComponent = null;
			}
		}

		internal static void DoDetectStarted()
		{
			EventArgs e = new EventArgs();

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoDetectStarted(DetectingComponent, e);
			}
		}

		internal static void DoDetectCompleted(bool detected, Exception error)
		{
			try
			{
				DetectCompletedEventArgs e = new DetectCompletedEventArgs();
				e.Detected = detected;
				e.Error = error;

				PegasusPen[] PegasusPens = Components.ToArray();
				foreach (PegasusPen PegasusPenComponent in PegasusPens)
				{
					PegasusPenComponent.DoDetectCompleted(DetectingComponent, e);
				}
			}
			finally
			{
				// Cleared after every detect completion, so the sender of the next DoDetectStarted
				// is whatever StartDetect or nothing sets.
				DetectingComponent = null;
			}
		}

		internal static void DoRawDataReceived(byte[] rawData)
		{
			RawDataEventArgs e = new RawDataEventArgs();
			e.RawData = rawData;

			PegasusPen[] PegasusPens = Components.ToArray();
			foreach (PegasusPen PegasusPenComponent in PegasusPens)
			{
				PegasusPenComponent.DoRawDataReceived(DetectingComponent, e);
			}
		}
		#endregion
		#region Detect Methods

		/// <summary>
		/// DoDetectStarted fires on the calling thread before the worker is queued, so listeners
		/// always see started before completed.
		/// </summary>
		internal static void StartDetect(PegasusPen PegasusPenComponent, bool SkipSerialPortDetection, int InitialComPort)
		{
			if (IsDetectionInProgress())
			{
				throw new PegasusPenException("Detection is already in progress.");
			}

			DetectingComponent = PegasusPenComponent;
			DoDetectStarted();

			DetectParameters detectParameters = new DetectParameters();
			detectParameters.InitialComPort = InitialComPort;
			detectParameters.SkipSerialPortDetection = SkipSerialPortDetection;

			DetectBackgroundWorker.RunWorkerAsync(detectParameters);
		}

		private static void DetectBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Result can't be read once the worker has thrown: the error is reported instead.
			DoDetectCompleted(e.Error == null && (bool)e.Result, e.Error);
		}

		/// <summary>
		/// Returns the longest numeric prefix. For "12ab" it tries "12ab", then "12a", then "12"
		/// and returns 12. An empty string, or one with no numeric prefix, gives false with result
		/// 0.
		/// </summary>
		private static bool TryIntConversion(string s, out int result) 
		{
			result = 0;
			for (int length = s.Length; length > 0; length--) {
				if (int.TryParse(s.Substring(0, length), out result)) {
					return true;
				}
			}
			return false;
		}
		private static bool IsNumeric(char c)
		{
			return ((c >= '0') && (c <= '9'));
		}


		/// <summary>
		/// Returns true at the first device found. It checks the listed USB vendor and product
		/// pairs in order, then the remembered COM port, then every other port number derived from
		/// the system port names. Finding the device here doesn't set PenDevice; that happens in
		/// the port's arrival handler.
		/// </summary>
		private static void DetectBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			e.Result = false;

			int initialComPort = (e.Argument as DetectParameters).InitialComPort;

			// Guards against overlap with the flag, since IsBusy alone only covers this one
			// worker. The finally below always clears the flag again.
			if (DetectInProgress)
			{
				throw new PegasusPenException("Device detection is already in progress.");
			}
			DetectInProgress = true;
			try
			{
				// ========= Check Pen =========

				if (UsbHidPort.CheckDevicePresent(typeof(SpecifiedUSBDevice), 0xE20, 0x101))
				{
					e.Result = true;
					return;
				}

				if (UsbHidPort.CheckDevicePresent(typeof(SpecifiedUSBDevice), 0xE20, 0x102))
				{
					e.Result = true;
					return;
				}

				if (UsbHidPort.CheckDevicePresent(typeof(SpecifiedUSBDevice), 0xE20, 0x103))
				{
					e.Result = true;
					return;
				}

				if (UsbHidPort.CheckDevicePresent(typeof(SpecifiedUSBDevice), 0xE20, 0x104))
				{
					e.Result = true;
					return;
				}




				// Software Reset
				if (UsbHidPort.CheckDevicePresent(typeof(SpecifiedUSBDevice), 0x4F3, 0x0A))
				{
					e.Result = true;
					return;
				}

				// ========= Serial Port Pen =========
				if (!((e.Argument as DetectParameters).SkipSerialPortDetection))
				{
					// Serial

					// We may already know the Serial Port from a previous detection, so use this first.
					if (initialComPort > 0)
					{
						if (SerialHidPort.CheckDevicePresent(initialComPort))
						{
							e.Result = true;
							return;
						}
					}

					// Check for other ports.
					string[] portNames = SerialPort.GetPortNames();
					List<int> Ports = new List<int>();

					// Port numbers come from the characters at index 3 and 4 of each name. "COM3"
					// yields 3, and "COM12" yields both 1 and 12, because the single digit is
					// added before the two-digit value. Names of three or fewer characters are
					// skipped, and duplicates are not re-added.
					for (int i = 0; i < portNames.Length; i++)
					{
						string Name = portNames[i];

						if (Name.Length > 3)
						{
							char c = Name[3];
							if (IsNumeric(c))
							{
								int value = (int) Char.GetNumericValue(c);
								if (!Ports.Contains(value))
								{
									Ports.Add(value);
								}
								if (Name.Length > 4)
								{
									char c2 = Name[4];
									if (IsNumeric(c2))
									{
										int value2 = (value *10) + (int) Char.GetNumericValue(c2);
										if (!Ports.Contains(value2))
										{
											Ports.Add(value2);
										}
									}
								}
							}
						}
					}


					// If at first we don't succeed...
					for (int i = 0; i < Ports.Count; i++)
					{
						int ComPort = Ports[i];
						
						// Skip the one we already tried.
						if (ComPort == initialComPort)
						{
							continue;
						}

						if (SerialHidPort.CheckDevicePresent(ComPort))
						{
							e.Result = true;
							return;
						}
					}
				}
			}
			finally
			{
				DetectInProgress = false;
			}
		}

		private static void SendGetVersionCommand()
		{
			VerifyDeviceIsConnected();

			PenDevice.SendGetVersionCommand();
		}

		#endregion
		#region Device Event Handlers

		// Configure the newly attached device.
		//
		private static void UsbHidPort_OnSpecifiedDeviceArrived(object sender, EventArgs e)
		{
			// Order matters here. PenDevice is set before the date, mode and version commands
			// because each needs a connected device. The two-second sleep gives the version reply
			// time to arrive before Connect is posted. Outside a detection run, started and
			// completed events are synthesized around the connect.
			PenDevice = UsbHidPort.SpecifiedDevice as IPenDevice;
			PenDevice.SetDateTime();
			SetPenMode(PenMode.Pen);

			PenButtonState = false;

			SendGetVersionCommand();

			if (!IsDetectionInProgress())
			{
				DoDetectStarted();
			}
			Thread.Sleep(2000);
			AsyncCallEvent(PenActions.Connect, 0, 0);
			if (!IsDetectionInProgress())
			{
				DoDetectCompleted(true, null);
			}
		}

		// Clean up device reference when removed.
		//
		private static void HidPort_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
		{
			// Cached device data returns to its defaults, so GetProductId and GetFirmwareVersion
			// don't report the removed device's values.
			BatteryStatus = BatteryStatus.Normal;
			TabMode = TabMode.Reserved;
			PID = 0;
			FirmwareVersion = "0.0";
			AnalogVersion = "0.0";
			PadVersion = "0.0";

			PenDevice = null;

			if (!IsDetectionInProgress())
			{
				DoDetectStarted();
			}
			AsyncCallEvent(PenActions.Disconnect, 0, 0);
			if (!IsDetectionInProgress())
			{
				DoDetectCompleted(false, null);
			}
		}

		// Configure the newly attached device.
		//
		private static void SerialHidPort_OnSpecifiedDeviceArrived(object sender, EventArgs e)
		{
			PenDevice = SerialHidPort.SpecifiedDevice as IPenDevice;

			// Unlike the USB path, a failing version request is swallowed here, and Connect is
			// posted without a delay or synthesized detect events.
			PenButtonState = false; // Just in case the pen is off when it is connected.

			try
			{
				SendGetVersionCommand();
			}
			catch { ; }
			AsyncCallEvent(PenActions.Connect, 0, 0);
		}
		#endregion
		#region Parse Methods

		/// <summary>
		/// Expects at least 11 bytes. Byte 2 is the PID, and bytes 3–4, 5–6 and 7–8 form the
		/// firmware, analog and pad versions as "major.minor". For example, 1 and 5 give "1.5".
		/// Byte 10 sets TabMode, and any value other than 1–3 leaves it unchanged.
		/// </summary>
		internal static void ParseGetVersionResponse(byte[] buf)
		{
			PID = buf[2];
			FirmwareVersion = buf[3].ToString() + "." + buf[4].ToString();
			AnalogVersion = buf[5].ToString() + "." + buf[6].ToString();
			PadVersion = buf[7].ToString() + "." + buf[8].ToString();
			switch(buf[10])
			{
				case 1: 
				{
					TabMode = TabMode.XYMode;
					break;
				}
				case 2: 
				{
					TabMode = TabMode.TabletMode;
					break;
				}
				case 3: 
				{
					TabMode = TabMode.MobileMode;
					break;
				}
			}
		}

		/// <summary>
		/// Reads the first four bytes in the machine's byte order, the same order IntToByteArray
		/// writes.
		/// </summary>
		internal static int ByteArrayToInt( byte[] bytes )
		{
			return BitConverter.ToInt32( bytes, 0 );
		}

		internal static byte[] IntToByteArray( int value )
		{
			return BitConverter.GetBytes( value );
		}

		/// <summary>
		/// Byte 0's low two bits carry the battery state: 1 posts low, 2 posts normal, and 0 or 3
		/// post nothing. Byte 1 holds the flags: 0x01 contact, 0x02 button, 0x08 hover. Events are
		/// posted rather than raised directly, so listeners run when the message loop dispatches
		/// them.
		/// </summary>
		internal static void ParsePacket(byte[] buf)
		{
			// Battery Low.
			int BatteryStat = buf[0] & 0x03;
			if (BatteryStat == 1)
			{
				AsyncCallEvent(PenActions.BatteryState, 1, 0);
			}
			else if (BatteryStat == 2)
			{
				AsyncCallEvent(PenActions.BatteryState, 0, 0);
			}

			bool PenButtonChange = (buf[1] & 0x02) == 0x02;
			bool PenDown = ((buf[1] & 0x01) == 0x01);
			bool HoverUp = (buf[1] & 0x08) == 0x08;

			// A button bit while the button is already held counts as hover, so a held button
			// never reads as contact.
			HoverUp = HoverUp || (PenButtonChange && PenButtonState); // Force Hover in this case.
			bool PenUp = (!PenDown && !HoverUp);

			// Little-endian, sign-extended through short. Bytes 0xFE, 0xFF give x = -2, and 0x10,
			// 0x00 give 16.
			int x = (short)(buf[3] << 8 | buf[2]); // 16 bit signed value
			int y = (short)(buf[5] << 8 | buf[4]); // 16 bit signed value

			// A full release posts PenUp and re-arms both flags, so the next contact starts a new
			// stroke with PenDown.
			if (PenUp)
			{
				AsyncCallEvent(PenActions.PenUp, 0, 0);
				NextMoveIsPenDown = true;
				NextHoverIsPenUp = false;
			}
			else if (HoverUp)
			{
				NextMoveIsPenDown = true;

				// Force Pen up when the hover button comes after a pen down.
				// This seems to be a side effect of the pen driver treating the 
				// button as pen-down in XY mode, but pen-up in Tablet Mode.
				if (NextHoverIsPenUp)
				{
					AsyncCallEvent(PenActions.PenUp, 0, 0);
					NextHoverIsPenUp = false; // Done for now.
				}
				AsyncCallEvent(PenActions.PenHover, x, y);
			}
			else
			{
				NextHoverIsPenUp = true;

				// The emulator gets every contact point, with a flag saying whether this point
				// begins a new contact.
				MouseEmulator.PenContact(x, y, NextMoveIsPenDown);
				if (NextMoveIsPenDown)
				{
					AsyncCallEvent(PenActions.PenDown, x, y);
					NextMoveIsPenDown = false;

					// Force a mouse move event - to center any cursor associated with window.
					Mouse.MouseMove(0, 0, true);
				}
				else
				{
					AsyncCallEvent(PenActions.PenMove, x, y);
				}

			} 

			// Button events fire only on a change of state, so a held button produces one
			// ButtonDown and, on release, one ButtonUp.
			if (PenButtonState != PenButtonChange)
			{
				PenButtonState = PenButtonChange;
				if (PenButtonState)
				{
					AsyncCallEvent(PenActions.PenButtonDown, x, y);
				}
				else
				{
					AsyncCallEvent(PenActions.PenButtonUp, x, y);
				}
			}
		}

		#endregion

		// Is Pen Connected?
		//
		public static bool IsPenConnected()
		{
			return PenDevice != null;
		}

		internal static bool IsDetectionInProgress()
		{
			// IsBusy covers the gap after RunWorkerAsync before DoWork sets the flag, and the time
			// until the completed handler has run.
			return DetectBackgroundWorker.IsBusy || DetectInProgress;
		}

		// Call an Asynchronous event.
		//
		internal static void AsyncCallEvent(PenActions Action, int W, int L)
		{
			// W and L travel as the message's wParam and lParam, and the action value is the
			// message id that ProcessMsesages checks.
			userMessageLoopForm.PostMessage((int)Action, W, L);
		}

		// Call an event.
		//
		private static void CallEvent(PenActions Action, int W, int L)
		{
			switch (Action)
			{
				case PenActions.PenDown:
					DoPenDown(W, L);
					break;

				case PenActions.PenMove:
					DoPenMove(W, L);
					break;

				case PenActions.PenUp:
					DoPenUp(W, L);
					break;

				case PenActions.PenHover:
					DoPenHover(W, L);
					break;

				// W of 1 means low, and anything else means normal. The cached status is updated
				// on the dispatch thread before listeners are told.
				case PenActions.BatteryState:
					if (W == 1)
					{
						BatteryStatus = BatteryStatus.Low;
					}
					else
					{
						BatteryStatus = BatteryStatus.Normal;
					}

					DoBatteryStatus(BatteryStatus);
					break;

				case PenActions.PenButtonDown:
					DoPenButtonDown(W, L);
					break;

				case PenActions.PenButtonUp:
					DoPenButtonUp(W, L);
					break;

				case PenActions.PenDownloadProgress:
					DoDownloadProgress(W);
					break;

				case PenActions.Connect:
					DoConnect();
					break;

				case PenActions.Disconnect:
					DoDisconnect();
					break;
			}
		}

		// Check and process messages.
		//
		internal static void ProcessMsesages(ref Message m)
		{
			// Messages outside 0x401..0x427 are ignored, and ids in range are cast straight to
			// PenActions.
			if ((m.Msg > WM_HCTNOTIFY) && (m.Msg < (WM_HCTNOTIFY + 40)))
			{
				CallEvent((PenActions)(m.Msg), m.WParam.ToInt32(), m.LParam.ToInt32());
			}
		}

		#region Download Methods

		/// <summary>
		/// Blocks until the worker's finally sets the event. It then throws the worker's error, or
		/// returns notebook as it stands at that moment.
		/// </summary>
		internal static Notebook DownloadSync2(PegasusPen PegasusPenComponent)
		{
			// Reset happens before the start, so the wait can't be released by a previous
			// download's Set. Any exception StartDownload throws skips the wait and goes straight
			// to the finally, which removes the handler.
			PegasusPenComponent.OnDownloadCompleted +=new PenDownloadCompletedDelegate(PegasusPenComponent_OnDownloadCompleted);

			try
			{
				DownloadManualResetEvent.Reset();

				StartDownload(PegasusPenComponent);

				DownloadManualResetEvent.WaitOne();

				// The completed event, which carries the error, comes only after this returns.
				if (DownloadError != null)
				{
					throw DownloadError;
				}

				// StartDownload reset notebook to null, so this is null unless something assigned
				// it during the download.
				return notebook;
			}
			finally
			{
				PegasusPenComponent.OnDownloadCompleted -= new PenDownloadCompletedDelegate(PegasusPenComponent_OnDownloadCompleted);
			}
		}

		/// <summary>
		/// Runs the download on the calling thread without the worker, so it can't be cancelled,
		/// and any exception from Download goes straight to the caller.
		/// </summary>
		internal static Notebook DownloadSync(PegasusPen PegasusPenComponent)
		{
			VerifyDeviceIsConnected();

			DownloadingComponent = PegasusPenComponent;
			notebook = null;
			DoDownloadStarted();

			PenDevice.Download();

			Downloaded = true;
			Saved = false;

			DoDownloadCompleted(notebook, null, false);

			return notebook;
		}

		internal static bool Erase()
		{
			VerifyDeviceIsConnected();

			return PenDevice.Erase();
		}

		private static void PegasusPenComponent_OnDownloadCompleted(object source, PenDownloadCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				throw e.Error;
			}
		}

		/// <summary>
		/// The busy check comes first, so a second call can't clear the notebook or error of the
		/// download in progress. DownloadingComponent must be set before DoDownloadStarted, which
		/// sends it as the sender.
		/// </summary>
		internal static void StartDownload(PegasusPen PegasusPenComponent)
		{
			if (DownloadBackgroundWorker.IsBusy)
			{
				throw new PegasusPenException("Download is already in progress.");
			}

			notebook = null;
			DownloadError = null;

			VerifyDeviceIsConnected();
			DownloadingComponent = PegasusPenComponent;
			DoDownloadStarted();
			DownloadBackgroundWorker.RunWorkerAsync();
		}

		private static void DownloadThreadProc()
		{
			try
			{
				PenDevice.Download();
			}
			finally
			{
				DownloadManualResetEvent.Set();
			}
		}

		/// <summary>
		/// True once StopDownload has called CancelAsync, until the worker's next run.
		/// </summary>
		internal static bool DownloadCancellationPending()
		{
			return DownloadBackgroundWorker.CancellationPending;
		}

		/// <summary>
		/// Only requests cancellation. DoWork checks CancellationPending only after Download
		/// returns, then sets e.Cancel.
		/// </summary>
		internal static void StopDownload()
		{
			if (DownloadBackgroundWorker.IsBusy)
			{
				DownloadBackgroundWorker.CancelAsync();
			}
		}

		/// <summary>
		/// A caught error is stored for DownloadSync2 before being rethrown so RunWorkerCompleted
		/// also gets it in e.Error. The finally signals the event on every path, so DownloadSync2
		/// can't wait forever.
		/// </summary>
		private static void DownloadBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				PenDevice.Download();

				if ((sender as BackgroundWorker).CancellationPending)
				{
					e.Cancel = true;
				}
			}
			catch (Exception error)
			{
				DownloadError = error;
				throw;
			}
			finally
			{
				DownloadManualResetEvent.Set();
			}
		}

		/// <summary>
		/// Downloaded is set to true and Saved to false even when the worker failed or was
		/// cancelled. Listeners get the error and cancel flag from e.
		/// </summary>
		internal static void DownloadBackgroundWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			Downloaded = true;
			Saved = false;

			DoDownloadCompleted(notebook, e.Error, e.Cancelled);
		}

		#endregion
		#region Image functions

		/// <summary>
		/// GDI+ Matrix operations prepend by default, so a point is translated first and then
		/// scaled. For example, x = 0 ends at about 10500.
		/// </summary>
		internal static Matrix PenToInkTranformMatrix
		{
			get
			{
				if (penToInkTranformMatrix == null)
				{
					penToInkTranformMatrix = new Matrix();
					penToInkTranformMatrix.Scale(2.1166666F, 2.1166666F);
					penToInkTranformMatrix.Translate(4960.63F, 0);
				}
				return penToInkTranformMatrix;
			}
		}

		/// <summary>
		/// Each PENUP closes a stroke made of the points after the previous PENUP, excluding the
		/// PENUP slot itself. For Down, Move, Move, Up at 0..3 with l = -1, the stroke gets 3
		/// points and l becomes 3. Points after the last PENUP never form a stroke.
		/// </summary>
		internal static Microsoft.Ink.Strokes CreateInkStrokes(Microsoft.Ink.Ink ink, Note page)
		{
			Microsoft.Ink.Strokes strokes = ink.CreateStrokes();

			System.Drawing.Point[] points = new System.Drawing.Point[page.Data.Count];

			int n = 0;
			int l = -1;
			foreach (PointState ps in page.Data)
			{
				if (ps.State == PENDOWN)
				{
					points[n].X = (int)ps.x;
					points[n].Y = (int)ps.y;
				}
				else if (ps.State == PENMOVE)
				{
					points[n].X = (int)ps.x;
					points[n].Y = (int)ps.y;
				}
				else if (ps.State == PENUP)
				{
					// The size is n-l-1, so back-to-back PENUP entries give an empty point array.
					Point[] tmp = new System.Drawing.Point[(n-l-1)];
					System.Array.Copy(points, l+1, tmp, 0, (n-l-1));

					Microsoft.Ink.Stroke s = ink.CreateStroke(tmp);
					s.DrawingAttributes.Width = 20;
					s.Transform(PenToInkTranformMatrix);
					strokes.Add(s);

					l = n;
				}
				n ++;
			}
			return strokes;
		}

		/// <summary>
		/// Returns fixed offsets and resolution, with overrides when the page's PID is 44,
		/// depending on whether the data is flipped. Strokes are split the same way as in
		/// CreateInkStrokes, but strokes with fewer than two points are dropped.
		/// </summary>
		internal static RawStrokes GetRawStrokes(Note page)
		{
			RawStrokes rawStrokes = new RawStrokes();

			rawStrokes.DeviceAngle = 0;
			rawStrokes.DeviceOffsetX = 5000;
			rawStrokes.DeviceOffsetY = 0;
			rawStrokes.DPIx1000 = 1200000;

			if (page.PID == 44)
			{
				rawStrokes.DeviceOffsetX = 5500;
				rawStrokes.DeviceOffsetY = -970;
				if (page.IsDataFlipped)
				{
					rawStrokes.DeviceOffsetX = 4200;
				}
			}


			Point[] points = new Point[page.Data.Count];

			int n = 0;
			int l = -1;
			foreach (PointState ps in page.Data)
			{
				if (ps.State == PENDOWN)
				{
					points[n].X = (int)ps.x;
					points[n].Y = (int)ps.y;
				}
				else if (ps.State == PENMOVE)
				{
					points[n].X = (int)ps.x;
					points[n].Y = (int)ps.y;
				}
				else if (ps.State == PENUP)
				{
					RawStroke rawStroke = new RawStroke(n-l-1);
					System.Array.Copy(points, l + 1, rawStroke.Points, 0, (n - l - 1));

					if (rawStroke.Points.Length > 1)
					{
						rawStrokes.Items.Add(rawStroke);
					}
					l = n;
				}
				n ++;
			}

			return rawStrokes;
		}

		/// <summary>
		/// Trailing zero bytes are trimmed first, so n becomes the length up to the last non-zero
		/// byte. The 7-byte header is then skipped. Fewer than 7 such bytes makes the count
		/// negative, and GetString throws ArgumentOutOfRangeException.
		/// </summary>
		internal static void InkToBase64(Microsoft.Ink.Ink ink, ref string Text)
		{
			byte[] buf = ink.Save(Microsoft.Ink.PersistenceFormat.Base64InkSerializedFormat);
			int n = 0;
			for (n = buf.Length-1; n >=0; n--)
			{
				if (buf[n] != 0x00)
				{
					break;
				}
			}

			n++;

			// chop off Extended serialized ink Header 'Base64['
			System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
			Text = enc.GetString(buf, 7, n-7);
		}

		#endregion

		// Convert Byte array to hex string. (For debugging)
		//
		public static string ByteArrayToHexString(byte[] bytes) 
		{ 
			// Each byte becomes a space plus two uppercase hex digits, so {0x0A, 0xFF} gives " 0A
			// FF". The capacity is only an initial size; the builder grows to three characters per
			// byte.
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes) 
			{ 
				sb.AppendFormat(" {0:X2}", b); 
			} 
			return sb.ToString();
		} 

		/// <summary>
		/// Native call that sends a string to an attached debugger.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern void OutputDebugString(string lpOutputString);

	}



	
	/// <summary>
	/// Carries StartDetect's options into DetectBackgroundWorker_DoWork as the RunWorkerAsync
	/// argument.
	/// </summary>
	internal class DetectParameters
	{
		public int InitialComPort;
		public bool SkipSerialPortDetection;
	}

}  // namespace
