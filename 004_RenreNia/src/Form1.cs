using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;


namespace RenreNia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// This must equal lastStep and the number of slides loaded per language.
        /// </summary>
        private static int numberOfImages = 10;

        private bool doFullScreen = true;
        private bool doExitAfterCalibrationRun = true;

        private string calibrationAppPath = "";

        private Byte currentOS = 0xFF;
        private String osName = "";
        private classOperatingSystem myOS = new classOperatingSystem();

        private int currentStep = 1;
        private int lastStep = 10;

        private Bitmap[] images = new Bitmap[numberOfImages];

        private string myAppName = "";

        private const int WM_TOUCH = 0x0240; //576 in decimal

        private bool systemLocaleIsChinese;

        private Size pictureBoxSize;
        private Rectangle screenSize;

        private Rectangle nextButtonRect;
        private Rectangle watchAgainButtonRect;
        private Rectangle calibrateButtonRect;

        /// <summary>
        /// The language FreeTouch hands the guide picks the slides: "Chinese" the Chinese ones,
        /// another the English ones. With none, the system locale decides.
        /// </summary>
        public Form1(string language = null)
        {
            InitializeComponent();

            screenSize = getScreenSize();
            Rectangle screenData = Screen.PrimaryScreen.Bounds;
            pictureBoxSize = screenData.Size;

            setPictureBoxSize(pictureBoxSize);

            // The program's own file, not the process's: under Mono that is the runtime.
            myAppName = Path.GetFileName(Application.ExecutablePath);
            calibrationAppPath = getExeFileName(Application.StartupPath);

            currentOS = myOS.CurrentOS;
            osName = myOS.OSName;
            systemLocaleIsChinese = language == null ? myOS.SystemLocaleIsChinese : language == "Chinese";

            loadImagesFromResources(systemLocaleIsChinese);
            // The picture box is sized to the full screen first, because scaling reads its width
            // and height.
            scaleImages(pictureBox1.Width, pictureBox1.Height);
            initButtonsRects();

            startWizard();
        }

        /// <summary>
        /// Each slide is replaced by a copy stretched to exactly this size. The aspect ratio is not
        /// kept.
        /// </summary>
        private void scaleImages(int screenWidth, int screenHeight)
        {
            for (int i = 0; i < numberOfImages; i++)
            {
                images[i] = new Bitmap(images[i], screenWidth, screenHeight);
            }
        }

        /// <summary>
        /// This must run after scaleImages. Clicks arrive in picture box pixels, so the rectangles
        /// must be measured on the scaled bitmaps.
        /// </summary>
        private void initButtonsRects()
        {
            

            int nextButtonWidth = (int) (images[0].Width * 0.11);
            int nextButtonHeight = (int)(images[0].Height * 0.08);

            int watchAgainButtonWidth = (int)(images[images.Length - 1].Width * 0.2);
            int watchAgainButtonHeight = (int)(images[images.Length - 1].Height * 0.142);

            int calibrateButtonWidth = (int)(images[images.Length - 1].Width * 0.2);
            int calibrateButtonHeight = (int)(images[images.Length - 1].Height * 0.142);

            
            // Button areas are fractions of the scaled slide, so they follow the screen size. On a
            // 1920x1080 screen, Next is at (1536, 939) and is 211x86. Watch again is at (480, 421)
            // and calibrate at (1094, 421), both 384x153.
            nextButtonRect          = new Rectangle((int)(images[0].Width * 0.80), (int)(images[0].Height * 0.87), nextButtonWidth, nextButtonHeight);
            watchAgainButtonRect    = new Rectangle((int)(images[images.Length - 1].Width * 0.25), (int)(images[images.Length - 1].Height * 0.39), watchAgainButtonWidth, watchAgainButtonHeight);
            calibrateButtonRect     = new Rectangle((int)(images[images.Length - 1].Width * 0.57), (int)(images[images.Length - 1].Height * 0.39), calibrateButtonWidth, calibrateButtonHeight);

            
        }

        private void loadImagesFromResources(bool systemLocaleIsChinese)
        {
            if (systemLocaleIsChinese)
            {
                images[0] = Properties.Resources._01_ZH;
                images[1] = Properties.Resources._02_ZH;
                images[2] = Properties.Resources._03_ZH;
                images[3] = Properties.Resources._04_ZH;
                images[4] = Properties.Resources._05_ZH;
                images[5] = Properties.Resources._06a_ZH;
                images[6] = Properties.Resources._06b_ZH;
                images[7] = Properties.Resources._07_ZH;
                images[8] = Properties.Resources._08_ZH;
                images[9] = Properties.Resources._09_ZH;

            }
            else//default EN
            {
                images[0] = Properties.Resources._01;
                images[1] = Properties.Resources._02;
                images[2] = Properties.Resources._03;
                images[3] = Properties.Resources._04;
                images[4] = Properties.Resources._05;
                images[5] = Properties.Resources._06a;
                images[6] = Properties.Resources._06b;
                images[7] = Properties.Resources._07;
                images[8] = Properties.Resources._08;
                images[9] = Properties.Resources._09;
            }
        }

        private Rectangle getScreenSize()
        {
            return Screen.GetWorkingArea(this);
        }

        private void setPictureBoxSize(Size size)
        {
            this.pictureBox1.Size = size;
        }

        private void startWizard()
        {
            wizardStep(currentStep);
        }
        private void endWizard()
        {
            // The calibration program is only started, not waited for. The wizard then exits at
            // once.
            runCalibrationApp(calibrationAppPath);
            if (doExitAfterCalibrationRun)
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Step n shows images[n - 1]. Steps 6 and 7 are slides 6a and 6b. A step outside 1 to 10
        /// leaves the current picture unchanged.
        /// </summary>
        private void wizardStep(int step)
        {
            switch (step)
            {
                case 1: pictureBox1.Image = loadImage("1");
                    break;
                case 2: pictureBox1.Image = loadImage("2");
                    break;
                case 3: pictureBox1.Image = loadImage("3");
                    break;
                case 4: pictureBox1.Image = loadImage("4");
                    break;
                case 5: pictureBox1.Image = loadImage("5");
                    break;
                case 6: pictureBox1.Image = loadImage("6a");
                    break;
                case 7: pictureBox1.Image = loadImage("6b");
                    break;
                case 8: pictureBox1.Image = loadImage("7");
                    break;
                case 9: pictureBox1.Image = loadImage("8");
                    break;
                case 10: pictureBox1.Image = loadImage("9");
                    break;
                default: break;

            }
        }

        private Bitmap loadImage(string imageID)
        {
            Bitmap image = null;
            try
            {


                switch (imageID)
                {
                    case "1":
                        image = images[0];
                        break;
                    case "2":
                        image = images[1];
                        break;
                    case "3":
                        image = images[2];
                        break;
                    case "4":
                        image = images[3];
                        break;
                    case "5":
                        image = images[4];
                        break;
                    case "6a":
                        image = images[5];
                        break;
                    case "6b":
                        image = images[6];
                        break;
                    case "7":
                        image = images[7];
                        break;
                    case "8":
                        image = images[8];
                        break;
                    case "9":
                        image = images[9];
                        break;
                    default: break;
                }
            }
            catch (IOException e)
            {
                showMessageBox(e.Message);
                image = null;
            }

            return image;
        }

        

        private void showMessageBox(string path){ MessageBox.Show(path);}

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {

        }
        private void Form1_Load(object sender, EventArgs e)
        {
            // Removing the border and taking the primary screen's bounds also covers the taskbar.
            // This matches the picture box size set in the constructor.
            if (doFullScreen)
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.Bounds = Screen.PrimaryScreen.Bounds;
            }
        }


        private void runCalibrationApp(string path)
        {
            try
            {
                // An empty path means no other executable was found beside this program.
                if (path != "")
                {
                    if (File.Exists(path))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo(path);
                        Process.Start(startInfo);
                    }else
                        showMessageBox(Strings.FileDoesNotExist + ": " + path);
                }
                else
                    showMessageBox(Strings.ErrorInApplicationPath + ": " + path);
            }
            catch (IOException e)
            {
                showMessageBox(e.Message);
            }
        }



        private void btnNext_Click(object sender, EventArgs e) { doNextStep(); }
        /// <summary>
        /// After step 5 on Windows XP or Windows 7, the wizard jumps straight to the last step and
        /// skips slides 6a to 8. For example, from step 5 it goes to 6, and 6 becomes 10. There is
        /// no upper bound here, so callers must not call this on the last step.
        /// </summary>
        private void doNextStep()
        {
            currentStep++;
            if (currentStep > 5)
            {
                if (osName.Equals(Strings.WindowsXP) || osName.Equals(Strings.Windows7))
                {
                    currentStep = lastStep;
                }
            }
            wizardStep(currentStep);
        }


        private void btnWatchAgain_Click(object sender, EventArgs e) { doWatchAgain(); }
        private void doWatchAgain()
        {
            currentStep = 1;
            wizardStep(currentStep);
        }


        private void btnCalibrate_Click(object sender, EventArgs e) { endWizard();}


        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // On the last step, only the watch-again and calibrate areas respond. A tap where Next
            // would be does nothing.
            if (currentStep != lastStep)
            {
                if (nextButtonRect.Contains(e.Location)) { doNextStep(); return; }
            }
            else if (currentStep == lastStep)
            {
                if (watchAgainButtonRect.Contains(e.Location)) { doWatchAgain(); return; }

                if (calibrateButtonRect.Contains(e.Location)) { endWizard(); }
            }

        }

        /// <summary>
        /// This returns the last .exe in the startup folder whose path contains neither this
        /// program's file name nor "uninst". It returns an empty string if the folder cannot be
        /// read or no file matches.
        /// </summary>
        private string getExeFileName(string path)
        {
            string myFilePath = "";
            DirectoryInfo myDir = new DirectoryInfo(path);
            string ext = "*.exe";

            FileInfo[] dirInfo;
            try
            {
                dirInfo = myDir.GetFiles(ext, SearchOption.TopDirectoryOnly);
            }
            catch
            {
                return myFilePath;
            }

            if (dirInfo != null)
                foreach (FileInfo info in dirInfo)
                {
                    // Contains is case-sensitive, so "Uninst" would not be excluded.
                    if (!info.FullName.Contains(myAppName) && !info.FullName.Contains("uninst"))
                        myFilePath = info.FullName;
                }

            return myFilePath;
        }

        

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                this.Close();
            }else
                if (keyData == Keys.Right || keyData == Keys.Space)
                {
                    if (currentStep != lastStep)
                        doNextStep();
                }
            return base.ProcessCmdKey(ref msg, keyData);
        }



        protected override void WndProc(ref Message m)//Catch Touch
        {
            // decode the message
            bool handled;

            switch (m.Msg)
            {
                case WM_TOUCH: handled = this.DecodeTouch(ref m); break;
                default:
                    handled = false; break;
            }
            // call the base WndProc
            base.WndProc(ref m);
            // The result is set after the base handler runs, so the base handler cannot overwrite
            // it.
            if (handled)
                // we handled the touch event - tell the OS that we did this.
                m.Result = new IntPtr(1);
        }

        /// <summary>
        /// For example, 0x00050003 gives a low word of 3 and a high word of 5.
        /// </summary>
        public static ushort LowWord(uint val) { return (ushort)(val); }
        public static ushort HighWord(uint val) { return (ushort)(val >> 16); }


        private bool DecodeTouch(ref Message m)
        {
            // dismantle the message
            ushort id = LowWord((uint)m.WParam.ToInt32());
            return false;
        }
    }
}
