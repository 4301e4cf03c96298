/*
 * Runs a borderless, topmost, full-screen tray form that manages a pen device through the
 * PegasusPen component and the notify-icon menu. At construction it picks the UI strings, checks
 * registry state for pen flicks and for an earlier Windows 8 calibration, then enables the pen and
 * runs the connect or disconnect handler once. timer1 clears Initializing about two seconds later,
 * so balloon tips appear only for later changes. On connect, the affine matrix saved in settings
 * is applied, or calibration starts when none is stored. During calibration, pen-move samples are
 * gathered in batches of 30, outliers are replaced by the mean, and the averaged point goes to
 * CalibrateForm; MenuCalibrate_Click then builds the pen-to-screen matrix, sends it to the device
 * and saves it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.IO;
using Pegasus.Library;
using Pegasus.Components;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Security.AccessControl;
namespace FreeTouch
{
	public class frmMain : System.Windows.Forms.Form
	{
		#region vars
		/// <summary>
		/// OS codes returned by getOSVersion and kept in currentOS, which is also passed to
		/// pegasusPen.SendOSCommand; 0xFF in currentOS means no code matched.
		/// </summary>
		private const byte isWinXP = 1;
		private const byte isWinVista = 2;
		private const byte isWin7 = 3;
		private const byte isWin8 = 4;
		/// <summary>
		/// True from construction until the first timer1 tick; while it is set, the connect and
		/// disconnect handlers update the tray text but show no balloon tip.
		/// </summary>
		private bool Initializing;
		private PointF ScreenPos;
		private PointF LastRepondedPenLocation = new PointF();
		private PointF LastNonRepondedPenLocation = new PointF();
	   
        private bool WriteMode;
		private bool PenButtonClicked;
		private int MoveTreshold;
		
		private bool EraserMode;
		/// <summary>
		/// Taken from the constructor argument and cleared on the first connect, so only that
		/// connect forces a calibration run instead of loading the saved matrix.
		/// </summary>
		private bool _ForceCalibration;
		/// <summary>
		/// Samples for the current calibration target, filled by pegasusPen_OnPenMove. POINT_COUNT
		/// is static and already 30 when instance fields initialize, so the array holds 30 points.
		/// </summary>
		Point[] PenCalibrationPoints = new Point[POINT_COUNT];
		int PenCalibrationPointsIndex;
		static int POINT_COUNT = 30;
		PointF LastPoint = PointF.Empty;
		private Pen pen = new Pen(Color.Black);

		
		public static Pen EraserPen = new Pen(Color.FromArgb(0x0, 0x0, 0x0, 0x0));
		
		
		/// <summary>
		/// English defaults; the constructor replaces them when the Language setting is "Chinese".
		/// </summary>
		private string CloseConfirmation = "Are you sure you want to stop all windows touch pen tray notifications?";
		private string ConnectText = "Windows touch pen is connected!";
		private string ConnectTooltip = "Windows touch pen was detected";
		private string DisconnectText = "Windows touch pen is not detected.";
		private string DisconnectTooltip = "Windows touch pen was disconnected!";
		private string CalibrateMessage = "Tap the middle of the target circle with the Pen...";
		private string MenuEmulateMouseText = "Emulate Mouse";
		private string MenuCalibrateText = "Calibrate...";
		private string MenuUserGuideText = "User Guide";
		private string MenuExitText = "Exit";
		
		string messagePenFlicks = "Pen Flicks is enabled, and can cause a delay using your windows touch pen.\nDo you want to disable Pen flicks?";
		string titlePenFlicks = "Pen Flicks";
		
		string messageWin8Calibration = "Please reset the previous calibration data in Control Panel.\nControl Panel – Hardware and Sound – Tablet PC Settings";
		string messageWin8Calibration2 = "Windows 8 calibration was done using this device.\nCalibrating with this tool can conflict previous calibration.\nWe recommend clearing previous calibration data before calibrating with this tool.";
		string titleWin8Calibration = "Windows 8 calibration";
		string WaitAfterCalibrationMessageTitle = "Free Touch";
		string WaitAfterCalibrationMessage = "Calibration in progress, please wait...";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private Pegasus.Components.PegasusPen pegasusPen;
		private System.Windows.Forms.ToolStripMenuItem MenuPreferences;
		private System.Windows.Forms.ToolStripMenuItem menuExit;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolStripMenuItem MenuCalibrate;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuAbout;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem MenuUserGuide;
		/// <summary>
		/// Stays 0xFF until the constructor sets it from getOSVersion.
		/// </summary>
		private byte currentOS = 0xFF;
		/// <summary>
		/// Exit code of the user guide process; a value of 1 starts calibration.
		/// </summary>
		private int guideExitCode = 1;
		/// <summary>
		/// Substring matched against HID device IDs in getWasCalibrated to pick this pen's registry
		/// entries.
		/// </summary>
		private string ourDeviceString = "VID_04F3&PID_000A";
		/// <summary>
		/// getWasCalibrated overwrites this with each "Device Parameters" path it opens under a
		/// matching device.
		/// </summary>
		private string calibrationDataRegKey = "";
		/// <summary>
		/// Percentage used by clearPenCalibrationPoints: a coordinate may differ from the batch
		/// mean by up to this share of its own value.
		/// </summary>
		private int TOLLERANCE = 5;
        /// <summary>
        /// Set by the hidden Test menu item to the form it opens.
        /// </summary>
        public static CoordinatesTestForm form;

		#endregion

		#region AutoClosingBox 
		/// <summary>
		/// Shows a standard message box that closes itself. A one-shot thread-pool timer fires
		/// after the timeout, finds a top-level window whose title equals the caption and sends it
		/// WM_CLOSE, which makes MessageBox.Show return.
		/// </summary>
		public class AutoClosingMessageBox
		{
			[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
			[System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
			private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
			private const int WM_CLOSE = 0x0010;
			System.Threading.Timer _timeoutTimer;
			string _caption;
			AutoClosingMessageBox(string text, string caption, int timeout)
			{
				_caption = caption;
				// A period of Infinite makes the timer fire only once, timeout milliseconds after
				// creation.
				_timeoutTimer = new System.Threading.Timer(OnTimerElapsed,
				null, timeout, System.Threading.Timeout.Infinite);
				// Blocks the calling thread until the user or OnTimerElapsed closes the box.
				MessageBox.Show(text, caption);
			}
			public static void Show(string text, string caption, int timeout)
			{
				new AutoClosingMessageBox(text, caption, timeout);
			}
			void OnTimerElapsed(object state)
			{
				// Runs on a thread-pool thread. When no window has the caption, nothing is sent,
				// but the timer is still disposed.
				IntPtr mbWnd = FindWindow(null, _caption);
				if (mbWnd != IntPtr.Zero)
					SendMessage(mbWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
				_timeoutTimer.Dispose();
			}
		}
		#endregion
		
		/// <summary>
		/// ForceCalibration makes the first pen connection start calibration even when a matrix is
		/// saved.
		/// </summary>
		public frmMain(bool ForceCalibration)
		{
			_ForceCalibration = ForceCalibration;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Mono's NotifyIcon(IContainer) leaves the container alone: added here, the icon
			// leaves the tray when the form is disposed.
			components.Add(notifyIcon);
			// Only the exact value "Chinese" switches the texts; any other value keeps the English
			// field initializers.
			if (Properties.Settings.Default.Language == "Chinese")
			{
				CloseConfirmation = "确认要退出触控笔程序吗 ?";
				ConnectText = "Windows 触控笔已连接！";
				ConnectTooltip = "已检测到Windows触控笔。";
                DisconnectText = "未检测到Windows 触控笔。";
				DisconnectTooltip = "Windows 触控笔断开连接！";
                CalibrateMessage = "用触控笔点击圆盘中心校准";
				MenuEmulateMouseText = "模拟鼠标";
				MenuCalibrateText = "校准";
				MenuUserGuideText = "用户指南";
				MenuExitText = "退出";
				messagePenFlicks = "笔势已启用，它会导致您使用Windows触控笔的延时。.\n是否关闭笔势功能？";
				titlePenFlicks = "笔势";
				messageWin8Calibration = "请在控制面板中清除之前的校准数据。\n控制面板—硬件和声音—平板电脑设置";
				messageWin8Calibration2 = "使用Free Touch 校准会与Windows 8\n系统内置的校准程序数据冲突.\n强烈建议您在用Free Touch校准前清空之前的校准数据";
				titleWin8Calibration = "Windows 8 校准";
				menuAbout.Text = "关于Free Touch";
                notifyIcon.Text = "Free Touch 屏幕通知";
				WaitAfterCalibrationMessageTitle = "Free Touch";
				WaitAfterCalibrationMessage = "正在校准，请等待";
			}

			// Menu texts are applied after the language block so they use whichever strings it
			// chose.
			notifyIcon.BalloonTipTitle = Application.ProductName;
			MenuCalibrate.Text = MenuCalibrateText;
			MenuUserGuide.Text = MenuUserGuideText;
			menuExit.Text = MenuExitText;

			// Set before the handlers run below, so the startup connect or disconnect call shows
			// no balloon tip.
			Initializing = true;
			currentOS = getOSVersion();
			// Both prompts are modal, so the pen is enabled only after the user has answered them.
			if(getIsFlickEnabled())
			{
				showPenFlickMessage();
			}
			if (currentOS == isWin8 && getWasCalibrated())
			{
				showWin8CalibrationDoneOnDeviceMessage();
			}
			// The component starts disabled in InitializeComponent. The matching handler is then
			// called once by hand, with a null sender, for the state the pen is in right now.
			pegasusPen.Enabled = true;
			if (pegasusPen.Connected)
				pegasusPen_OnConnect(null, new EventArgs());
			else
				pegasusPen_OnDisconnect(null, new EventArgs());
			// Starts the 2000 ms timer whose first tick clears Initializing and stops it.
			timer1.Enabled = true;
			// Using the back color as TransparencyKey makes the background see-through; the form
			// then covers the primary screen from its origin.
			TransparencyKey = this.BackColor;
			this.Location = new Point(0, 0);
			this.Size = Screen.PrimaryScreen.Bounds.Size;
		}

		/// <summary>
		/// A Yes answer writes 0 to FlickMode; No leaves the registry unchanged.
		/// </summary>
		private void showPenFlickMessage()
		{
			DialogResult penFlickAnswerResult = MessageBox.Show(messagePenFlicks, titlePenFlicks, MessageBoxButtons.YesNo);
			if (penFlickAnswerResult == DialogResult.Yes)
			{
				setFlickEnabled(0);
			}
		}

		private void showWin8CalibrationDoneOnDeviceMessage()
		{
			MessageBox.Show(messageWin8Calibration, titleWin8Calibration);
		}

		/// <summary>
		/// Deletes UserLinearityData under the given HKLM subkey. Every exception is caught without
		/// a message, including the one that follows when OpenSubKey returns null for an absent
		/// key, so a failure leaves the value in place.
		/// </summary>
		private void clearWin8CalibrationData(string keyToClear)
		{
			try
			{
				// Formatting with "{0}" yields the same string as keyToClear.
				string tmpregkey = string.Format(@"{0}", keyToClear);
				RegistryKey key = Registry.LocalMachine.OpenSubKey(tmpregkey, true);
				key.DeleteValue("UserLinearityData", true);
			}
			catch (UnauthorizedAccessException ex)
			{
				// installation does not have required permission
			}
			catch (ObjectDisposedException ex)
			{
				// registry key is closed
			}
			catch (System.Security.SecurityException ex)
			{
				// user does not have the permissions required to read from the registry key
			}
			catch (ArgumentException ex)
			{
				// name is longer than MaxNameLength, which for HKLM is 16383
			}
			catch (Exception ex)
			{
				// something very bad happened
			}
		}

		/// <summary>
		/// Reads FlickMode from the current user's pen settings, and only a value whose text is "1"
		/// counts as enabled. A missing value falls back to true, whose text "True" is not "1", so
		/// it reads as disabled; a missing key throws and also gives false.
		/// </summary>
		private bool getIsFlickEnabled()
		{
			bool result = true;
			try
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Wisp\Pen\SysEventParameters", false);
				string keyValue = "";
				keyValue = key.GetValue("FlickMode", true).ToString();
				result = keyValue.Equals("1");
				key.Close();
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Walks three levels under HKLM SYSTEM\ControlSet001\Enum\HID: device IDs containing
		/// ourDeviceString, their instance subkeys, then subkeys named "Device Parameters". It
		/// returns true at the first value name containing "UserLinearityData". Any registry error
		/// gives false.
		/// </summary>
		private bool getWasCalibrated()
		{
			bool result = false;
			RegistryKey key;

			try
			{
				key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Enum\HID", false);
				string[] devicesIDList = key.GetSubKeyNames();
				// Each key is closed before descending, and the next level is reopened by its full
				// path.
				key.Close();
				foreach (string deviceID in devicesIDList)
				{
					if (deviceID.Contains(ourDeviceString)) //to monitor calibration for our device only
					{
						key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Enum\HID\" + deviceID, false);
						string[] SubKeyNames = key.GetSubKeyNames();
						key.Close();
						foreach (string subkeySingle in SubKeyNames)
						{
							key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\ControlSet001\Enum\HID\" + deviceID + @"\" + subkeySingle, false);
							string[] SublowestKeyNames = key.GetSubKeyNames();
							key.Close();
							foreach (string wantedKey in SublowestKeyNames)
							{
								if (wantedKey.Contains("Device Parameters"))
								{
									calibrationDataRegKey = @"SYSTEM\ControlSet001\Enum\HID\" + deviceID + @"\" + subkeySingle + @"\Device Parameters";
									key = Registry.LocalMachine.OpenSubKey(calibrationDataRegKey, false);
									string[] ValueNames = key.GetValueNames();
									key.Close();
									foreach (string tmpValueName in ValueNames)
									{
										if (tmpValueName.Contains("UserLinearityData"))
										{
											result = true;
											return result;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Writes the int as a DWORD FlickMode value. It does nothing when the key is missing, and
		/// exceptions are dropped.
		/// </summary>
		private void setFlickEnabled(int value)
		{
			try
			{
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Wisp\Pen\SysEventParameters", true);
				if (key != null)
				{
					key.SetValue("FlickMode", value);
                    key.Close();
				}
			}
			catch (Exception )
			{
			}
		}


		/// <summary>
		/// Maps the major/minor version to the isWin* codes: 5.x gives XP, 6.0 Vista, 6.1 Win7, 6.2
		/// Win8. Any other version, or a platform other than Windows NT, stays 0xFF.
		/// </summary>
		private byte getOSVersion()
		{
			byte OSVersion = 0xFF;
			OperatingSystem osInfo = null;
			try
			{
				osInfo = System.Environment.OSVersion;
				if (osInfo.Platform != PlatformID.Win32NT)
					return OSVersion;
				Version osVersion = osInfo.Version;
				int versionMajor = osVersion.Major;
				switch (versionMajor)
				{
					case 5:
						{
							OSVersion = isWinXP;
							break;
						}
					case 6:
						{
							switch (osVersion.Minor)
							{
								case 0:
									{
										OSVersion = isWinVista;
										break;
									}
								case 1:
									{
										OSVersion = isWin7;
										break;
									}
								case 2:
									{
										OSVersion = isWin8;
										break;
									}
							}
							break;
						}
				}
			}
			catch (Exception)
			{
				OSVersion = 0xFF;
			}
			return OSVersion;
		}
		
		/// <summary>
		/// Enables calibration and shows a balloon tip after startup. It then either forces
		/// calibration once or applies the saved matrix.
		/// </summary>
		private void pegasusPen_OnConnect(object sender, EventArgs e)
		{
			notifyIcon.Text = ConnectText;
			MenuCalibrate.Enabled = true;
			if (!Initializing)
			{
				notifyIcon.BalloonTipText = ConnectTooltip;
				notifyIcon.ShowBalloonTip(1);
			}
			if (_ForceCalibration)
			{
				_ForceCalibration = false;
				MenuCalibrate.PerformClick();
			}
			else
			{
                // The settings hold the six values saved by MenuCalibrate_Click in Matrix.Elements
                // order: m11, m12, m21, m22, dx, dy.
                Matrix matrix = new Matrix(Properties.Settings.Default.m11, Properties.Settings.Default.m12, Properties.Settings.Default.m21, Properties.Settings.Default.m22, Properties.Settings.Default.Tx, Properties.Settings.Default.Ty);
				// A zero first row or an identity matrix counts as no stored calibration. For
				// example, saved values 1,0,0,1,0,0 give identity and start the calibration flow.
				if ((Properties.Settings.Default.m11 == 0 && Properties.Settings.Default.m12 == 0) || matrix.IsIdentity)
					MenuCalibrate.PerformClick();
				else
				{
						// Same order as after a fresh calibration in MenuCalibrate_Click: matrix,
						// then OS command, then tablet mode on.
						pegasusPen.SetCalibration(matrix);
						pegasusPen.SendOSCommand(currentOS);
						pegasusPen.Device.TabletMode = true;
				}
			}
		}
		/// <summary>
		/// Shows a modal progress dialog and blocks until it closes, then disposes it.
		/// </summary>
		private void loadProgress()
		{
			UnitResetProgress resetProgress = new UnitResetProgress(WaitAfterCalibrationMessageTitle, WaitAfterCalibrationMessage, 5000);
			resetProgress.ShowDialog();
			resetProgress.Dispose();
		}
		/// <summary>
		/// Disables calibration and closes any open CalibrateForm, so a calibration in progress
		/// ends when the pen goes away.
		/// </summary>
		private void pegasusPen_OnDisconnect(object sender, EventArgs e)
		{
			notifyIcon.Text = DisconnectText;
			MenuCalibrate.Enabled = false;
			if (!Initializing)
			{
				notifyIcon.BalloonTipText = DisconnectTooltip;
				notifyIcon.ShowBalloonTip(1);
			}
			// IsFormAlreadyOpen gives null when no such form is open.
			CalibrateForm calibrateForm = (CalibrateForm)CalibrateForm.IsFormAlreadyOpen(typeof(CalibrateForm));
			if (calibrateForm != null)
				calibrateForm.Close();
		}
		
		/// <summary>
		/// Only a Yes answer closes the form.
		/// </summary>
		private void menuExit_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(CloseConfirmation, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				Close();
		}		
		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			frmPreferences prefs = new frmPreferences();
			prefs.ShowDialog();
		}
		/// <summary>
		/// The first tick ends startup and disables the timer, so it runs just once.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			Initializing = false;
			timer1.Enabled = false;
		}
		/// <summary>
		/// Each pen-down restarts sampling for the current target, so one batch comes from one
		/// stroke.
		/// </summary>
		private void pegasusPen_OnPenDown(object source, PenEventArgs e)
		{
			if (CalibrateForm.Calibrating)
			{
				PenCalibrationPointsIndex = 0;
			}
		}
		private void pegasusPen_OnPenMove(object source, PenEventArgs e)
		{
			// Samples count only while calibrating and while fewer than POINT_COUNT are stored.
			// After the 30th, the index stays at 30 and further moves are ignored until the next
			// pen-down.
			if (CalibrateForm.Calibrating && PenCalibrationPointsIndex < POINT_COUNT)
			{
				CalibrateForm.form.OnPenMove(e.Location);
				CalibrateForm.EnableBlinking();
				PenCalibrationPoints[PenCalibrationPointsIndex] = e.Location;
				// The 30th sample (index 29) completes the batch. Integer division truncates, so
				// an X sum of 30029 gives 1000.
				if (PenCalibrationPointsIndex == POINT_COUNT - 1)
				{
					int X = 0;
					int Y = 0;
					// Outliers are swapped for the mean first, so a stray sample pulls the average
					// less.
					PenCalibrationPoints = clearPenCalibrationPoints(PenCalibrationPoints);
					for (int i = 0; i < PenCalibrationPoints.Length; i++)
					{
						X += PenCalibrationPoints[i].X;
						Y += PenCalibrationPoints[i].Y;
					}
					Point testPoint = new Point(X / POINT_COUNT, Y / POINT_COUNT);
					CalibrateForm.Next(testPoint);
				}
				PenCalibrationPointsIndex++;
			}
		}

		/// <summary>
		/// Replaces outliers with the mean so they can't skew the later average: a point is kept
		/// only when both its X and its Y lie within the tolerance of the mean, a coordinate equal
		/// to the mean included. The tolerance is a percentage of the coordinate itself: with X =
		/// 1000 and TOLLERANCE 5, X is kept up to a mean of 1050.
		/// </summary>
		private Point[] clearPenCalibrationPoints(Point[] PenCalibrationPoints)
		{
			ArrayList points = new ArrayList();
			int X = 0;
			int Y = 0;
			for (int i = 0; i < PenCalibrationPoints.Length; i++)
			{
				X += PenCalibrationPoints[i].X;
				Y += PenCalibrationPoints[i].Y;
			}
			// Integer mean of the batch; it is only called with the full 30-element array, and an
			// empty array would throw DivideByZeroException here.
			Point mediumPoint = new Point(X / PenCalibrationPoints.Length, Y / PenCalibrationPoints.Length);
			for (int i = 0; i < PenCalibrationPoints.Length; i++)
			{
				// Example with mean X 1040: an X of 1000 is below the mean, and 1000+50=1050
				// reaches it, so it is kept. An X of 1100 is above the mean, and 1100-55=1045
				// stays above it, so it is replaced. Y is tested the same way, and both must pass.
				if ((((PenCalibrationPoints[i].X <= mediumPoint.X) && (((PenCalibrationPoints[i].X + ((PenCalibrationPoints[i].X * TOLLERANCE) / 100)) >= mediumPoint.X)))
					|| ((PenCalibrationPoints[i].X > mediumPoint.X) && (((PenCalibrationPoints[i].X - ((PenCalibrationPoints[i].X * TOLLERANCE) / 100)) <= mediumPoint.X))))
					&& (((PenCalibrationPoints[i].Y <= mediumPoint.Y) && (((PenCalibrationPoints[i].Y + ((PenCalibrationPoints[i].Y * TOLLERANCE) / 100)) >= mediumPoint.Y)))
					|| ((PenCalibrationPoints[i].Y > mediumPoint.Y) && (((PenCalibrationPoints[i].Y - ((PenCalibrationPoints[i].Y * TOLLERANCE) / 100)) <= mediumPoint.Y)))))
				{
					points.Add(PenCalibrationPoints[i]);
				}
				else
				{
					points.Add(mediumPoint);
				}

			}
			// The result has the same length and order as the input.
			return (Point[])points.ToArray(typeof(Point));
		}

		/// <summary>
		/// Switches the device from tablet mode to coordinate mode and runs the modal calibration.
		/// On success it builds, applies and saves the pen-to-screen matrix; otherwise it only
		/// restores tablet mode.
		/// </summary>
		private void MenuCalibrate_Click(object sender, EventArgs e)
		{
			if (pegasusPen.IsPenConnected())
			{
				pegasusPen.Device.TabletMode = false;
                pegasusPen.Device.PenMode = PenMode.Coordinate;
				if (CalibrateForm.StartCalibrate(CalibrateMessage))
				{
					// Compute the PenToScreen transform
					int width = Screen.PrimaryScreen.Bounds.Width; int height = Screen.PrimaryScreen.Bounds.Height;
					// Screen pixels are scaled to a 0–32767 range; a width of 1920 gives ScaleX of
					// about 17.07, so pixel 960 maps to about 16383.5.
					float ScaleX = 32767.0F / width; float ScaleY = 32767.0F / height; 
					// Matrix(rect, points) maps the rect's upper-left, upper-right and lower-left
					// corners to the three points given. Pen sample 1 therefore pairs with the
					// corner at ScreenPoints[1], sample 0 with the upper-right corner and sample 2
					// with the lower-left corner.
					RectangleF ScreenRect = new RectangleF(CalibrateForm.ScreenPoints[1].X * ScaleX, CalibrateForm.ScreenPoints[1].Y * ScaleY, (CalibrateForm.ScreenPoints[3].X - CalibrateForm.ScreenPoints[1].X) * ScaleX, (CalibrateForm.ScreenPoints[3].Y - CalibrateForm.ScreenPoints[1].Y) * ScaleY); PointF[] PenPoints = new PointF[3]; 
					PenPoints[0] = new PointF(CalibrateForm.PenPoints[1].X, CalibrateForm.PenPoints[1].Y); 
					PenPoints[1] = new PointF(CalibrateForm.PenPoints[0].X, CalibrateForm.PenPoints[0].Y); 
					PenPoints[2] = new PointF(CalibrateForm.PenPoints[2].X, CalibrateForm.PenPoints[2].Y); 
					Matrix m = new Matrix(ScreenRect, PenPoints); 
					// After inversion, m maps raw pen coordinates into the scaled screen range.
					// TransformPoints then rewrites CalibrateForm.PenPoints in place.
					m.Invert(); 
					m.TransformPoints(CalibrateForm.PenPoints);

					// Checked again because the pen may have disconnected during the modal
					// calibration.
					if (pegasusPen.IsPenConnected())
					{
						pegasusPen.SetCalibration(m);
						pegasusPen.SendOSCommand(currentOS);
						pegasusPen.Device.TabletMode = true;
						//show waiting form
						loadProgress();
					}

					// On Windows 7 the device is disconnected after calibration; the matrix is
					// still saved below.
					if (currentOS == isWin7)
					{
						if (pegasusPen.IsPenConnected())
						{
							pegasusPen.DisconnectDevice();
                        }
                    }

                    // Saved in Elements order so pegasusPen_OnConnect can rebuild the same matrix.
                    Properties.Settings.Default.m11 = m.Elements[0];
                    Properties.Settings.Default.m12 = m.Elements[1];
                    Properties.Settings.Default.m21 = m.Elements[2];
                    Properties.Settings.Default.m22 = m.Elements[3];
                    Properties.Settings.Default.Tx = m.Elements[4];
                    Properties.Settings.Default.Ty = m.Elements[5];
					Properties.Settings.Default.Save();
				}
				else
				{
					// After a cancelled or failed calibration, tablet mode is restored and the
					// saved settings are left unchanged.
					if (pegasusPen.IsPenConnected())
					{
						pegasusPen.Device.TabletMode = true;
					}
				}
			}
		}
		/// <summary>
		/// Rotates by α radians with X' = X·cos α + Y·sin α and Y' = Y·cos α − X·sin α, truncated
		/// toward zero. For example, α = π/2 turns (1, 0) into (0, −1).
		/// </summary>
		private Point RotatePenPoint(double α, Point point)
		{
			return new Point
			{
				Y = (int)(point.Y * Math.Cos(α) - point.X * Math.Sin(α)),
				X =
			(int)(point.Y * Math.Sin(α) + point.X * Math.Cos(α))
			};
		}

		private void pegasusPen_OnPenButtonDown(object source, EventArgs e)
		{
			// Toggles on each button press rather than tracking whether the button is held.
			PenButtonClicked = !PenButtonClicked;
		}
		private void menuAbout_Click(object sender, EventArgs e)
		{
			// Firmware is read only while the pen is connected; otherwise the disconnect text is
			// shown in its place.
			string firmVersion = "";
			if (pegasusPen.IsPenConnected())
			{
				firmVersion = pegasusPen.Device.Firmware;
			}
			else
			{
				firmVersion = DisconnectText;
			}
			AboutBox1 aboutBox = new AboutBox1(firmVersion, Properties.Settings.Default.Language);
			aboutBox.ShowDialog();
		}

		private void toolStripMenuItem1_Click_1(object sender, EventArgs e)
		{
			// Handler of the hidden Test item; the modal form is also kept in the static field.
			form = new CoordinatesTestForm();
			form.ShowDialog();
		}
		private const string WizardAppName = "User Guide";
		private const string FileDoesNotExist = "File does not exist in:";
		private const string ErrorInApplicationPath = "Error in application path";
		
		/// <summary>
		/// Returns the full path of "RenreNia.exe" in the top directory of path. It
		/// returns "" when the file is absent or the directory can't be read.
		/// </summary>
		private string getExeFileName(string path)
		{
			DirectoryInfo di = new DirectoryInfo(path);
			string exeFileName = "";
			string pattern = "RenreNia.exe";
			FileInfo[] fileArray;
			try
			{
				fileArray = di.GetFiles(pattern, SearchOption.TopDirectoryOnly);
			}
			catch
			{
				return exeFileName;
			}
			if (fileArray != null)
				foreach (FileInfo singleFile in fileArray)
				{
					// Only a match whose full path contains "User Guide" is taken, so the startup
					// directory's path must include that text; otherwise "" is returned.
					if (singleFile.FullName.Contains(WizardAppName))
						exeFileName = singleFile.FullName;
				}
			return exeFileName;
		}
		private void MenuUserGuide_Click(object sender, EventArgs e)
		{
			// The closing menu lets the pointer go first; until then the guide would get no click.
			Application.DoEvents();
			// An empty result leads to the application-path error message in runUserGuideApp.
			string filePath = getExeFileName(Application.StartupPath);
			runUserGuideApp(filePath);
		}
		private void showMessageBox(string path)
		{
			MessageBox.Show(path);
		}
		/// <summary>
		/// Starts the guide with the argument "English" or "Chinese" and blocks the UI thread until
		/// it exits. An exit code of 1 then starts calibration.
		/// </summary>
		private void runUserGuideApp(string path)
		{
			try
			{
				if (path != "")
				{
					if (File.Exists(path))
					{
						ProcessStartInfo myProcessStartInfo = new ProcessStartInfo(path);
						string tmpLanguage;
						// Any language setting other than "English" passes "Chinese".
						if (Properties.Settings.Default.Language == "English")
						{
							tmpLanguage = string.Format(@"{0}", "English");
						}
						else
						{
							tmpLanguage = string.Format(@"{0}", "Chinese");
						}
						myProcessStartInfo.Arguments = tmpLanguage;
						Process myProcess = Process.Start(myProcessStartInfo);
						myProcess.WaitForExit();
						//get the exit code from the process and store it in a variable   
						guideExitCode = myProcess.ExitCode;
						myProcess.Dispose();

						//if we got exit code 1 from the application start the calibration
						if (guideExitCode == 1)
						{
							MenuCalibrate.PerformClick();
						}
					}
					else
					{
						showMessageBox(FileDoesNotExist + ": " + path);
					}
				}
				else
				{
					showMessageBox(ErrorInApplicationPath + ": " + path);
				}
			}
			catch (IOException ioe)
			{
				showMessageBox(ioe.Message);
			}
		}
		
		#region Dispose, InitializeComponent
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				// Disposing the container also disposes the notify icon, timer, context menu and
				// pegasusPen created with it.
				components.Dispose();
			}
			base.Dispose( disposing );
		}



		/// <summary>
		/// The Test and Preferences items start hidden. timer1 uses a 2000 ms interval, and
		/// pegasusPen starts disabled with InitialComPort -1 until the constructor enables it.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuCalibrate = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuUserGuide = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pegasusPen = new Pegasus.Components.PegasusPen(this.components);
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.BalloonTipText = "Free Touch Screen Notification";
            this.notifyIcon.BalloonTipTitle = "Free Touch Screen";
            this.notifyIcon.ContextMenuStrip = this.contextMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Free Touch Screen Notifications";
            this.notifyIcon.Visible = true;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.MenuCalibrate,
            this.MenuUserGuide,
            this.toolStripSeparator1,
            this.MenuPreferences,
            this.menuAbout,
            this.toolStripSeparator2,
            this.menuExit});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(179, 148);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(178, 22);
            this.toolStripMenuItem1.Text = "Test";
            this.toolStripMenuItem1.Visible = false;
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click_1);
            // 
            // MenuCalibrate
            // 
            this.MenuCalibrate.Name = "MenuCalibrate";
            this.MenuCalibrate.Size = new System.Drawing.Size(178, 22);
            this.MenuCalibrate.Text = "Calibrate...";
            this.MenuCalibrate.Click += new System.EventHandler(this.MenuCalibrate_Click);
            // 
            // MenuUserGuide
            // 
            this.MenuUserGuide.Name = "MenuUserGuide";
            this.MenuUserGuide.Size = new System.Drawing.Size(178, 22);
            this.MenuUserGuide.Text = "User Guide";
            this.MenuUserGuide.Click += new System.EventHandler(this.MenuUserGuide_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
            // 
            // MenuPreferences
            // 
            this.MenuPreferences.Image = global::FreeTouch.Properties.Resources.gear;
            this.MenuPreferences.Name = "MenuPreferences";
            this.MenuPreferences.Size = new System.Drawing.Size(178, 22);
            this.MenuPreferences.Text = "&Preferences...";
            this.MenuPreferences.Visible = false;
            this.MenuPreferences.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // menuAbout
            // 
            this.menuAbout.Name = "menuAbout";
            this.menuAbout.Size = new System.Drawing.Size(178, 22);
            this.menuAbout.Text = "About Free Touch...";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(175, 6);
            this.toolStripSeparator2.Visible = false;
            // 
            // menuExit
            // 
            this.menuExit.Image = global::FreeTouch.Properties.Resources.exit;
            this.menuExit.Name = "menuExit";
            this.menuExit.Size = new System.Drawing.Size(178, 22);
            this.menuExit.Text = "E&xit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pegasusPen
            // 
            this.pegasusPen.Enabled = false;
            this.pegasusPen.InitialComPort = -1;
            this.pegasusPen.Saved = false;
            this.pegasusPen.OnPenDown += new Pegasus.Library.PenEventDelegate(this.pegasusPen_OnPenDown);
            this.pegasusPen.OnPenMove += new Pegasus.Library.PenEventDelegate(this.pegasusPen_OnPenMove);
            this.pegasusPen.OnConnect += new System.EventHandler(this.pegasusPen_OnConnect);
            this.pegasusPen.OnDisconnect += new System.EventHandler(this.pegasusPen_OnDisconnect);
            this.pegasusPen.OnPenButtonDown += new Pegasus.Library.PenButtonDelegate(this.pegasusPen_OnPenButtonDown);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(581, 247);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMain";
            this.ShowInTaskbar = false;
            this.Text = "Pegasus Tray Application";
            this.TopMost = true;
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

	}
}
