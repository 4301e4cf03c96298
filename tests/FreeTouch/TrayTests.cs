/*
 * Drives FreeTouch's frmMain from xUnit through Tray. Tray builds the form through Ui, reads
 * private fields and calls private methods by reflection, and clicks menu items with PerformClick
 * through Ui.Post. Most tests first save a known calibration to the shared Settings and then
 * attach a PenStandIn for device 04F3:000A. They check the tray and balloon texts, menu state, the
 * lines the pen receives and the forms that open. One test instead starts FreeTouch.exe under mono
 * beside trayer and drives its tray menu with xdotool.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FreeTouch;
using Pegasus.Components;
using Xunit;
using Settings = FreeTouch.Properties.Settings;

namespace Tests.FreeTouch
{
    /// <summary>
    /// frmMain as Program makes it (never shown), with the pen stand-in as FreeTouch's pen (04F3:000A).
    /// </summary>
    public sealed class Tray : IDisposable
    {
        /// <summary>
        /// Created through Ui.Run, and read through Ui.Run or Ui.Post in these tests.
        /// </summary>
        public readonly frmMain Form;

        public Tray(bool forceCalibration = false)
        {
            // With forceCalibration true, the form opens CalibrateForm at start, as the argument
            // test expects.
            Form = Ui.Run(() => new frmMain(forceCalibration));
        }

        public static PenStandIn Pen()
        {
            return new PenStandIn("04F3", "000A");
        }

        /// <summary>
        /// The six elements of the pen-to-screen matrix, plus English as the language, so each test
        /// starts from known texts and a known calibration.
        /// </summary>
        public static void SaveCalibration(float m11, float m12, float m21, float m22, float tx, float ty)
        {
            // Settings are read and written on the UI thread, where the program saves them.
            Ui.Run(() =>
            {
                Settings s = Settings.Default;
                s.Language = "English";
                s.m11 = m11; s.m12 = m12; s.m21 = m21; s.m22 = m22; s.Tx = tx; s.Ty = ty;
                s.Save();
            });
        }

        public T Field<T>(string name)
        {
            // Looks up non-public instance fields only. A wrong name makes GetField return null
            // and fails here with a NullReferenceException.
            return (T)typeof(frmMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public object Call(string name, params object[] args)
        {
            // Exceptions thrown by the called method arrive wrapped in TargetInvocationException.
            return typeof(frmMain).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, args);
        }

        public string TrayText { get { return Ui.Run(() => Field<NotifyIcon>("notifyIcon").Text); } }

        public bool CalibrateEnabled { get { return Ui.Run(() => Field<ToolStripMenuItem>("MenuCalibrate").Enabled); } }

        public void Click(string menuItem)
        {
            // Uses Ui.Post so the test does not wait on the click, which may open a modal window.
            // Ui.Open then picks up that window.
            Ui.Post(() => Field<ToolStripMenuItem>(menuItem).PerformClick());
        }

        public void WaitConnected()
        {
            Ui.Waiting(() => TrayText == "Windows touch pen is connected!");
        }

        public void Dispose()
        {
            // Modal windows left open are closed before the form is disposed.
            Ui.CloseModalForms();
            Ui.Run(() => Form.Dispose());
        }
    }

    public class TrayTests
    {
        /// <summary>
        /// One held tap at a fixed point: down, 32 moves at the same place, then up.
        /// </summary>
        private static void Stroke(PenStandIn pen, int x, int y)
        {
            pen.Send("down " + x + " " + y);
            for (int i = 0; i < 32; i++) pen.Send("move " + x + " " + y);
            pen.Send("up");
        }

        [Fact]
        public void TrayTextBalloonAndCalibrateItemFollowConnectAndDisconnect()
        {
            // Identity matrix shifted by 5 in X and Y.
            Tray.SaveCalibration(1, 0, 0, 1, 5, 5);
            using (Tray tray = new Tray())
            {
                Assert.Equal("Windows touch pen is not detected.", tray.TrayText);
                Assert.False(tray.CalibrateEnabled);
                // Lets the form sit in the not-detected state before the pen is plugged in.
                Thread.Sleep(2500);
                using (PenStandIn pen = Tray.Pen())
                {
                    tray.WaitConnected();
                    Assert.True(tray.CalibrateEnabled);
                    Assert.Equal("Windows touch pen was detected", Ui.Run(() => tray.Field<NotifyIcon>("notifyIcon").BalloonTipText));
                    pen.Send("unplug");
                    Ui.Waiting(() => tray.TrayText == "Windows touch pen is not detected.");
                    Assert.False(tray.CalibrateEnabled);
                    Assert.Equal("Windows touch pen was disconnected!", Ui.Run(() => tray.Field<NotifyIcon>("notifyIcon").BalloonTipText));
                }
            }
        }

        [Fact]
        public void ConnectAppliesTheSavedCalibrationOsAndTabletMode()
        {
            // The pen should receive m11 scaled by 10000 as CA (1.25 gives 12500) and Ty as CF
            // (-40).
            Tray.SaveCalibration(1.25f, 0.5f, -0.25f, 1f, 300f, -40f);
            using (PenStandIn pen = Tray.Pen())
            using (Tray tray = new Tray())
            {
                Assert.EndsWith("calibration CA 12500", pen.Expect("calibration CA"));
                Assert.EndsWith("calibration CF -40", pen.Expect("calibration CF"));
                // The test expects os 255 here, then pen mode 0 with tablet mode 2.
                pen.Expect("os 255");
                pen.Expect("pen mode 0 tablet mode 2");
            }
        }

        [Fact]
        public void AnArgumentForcesCalibrationAndCancellingTurnsTabletModeBackOn()
        {
            Tray.SaveCalibration(1, 0, 0, 1, 5, 5);
            using (PenStandIn pen = Tray.Pen())
            using (Tray tray = new Tray(true))
            {
                Form calibrate = Ui.Open<CalibrateForm>();
                // Opening the calibration turns tablet mode to 1; cancelling it sets 2 again.
                pen.Expect("pen mode 0 tablet mode 1");
                Ui.Run(() => calibrate.DialogResult = DialogResult.Cancel);
                pen.Expect("pen mode 0 tablet mode 2");
            }
        }

        [Fact]
        public void CalibrateFromTheMenuSendsSavesTheMatrixAndUnplugClosesIt()
        {
            Tray.SaveCalibration(1, 0, 0, 1, 5, 5);
            using (PenStandIn pen = Tray.Pen())
            using (Tray tray = new Tray())
            {
                tray.WaitConnected();
                tray.Click("MenuCalibrate");
                Ui.Open<CalibrateForm>();
                // The taps follow the order of CalibrateForm.ScreenPoints. The checks below use
                // index 1, at pen point (2000, 2000), and index 3, at (30000, 30000).
                Stroke(pen, 30000, 2000);
                Stroke(pen, 2000, 2000);
                Stroke(pen, 2000, 30000);
                Stroke(pen, 30000, 30000);
                Ui.Open<UnitResetProgress>();
                // The values are saved once the progress window is gone.
                Ui.Waiting(() => Ui.Run(() => { Settings.Default.Reload(); return Settings.Default.m11 != 1; }), 10000);
                Settings s = Settings.Default;
                // The saved m11 reaches the pen multiplied by 10000 and truncated to an int.
                pen.Expect("calibration CA " + (int)(s.m11 * 10000));
                // The saved matrix maps pen points into 0 to 32767 screen units. A screen x of 100
                // on a 1024-pixel-wide screen corresponds to 100·32767/1024 ≈ 3199.9.
                Matrix penToScreen = new Matrix(s.m11, s.m12, s.m21, s.m22, s.Tx, s.Ty);
                PointF[] points = { new PointF(2000, 2000), new PointF(30000, 30000) };
                penToScreen.TransformPoints(points);
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                // Precision 1 compares the values to one decimal place.
                Assert.Equal(CalibrateForm.ScreenPoints[1].X * 32767f / screen.Width, points[0].X, 1);
                Assert.Equal(CalibrateForm.ScreenPoints[1].Y * 32767f / screen.Height, points[0].Y, 1);
                Assert.Equal(CalibrateForm.ScreenPoints[3].X * 32767f / screen.Width, points[1].X, 1);
                Assert.Equal(CalibrateForm.ScreenPoints[3].Y * 32767f / screen.Height, points[1].Y, 1);

                tray.Click("MenuCalibrate");
                Ui.Open<CalibrateForm>();
                // Unplugging the pen during calibration should close CalibrateForm.
                // IsFormAlreadyOpen returns null once it is gone.
                pen.Send("unplug");
                Ui.Waiting(() => Ui.Run(() => CalibrateForm.IsFormAlreadyOpen(typeof(CalibrateForm))) == null);
            }
        }

        [Fact]
        public void UserGuideGetsTheLanguageAndExitCodeOneStartsCalibration()
        {
            Tray.SaveCalibration(1, 0, 0, 1, 5, 5);
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "User Guide");
            Directory.CreateDirectory(folder);
            string guide = Path.Combine(folder, "RenreNia.exe");
            // A small guide program compiled here writes its first argument to the file args in
            // the folder and exits with code 1.
            Ui.CompileProgram(guide,
                "class P { static int Main(string[] a) { System.IO.File.WriteAllText(@\"" + folder + "/args\", a[0]); return 1; } }");
            using (PenStandIn pen = Tray.Pen())
            using (Tray tray = new Tray())
            {
                // Found because the folder is named User Guide; the next test shows other folders
                // give an empty name.
                Assert.Equal(guide, (string)tray.Call("getExeFileName", folder));
                tray.WaitConnected();
                Ui.Post(() => tray.Call("runUserGuideApp", guide));
                // Exit code 1 from the guide makes the form open CalibrateForm. The guide's
                // argument should be the saved language, English.
                Ui.Open<CalibrateForm>();
                Assert.Equal("English", File.ReadAllText(Path.Combine(folder, "args")));
            }
        }

        [Fact]
        public void AboutShowsTheNotDetectedTextThenTheFirmwareVersion()
        {
            Tray.SaveCalibration(1, 0, 0, 1, 5, 5);
            using (Tray tray = new Tray())
            {
                // With no pen attached, the firmware label shows the not-detected text.
                tray.Click("menuAbout");
                AboutBox1 about = Ui.Open<AboutBox1>();
                Assert.Equal("Firmware version: Windows touch pen is not detected.", Ui.Run(() => about.Controls["labelFirmware"].Text));
                Ui.Click(about, "OK");
                using (PenStandIn pen = Tray.Pen())
                {
                    tray.WaitConnected();
                    // Waits until the first About box has closed, so Ui.Open finds the new one.
                    Ui.Waiting(() => Ui.Run(() => Application.OpenForms.OfType<AboutBox1>().Any()) == false);
                    tray.Click("menuAbout");
                    about = Ui.Open<AboutBox1>();
                    // The version expected from the attached pen.
                    Assert.Equal("Firmware version: 1.7", Ui.Run(() => about.Controls["labelFirmware"].Text));
                }
            }
        }

        [Fact]
        public void ExitFromTheTrayMenuAsksAndOnYesEndsTheProgramWithCodeZero()
        {
            // Runs the built program with PEGASUS_HID_ROOT set to a no-pen folder. trayer provides
            // a tray for its icon.
            string bin = Path.GetDirectoryName(typeof(frmMain).Assembly.Location);
            ProcessStartInfo info = new ProcessStartInfo("mono", "FreeTouch.exe") { WorkingDirectory = bin, UseShellExecute = false };
            info.EnvironmentVariables["PEGASUS_HID_ROOT"] = Path.Combine(bin, "no-pen");
            using (Process trayer = Process.Start(new ProcessStartInfo("trayer", "--edge top --align right") { UseShellExecute = false }))
            using (Process program = Process.Start(info))
            {
                try
                {
                    Thread.Sleep(5000);
                    // The icon is the tray's only one, at the screen's top right; Exit is the menu's last item.
                    Ui.XDoTool("mousemove " + (Screen.PrimaryScreen.Bounds.Width - 12) + " 12 click 3");
                    Thread.Sleep(1000);
                    // Up and Return pick Exit; Tab then Return presses the question's other
                    // button, so the program must still run 3 seconds later.
                    Ui.XDoTool("key --delay 500 Up Return Tab Return");
                    Assert.False(program.WaitForExit(3000));
                    Ui.XDoTool("click 3");
                    Thread.Sleep(1000);
                    // Return on the first button answers yes, which should end the program with
                    // exit code 0.
                    Ui.XDoTool("key --delay 500 Up Return Return");
                    Assert.True(program.WaitForExit(10000));
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    // Kills whatever is still running, even when an assertion failed.
                    if (!program.HasExited) program.Kill();
                    trayer.Kill();
                }
            }
        }

        [Fact]
        public void ChineseLanguageGivesTheChineseTexts()
        {
            // Set without saving; the finally restores English for later tests in the same
            // process.
            Settings.Default.Language = "Chinese";
            try
            {
                using (Tray tray = new Tray())
                {
                    Assert.Equal("未检测到Windows 触控笔。", tray.TrayText);
                    Assert.Equal("校准", Ui.Run(() => tray.Field<ToolStripMenuItem>("MenuCalibrate").Text));
                    Assert.Equal("关于Free Touch", Ui.Run(() => tray.Field<ToolStripMenuItem>("menuAbout").Text));
                }
            }
            finally
            {
                Settings.Default.Language = "English";
            }
        }

        [Fact]
        public void HiddenPreferencesSaveOnOkAndReloadOnCancelAndTestOpensItsForm()
        {
            Tray.SaveCalibration(1, 0, 0, 1, 5, 5);
            using (Tray tray = new Tray())
            {
                // Changed in memory only. Cancel should reload the saved 5, and OK should save 9.
                Settings.Default.Tx = 7;
                tray.Click("MenuPreferences");
                Ui.Click(Ui.Open<frmPreferences>(), "Cancel");
                Assert.Equal(5f, Settings.Default.Tx);

                Ui.Waiting(() => Ui.Run(() => Application.OpenForms.OfType<frmPreferences>().Any()) == false);
                Settings.Default.Tx = 9;
                tray.Click("MenuPreferences");
                Ui.Click(Ui.Open<frmPreferences>(), "OK");
                Ui.Waiting(() => Ui.Run(() => !Application.OpenForms.OfType<frmPreferences>().Any()));
                Ui.Run(() => Settings.Default.Reload());
                Assert.Equal(9f, Settings.Default.Tx);

                // This item opens the coordinates test form, which frmMain also keeps in its
                // static form field.
                tray.Click("toolStripMenuItem1");
                CoordinatesTestForm test = Ui.Open<CoordinatesTestForm>();
                Assert.Same(frmMain.form, test);
            }
        }

        [Fact]
        public void CalibrationPointsKeepThoseWithinToleranceOfTheMeanInXAndYAndReplaceOutliersByIt()
        {
            // Mean X is (20·1000 + 10·1090)/30 = 1030. Points at 1000 lie 30 away and stay; points
            // at 1090 lie 60 away and become (1030, 1000).
            Point[] points = Enumerable.Repeat(new Point(1000, 1000), 20).Concat(Enumerable.Repeat(new Point(1090, 1000), 10)).ToArray();
            using (Tray tray = new Tray())
            {
                Point[] cleared = (Point[])tray.Call("clearPenCalibrationPoints", new object[] { points });
                Assert.Equal(Enumerable.Repeat(new Point(1000, 1000), 20).Concat(Enumerable.Repeat(new Point(1030, 1000), 10)), cleared);

                // A point far off in X is replaced though its Y lies within the tolerance.
                points = Enumerable.Repeat(new Point(1000, 1000), 29).Concat(new[] { new Point(1300, 1010) }).ToArray();
                // The means are X = 30300/30 = 1010 and Y = 30010/30 ≈ 1000, so the outlier
                // becomes (1010, 1000).
                cleared = (Point[])tray.Call("clearPenCalibrationPoints", new object[] { points });
                Assert.Equal(Enumerable.Repeat(new Point(1000, 1000), 29).Concat(new[] { new Point(1010, 1000) }), cleared);
            }
        }

        [Fact]
        public void TheGuideIsFoundOnlyInAUserGuideFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // An empty RenreNia.exe outside a User Guide folder, and a folder that does not exist,
            // both give an empty name.
            File.WriteAllText(Path.Combine(folder, "RenreNia.exe"), "");
            using (Tray tray = new Tray())
            {
                Assert.Equal("", (string)tray.Call("getExeFileName", folder));
                Assert.Equal("", (string)tray.Call("getExeFileName", Path.Combine(folder, "missing")));
            }
        }
    }
}
