/*
 * Tests the RenreNia guide form: it starts full screen on slide 0, steps through slides by the
 * next area and by keys, skips ahead when the OS name is Windows 7, supports watch-again and
 * Escape, launches a calibrator beside the program, maps OS versions to codes and names, and
 * chooses slides by language or locale. Each test gets a newly shown Form1 from the constructor
 * and disposes it afterwards. Tap and Key call the form's private click handler and ProcessCmdKey
 * by reflection, and slides are compared by reference with entries of the form's private images
 * array.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RenreNia;
using Xunit;

namespace Tests.RenreNia
{
    public class GuideTests : IDisposable
    {
        private readonly Form1 form;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own form on the first
        /// slide.
        /// </summary>
        public GuideTests()
        {
            form = Ui.Run(() => { Form1 f = new Form1(); f.Show(); return f; });
        }

        public void Dispose()
        {
            Ui.Run(() => form.Dispose());
        }

        [Fact]
        public void StartsFullScreenOnTheFirstSlide()
        {
            Ui.Run(() =>
            {
                Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
                Assert.Equal(Screen.PrimaryScreen.Bounds, form.Bounds);
                // Assert.Same requires the very bitmap held in images[0], not just an equal one.
                Assert.Same(Slide(0), Picture.Image);
            });
        }

        [Fact]
        public void NextAreaAndKeysStepThroughTheSlides()
        {
            Ui.Run(() =>
            {
                Tap(Field<Rectangle>("nextButtonRect"));
                Assert.Same(Slide(1), Picture.Image);
                Key(Keys.Right);
                // Space moves to the next slide just as Right does.
                Key(Keys.Space);
                Key(Keys.Right);
                Key(Keys.Right);
                Assert.Same(Slide(5), Picture.Image);
                Key(Keys.Right);
                Assert.Same(Slide(6), Picture.Image);
                for (int i = 0; i < 5; i++) Key(Keys.Right);
                // From slide 6, five steps only reach slide 9, so stepping stops at the last
                // slide.
                Assert.Same(Slide(9), Picture.Image);
            });
        }

        [Fact]
        public void OnWindows7TheGuideGoesFromStepFiveToTheLast()
        {
            Ui.Run(() =>
            {
                // Setting the private OS name to Windows 7 changes the path, so Right from slide 4
                // goes straight to slide 9.
                typeof(Form1).GetField("osName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, Strings.Windows7);
                for (int i = 0; i < 4; i++) Key(Keys.Right);
                Assert.Same(Slide(4), Picture.Image);
                Key(Keys.Right);
                Assert.Same(Slide(9), Picture.Image);
            });
        }

        [Fact]
        public void WatchAgainOnTheLastStepGoesBackAndNextDoesNothingThere()
        {
            Ui.Run(() =>
            {
                for (int i = 0; i < 9; i++) Key(Keys.Right);
                // On the last slide neither the next area nor Right moves on, but the watch-again
                // area returns to slide 0.
                Tap(Field<Rectangle>("nextButtonRect"));
                Key(Keys.Right);
                Assert.Same(Slide(9), Picture.Image);
                Tap(Field<Rectangle>("watchAgainButtonRect"));
                Assert.Same(Slide(0), Picture.Image);
            });
        }

        [Fact]
        public void EscapeClosesTheGuide()
        {
            Ui.Run(() =>
            {
                Key(Keys.Escape);
                // Escape closes the form, which disposes it.
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void CalibrateStartsTheOtherProgramBesideItAndExits()
        {
            // The folder is named "User Guide" and receives copies of RenreNia.exe, its related
            // files and the System DLLs, along with a compiled Calibrator.exe that only writes a
            // "started" file when it runs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "User Guide");
            Directory.CreateDirectory(folder);
            string bin = Path.GetDirectoryName(typeof(GuideTests).Assembly.Location);
            foreach (string file in Directory.GetFiles(bin, "RenreNia.exe*"))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            foreach (string file in Directory.GetFiles(bin, "System.*.dll"))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            Ui.CompileProgram(Path.Combine(folder, "Calibrator.exe"),
                "class P { static void Main() { System.IO.File.WriteAllText(\"" + Path.Combine(folder, "started") + "\", \"\"); } }");

            // Runs the copied program under mono from that folder, so it starts the Calibrator.exe
            // found beside it.
            ProcessStartInfo info = new ProcessStartInfo("mono", "RenreNia.exe") { WorkingDirectory = folder, UseShellExecute = false };
            using (Process guide = Process.Start(info))
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                // Gives the guide time to show full screen before any input is sent.
                Thread.Sleep(4000);
                // The picture box sits 12 pixels in; Calibrate is at 57% to 77% across, 39% to 53% down.
                string x = (12 + screen.Width * 67 / 100).ToString(), y = (12 + screen.Height * 46 / 100).ToString();
                Ui.XDoTool("mousemove " + x + " " + y);
                // Nine Right keys reach the last slide, where the Calibrate area is.
                Ui.XDoTool("key --delay 100 Right Right Right Right Right Right Right Right Right");
                Ui.XDoTool("click 1");
                // The guide must exit on its own within 10 seconds with code 0 after starting the
                // calibrator.
                Assert.True(guide.WaitForExit(10000));
                Assert.Equal(0, guide.ExitCode);
            }
            Ui.Waiting(() => File.Exists(Path.Combine(folder, "started")));
        }

        [Fact]
        public void OperatingSystemCodesAndNamesFollowTheWindowsVersion()
        {
            // Windows NT 5.1, 6.0, 6.1 and 6.2 map to the XP, Vista, 7 and 8 codes; 10.0, and any
            // Unix platform, map to "other".
            Assert.Equal(classOperatingSystem.isWinXP, classOperatingSystem.GetOSCode(new OperatingSystem(PlatformID.Win32NT, new Version(5, 1))));
            Assert.Equal(classOperatingSystem.isWinVista, classOperatingSystem.GetOSCode(new OperatingSystem(PlatformID.Win32NT, new Version(6, 0))));
            Assert.Equal(classOperatingSystem.isWin7, classOperatingSystem.GetOSCode(new OperatingSystem(PlatformID.Win32NT, new Version(6, 1))));
            Assert.Equal(classOperatingSystem.isWin8, classOperatingSystem.GetOSCode(new OperatingSystem(PlatformID.Win32NT, new Version(6, 2))));
            Assert.Equal(classOperatingSystem.isOther, classOperatingSystem.GetOSCode(new OperatingSystem(PlatformID.Win32NT, new Version(10, 0))));
            Assert.Equal(classOperatingSystem.isOther, classOperatingSystem.GetOSCode(new OperatingSystem(PlatformID.Unix, new Version(6, 1))));
            Assert.Equal(Strings.WindowsXP, classOperatingSystem.GetOSName(classOperatingSystem.isWinXP));
            Assert.Equal(Strings.Windows7, classOperatingSystem.GetOSName(classOperatingSystem.isWin7));
            Assert.Equal(Strings.UnknownOS, classOperatingSystem.GetOSName(classOperatingSystem.isOther));
        }

        [Fact]
        public void TheLanguageGivenPicksTheSlidesElseTheLocaleDoes()
        {
            Ui.Run(() =>
            {
                // The culture is saved and restored in finally, so the locale set here never leaks
                // into other tests.
                CultureInfo culture = CultureInfo.CurrentCulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-TW");
                    Assert.True(new classOperatingSystem().SystemLocaleIsChinese);
                    // With no language given, the zh-TW locale makes the slides Chinese, while
                    // "English" overrides that.
                    Assert.True(SlidesAreChinese(null));
                    Assert.False(SlidesAreChinese("English"));
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    Assert.False(new classOperatingSystem().SystemLocaleIsChinese);
                    Assert.True(SlidesAreChinese("Chinese"));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            });
        }

        private static bool SlidesAreChinese(string language)
        {
            using (Form1 guide = new Form1(language))
            {
                // Reads the private flag that the constructor sets from the language argument or
                // the locale.
                return (bool)typeof(Form1).GetField("systemLocaleIsChinese", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(guide);
            }
        }

        private PictureBox Picture
        {
            get { return Field<PictureBox>("pictureBox1"); }
        }

        private Bitmap Slide(int index)
        {
            return Field<Bitmap[]>("images")[index];
        }

        private T Field<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private void Tap(Rectangle area)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, area.X + area.Width / 2, area.Y + area.Height / 2, 0);
            // Clicks the centre of the given area by calling the picture box's click handler
            // directly.
            typeof(Form1).GetMethod("pictureBox1_MouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { Picture, e });
        }

        private void Key(Keys key)
        {
            // An empty Message is enough, since only the key value decides the step.
            Message msg = new Message();
            typeof(Form1).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { msg, key });
        }

    }
}
