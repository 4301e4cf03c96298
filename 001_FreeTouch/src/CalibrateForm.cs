using System;
using System.Drawing;
using System.Windows.Forms;

namespace FreeTouch
{
    /// <summary>
    /// Full-screen calibration: shows one target at a time with the message, in the order of
    /// ScreenPoints ([0] top-right, [1] top-left, [2] bottom-left, [3] bottom-right). frmMain feeds
    /// it the pen moves and, through Next, the averaged pen point of each target; after the fourth
    /// it closes with OK. Escape, or closing it, cancels.
    /// </summary>
    public class CalibrateForm : Form
    {
        private const int TargetRadius = 20;

        public static Point[] ScreenPoints = new Point[4];
        public static Point[] PenPoints = new Point[4];
        public static bool Calibrating;
        public static CalibrateForm form;

        private readonly string message;
        private readonly Timer blinkTimer = new Timer();
        private int target;
        private int moves;
        private bool blinkOn;

        private CalibrateForm(string message)
        {
            this.message = message;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            BackColor = Color.White;
            TopMost = true;
            ShowInTaskbar = false;
            KeyPreview = true;
            DoubleBuffered = true;
            Text = "Calibrate";

            // The targets lie an eighth of the screen in from each corner.
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            int left = screen.Width / 8, right = screen.Width - left;
            int top = screen.Height / 8, bottom = screen.Height - top;
            ScreenPoints[0] = new Point(right, top);
            ScreenPoints[1] = new Point(left, top);
            ScreenPoints[2] = new Point(left, bottom);
            ScreenPoints[3] = new Point(right, bottom);

            blinkTimer.Interval = 250;
            blinkTimer.Tick += delegate { blinkOn = !blinkOn; Invalidate(); };
            KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Escape) DialogResult = DialogResult.Cancel;
            };
        }

        /// <summary>
        /// Shows the targets modally; true once every target was hit.
        /// </summary>
        public static bool StartCalibrate(string message)
        {
            using (form = new CalibrateForm(message))
            {
                Calibrating = true;
                try
                {
                    return form.ShowDialog() == DialogResult.OK;
                }
                finally
                {
                    Calibrating = false;
                    form.blinkTimer.Dispose();
                    form = null;
                }
            }
        }

        /// <summary>
        /// The open form of the type given, or null.
        /// </summary>
        public static Form IsFormAlreadyOpen(Type formType)
        {
            foreach (Form openForm in Application.OpenForms)
            {
                if (openForm.GetType() == formType) return openForm;
            }
            return null;
        }

        /// <summary>
        /// The current target blinks while the pen is on it.
        /// </summary>
        public static void EnableBlinking()
        {
            form.blinkTimer.Enabled = true;
        }

        /// <summary>
        /// Records the pen point of the current target and moves on to the next.
        /// </summary>
        public static void Next(Point penPoint)
        {
            PenPoints[form.target] = penPoint;
            form.target++;
            form.moves = 0;
            form.blinkTimer.Enabled = false;
            form.blinkOn = false;
            if (form.target == ScreenPoints.Length)
            {
                form.DialogResult = DialogResult.OK;
            }
            form.Invalidate();
        }

        public void OnPenMove(Point location)
        {
            moves++;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (target >= ScreenPoints.Length) return;
            Point center = ScreenPoints[target];
            Color color = blinkOn ? Color.Red : Color.Black;
            using (Pen pen = new Pen(color, 2))
            {
                e.Graphics.DrawEllipse(pen, center.X - TargetRadius, center.Y - TargetRadius, 2 * TargetRadius, 2 * TargetRadius);
                e.Graphics.DrawLine(pen, center.X - 2 * TargetRadius, center.Y, center.X + 2 * TargetRadius, center.Y);
                e.Graphics.DrawLine(pen, center.X, center.Y - 2 * TargetRadius, center.X, center.Y + 2 * TargetRadius);
            }
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                e.Graphics.DrawString(message + "  (" + (target + 1) + "/" + ScreenPoints.Length + ")", Font, Brushes.Black, ClientRectangle, format);
            }
        }
    }
}
