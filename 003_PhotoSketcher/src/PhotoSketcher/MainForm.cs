/*
 * Drives a pen-sketching window: a pen component reports pen events in device units, which are
 * mapped to screen, picture-box and image coordinates, so strokes are drawn live onto an overlay
 * bitmap and finished strokes are handed to the shared Common state. Paint rebuilds that overlay
 * from Common.Strokes whenever no stroke is in progress, scaling stored image-space points by
 * Common.Zoom. CurrentForm is the window whose children the pen hit-tests; each modal dialog
 * helper points it at the dialog and restores it in a finally block. SetFormState syncs the
 * buttons, tooltips and sign-in labels with undo/redo, pen connection, image and account state.
 * Uploads and mail export first save the image to a temporary JPEG.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using Pegasus.Library;
using FlickrNet;
using Facebook;
using FlickrAPI;

namespace PhotoSketcher
{
    public partial class MainForm : LayeredWithRegions, FormInterface
    {
        /// <summary>
        /// Standard Win32 message numbers; only WM_ACTIVATEAPP, WM_SYSCOMMAND and WM_MOVING are
        /// handled in WndProc below.
        /// </summary>
        public const int WM_ACTIVATE = 6;
        const int WM_ACTIVATEAPP = 28;
        const int WM_NCACTIVATE = 134;
        public const int WM_MOVING = 534;
        const int WM_SYSCOMMAND = 274;

        /// <summary>
        /// End point, in picture-box client pixels, of the last segment drawn onto DrawingLayer;
        /// LineTo draws from here to the new point.
        /// </summary>
        Point LastPoint = new Point();
        bool Resizing;
        bool ManualResize;
        Control LastChildAtPoint;
        /// <summary>
        /// Control under the pen at pen-down, or null; it decides whether later moves draw, and
        /// pen-up uses it to finish the gesture and then clears it.
        /// </summary>
        Control PenDownControl = null;
        Point WindowPos;
        /// <summary>
        /// Set by pen-down and each move that passes the threshold; pen-up passes ScreenPos to
        /// DoPenUp, so the control gets the last handled position rather than the pen-up event's
        /// own location.
        /// </summary>
        Point ControlPos;
        Point ScreenPos;

        /// <summary>
        /// Window whose children the pen hit-tests; points to an open modal dialog so pen taps
        /// reach that dialog's buttons.
        /// </summary>
        LayeredWithRegions CurrentForm;
        PenActionsForm PalleteDialog;
        ColorPalette ColorPaletteDlg;

        /// <summary>
        /// Transparent overlay the size of MainPictureBox, holding the strokes; LineTo draws into
        /// it during a stroke and Paint rebuilds it otherwise.
        /// </summary>
        Bitmap DrawingLayer;
        /// <summary>
        /// Pen location, in device units, at which hover or move last did work; distances are
        /// measured from it to skip tiny jitters.
        /// </summary>
        Point LastRepondedPenLocation;
        Point LastNonRepondedPenLocation;
        /// <summary>
        /// Minimum move distance in device units; reset to 0 at pen-down and raised by one per move
        /// up to 5.
        /// </summary>
        int MoveTreshold;

        /// <summary>
        /// Both are set on the UI thread just before FacebookPostWorker starts, and DoWork reads
        /// them on the worker thread.
        /// </summary>
        FacebookAPI facebookAPI;
        String tempFileName;
        /// <summary>
        /// Progress window shared by the Facebook and Flickr uploads; the matching Finish method
        /// closes it and sets it to null.
        /// </summary>
        Form PB;

        string FlickrUserName = string.Empty;
        /// <summary>
        /// Created by a successful Flickr login and read by FlickrPostWorker_DoWork; cleared again
        /// in FinishFlickrAction.
        /// </summary>
        FlickrEx flickrEx;

        /// <summary>
        /// Win32 InvalidateRect; called with a null window handle it asks the system to redraw all
        /// windows, which MainForm_FormClosed uses.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "InvalidateRect")]
        public static extern bool InvalidateRect(IntPtr hwnd, IntPtr lpRect, bool bErase);

        /// <summary>
        /// Lets WndProc marshal a command-line string to Common.PerformCopyDataCommand on the UI
        /// thread.
        /// </summary>
        private delegate void StringParameterDelegate(string value);

        public MainForm()
        {
            InitializeComponent();

            // Replaces the designer's fixed tooltip title with translated text, so the title
            // follows the current language.
            ToolTips.ToolTipTitle = Strings.Translate("ProductName") + " " + Strings.Translate("Tip");
        }

        /// <summary>
        /// Handles app activation, command lines sent from another instance, and the maximize
        /// command before base processing.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_ACTIVATEAPP:
                    // For WM_ACTIVATEAPP a zero wParam means the application is losing activation;
                    // in both cases the pen cursor is refreshed to match.
                    if ((int)m.WParam == 0)
                    {
                        Common.AppActive = false;
                        Common.RefreshPenCursor();
                    }
                    else
                    {
                        Common.AppActive = true;
                        Common.RefreshPenCursor();
                        // On reactivation with the pen connected, the device is switched back to
                        // tablet mode and the notetaker check runs again.
                        if (pegasusPen1.Connected)
                        {
                            FoundNotetakerDialog.Check();
                            pegasusPen1.Device.PenMode = PenMode.Tablet;
                        }
                    }
                    break;
                case Win32.WM_COPYDATA:
                    // We got an addition command from another instance...
                    Win32.CopyDataStruct CopyDataStruct = (Win32.CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(Win32.CopyDataStruct));
                    // lpData holds a UTF-16 string, read up to its terminating null.
                    String CommandLine = Marshal.PtrToStringUni(CopyDataStruct.lpData);
                    if (this.InvokeRequired)
                    {
                        // Called from another thread - Invoke us...
                        this.Invoke(new StringParameterDelegate(Common.PerformCopyDataCommand), new Object[] { CommandLine });
                    }
                    else
                    {
                        // Same thread...
                        Common.PerformCopyDataCommand(CommandLine);
                    }
                    break;

                case WM_SYSCOMMAND:
                    // The check compares wParam with SC_MAXIMIZE exactly; any other system command
                    // goes to the base class.
                    if (m.WParam == (IntPtr)(int)WM_SYSCOMMAND_WPARAM.SC_MAXIMIZE)
                    {
                        // Not passed on, so the window is not maximized.
                        m.Result = (IntPtr)1;
                        return;
                    }
                    break;
                case WM_MOVING:
                    break;
            }
            // Every message that does not return early, including WM_MOVING, reaches the base
            // handler.
            base.WndProc(ref m);
        }

        private void MainForm_Load(System.Object sender, System.EventArgs e)
        {
            // Registers this form with Common first, so Common's shared operations can reach the
            // main image and form state.
            Common.formInterface = this;
            CurrentForm = this;

            MainPictureBox.BackColor = Color.Black;
            Text = Strings.Translate("ProductName");

            MainPictureBox.DragEnter += Common.ExternalFile_DragEnter;
            MainPictureBox.DragDrop += Common.ExternalFile_DragDrop;
            InitializeTooltips();

            ToolTips.Active = Properties.Settings.Default.ShowHints;

            // The pen's events are turned on only here, after the form exists; the designer leaves
            // it disabled.
            pegasusPen1.Enabled = true;

            // Layout runs first so the controls are at their final positions when
            // UpdateControlsRegions runs; SetFormState(true) then forces a full layered redraw.
            SetFormLayout();
            UpdateControlsRegions();
            SetFormState(true);

            MainPictureBox.AllowDrop = true;
        }

        /// <summary>
        /// Common.Init runs once the window is first shown, after Load has finished its layout.
        /// </summary>
        private void MainForm_Shown(System.Object sender, System.EventArgs e)
        {
            Common.Init();
            // Hooked late - recheck...
            if (pegasusPen1.IsPenConnected()) FoundNotetakerDialog.Check();
        }

        /// <summary>
        /// Truncates the float screen position to whole pixels for cursor placement and hit
        /// testing.
        /// </summary>
        private Point TransformToScreen(Point PenPoint)
        {
            PointF PF = TransformToScreenF(PenPoint);
            return new Point((int)PF.X, (int)PF.Y);
        }

        /// <summary>
        /// Maps pen device units to screen pixels: the device width of 9400 spans the form's width.
        /// Example: with Width 988, Zoom is about 9.51, so pen point (0, 2000) becomes (4700 / 9.51
        /// + Left, 0 + Top), about 494 pixels right of the form's left edge and level with its top.
        /// </summary>
        private PointF TransformToScreenF(Point PenPoint)
        {
            float PenSize = 9400;
            float Zoom = PenSize / Width;
            return new PointF((PenPoint.X + 4700) / Zoom + Left, (PenPoint.Y - 2000) / Zoom + Top);
        }

        /// <summary>
        /// Converts a pen point to original-image pixels: screen position, minus form and
        /// picture-box offsets, divided by Common.Zoom. Example: 100 pixels into the picture box at
        /// Zoom 0.5 gives image x 200.
        /// </summary>
        private PointF TransformToImage(Point PenPoint)
        {
            PointF Screen = TransformToScreenF(PenPoint);

            PointF Point = new PointF(Screen.X - Left - MainPictureBox.Left, Screen.Y - Top - MainPictureBox.Top);
            return new PointF((Point.X / Common.Zoom), (Point.Y / Common.Zoom));
        }

        /// <summary>
        /// Maps image points in place to form coordinates: scale by Zoom, then add the picture-box
        /// offset. MatrixOrder.Append makes the translation come after the scale, so (400, 300) at
        /// Zoom 0.5 with the box at (160, 45) becomes (360, 195).
        /// </summary>
        private void TransformToPictureBox(Point[] ImagePoints)
        {
            Matrix m = new Matrix();
            m.Scale(Common.Zoom, Common.Zoom);
            m.Translate(MainPictureBox.Left, MainPictureBox.Top, MatrixOrder.Append);
            m.TransformPoints(ImagePoints);
            m.Dispose();
        }

        /// <summary>
        /// Same as TransformToPictureBox without the offset, because DrawingLayer's origin is the
        /// picture box's top-left corner.
        /// </summary>
        private void TransformToDrawingLayer(PointF[] ImagePoints)
        {
            Matrix m = new Matrix();
            m.Scale(Common.Zoom, Common.Zoom);
            m.TransformPoints(ImagePoints);
            m.Dispose();
        }

        /// <summary>
        /// Euclidean distance, used in pen device units to compare against the move and hover
        /// thresholds.
        /// </summary>
        private double Distance(Point P1, Point P2)
        {
            return Math.Sqrt(Math.Pow(P1.X - P2.X, 2) + Math.Pow(P1.Y - P2.Y, 2));
        }

        /// <summary>
        /// Moves the on-screen pen cursor and swaps hover highlights between pen-aware controls as
        /// the hovering pen crosses them.
        /// </summary>
        private void pegasusPen1_OnPenHover(object source, PenEventArgs e)
        {
            double Delta = Distance(e.Location, LastRepondedPenLocation);

            // Hover work runs only after a move of more than 10 device units from the last handled
            // position; smaller moves just record the location.
            if (Delta >10)
            {
                Point ScreenPos = TransformToScreen(e.Location);
                PenCursor.CursorLocation = ScreenPos;

                Point WindowPos = CurrentForm.PointToClient(ScreenPos);
                Control ChildAtPoint = CurrentForm.GetChildAtPoint(WindowPos);

                try
                {
                    // Highlights change only when the control under the pen changes; finally
                    // records the new control even if a hover call throws.
                    if (ChildAtPoint != LastChildAtPoint)
                    {
                        // Un - hover the last one...
                        if (LastChildAtPoint != null && (LastChildAtPoint is PenPictureBox))
                        {
                            (LastChildAtPoint as PenPictureBox).DoPenHover(false);
                        }
                        // Hover the new one...
                        if (ChildAtPoint != null && (ChildAtPoint is PenPictureBox))
                        {
                            (ChildAtPoint as PenPictureBox).DoPenHover(true);
                        }
                    }
                }
                finally
                {
                    LastChildAtPoint = ChildAtPoint;
                }
            
            // LastRepondedPenLocation advances only when work was done, so slow drifts add up
            // until they pass the threshold.
            LastRepondedPenLocation = e.Location;
            }
            LastNonRepondedPenLocation = e.Location;
        }
        
        /// <summary>
        /// Forwards the press to a pen-aware control under the pen, and when that control is
        /// MainPictureBox also starts a new stroke.
        /// </summary>
        private void pegasusPen1_OnPenDown(object source, PenEventArgs e)
        {
            ScreenPos = TransformToScreen(e.Location);
            PenCursor.CursorLocation = ScreenPos;

            // Resetting the threshold makes the first moves after touch-down respond to small
            // motion (more than 1, then 2 … units), rising to 5.
            MoveTreshold = 0;

            WindowPos = CurrentForm.PointToClient(ScreenPos);
            // The hit test uses CurrentForm, so while a dialog is open the press goes to the
            // dialog's control, never to MainPictureBox.
            PenDownControl = CurrentForm.GetChildAtPoint(WindowPos);

            // The finally makes the stroke start even if the control's DoPenDown throws; the
            // exception still propagates afterwards.
            try
            {
                // Let the buttons get the pen down event...
                if (PenDownControl != null && (PenDownControl is PenPictureBox))
                {
                    PenPictureBox PenControl = PenDownControl as PenPictureBox;
                    PenControl.DoPenDown(ScreenPos);
                }
            }
            finally
            {
                // We're actually going to draw...
                if (PenDownControl == MainPictureBox)
                {
                    // LastPoint gets picture-box pixels for live drawing, while StrokeBuilder gets
                    // image pixels for the stored stroke.
                    ControlPos = MainPictureBox.PointToClient(ScreenPos);
                    LastPoint = ControlPos;
                    PointF PenImagePos = TransformToImage(e.Location);

                    StrokeBuilder.PenDown(PenImagePos);
                }
            }
        }

        /// <summary>
        /// During a pen-down gesture, moves the cursor and, when drawing on MainPictureBox, draws
        /// the new segment and extends the stroke.
        /// </summary>
        private void pegasusPen1_OnPenMove(object source, PenEventArgs e)
        {
            // Counts moves up to 5; with the distance check below, the first move after pen-down
            // needs more than 1 unit and later ones more than 5.
            if (MoveTreshold < 5)
            {
                MoveTreshold++;
            }

            double Delta = Distance(e.Location, LastRepondedPenLocation);

            if (Delta > MoveTreshold)
            {
            ScreenPos = TransformToScreen(e.Location);
            PenCursor.CursorLocation = ScreenPos;
            WindowPos = CurrentForm.PointToClient(ScreenPos);
            Control ChildAtPoint = CurrentForm.GetChildAtPoint(WindowPos);

            // Only gestures that began on the picture box draw, even if the pen has since left it;
            // hover highlighting is not updated during a press.
            if (PenDownControl == MainPictureBox)
            {
                ControlPos = MainPictureBox.PointToClient(ScreenPos);

                // A segment is drawn only once StrokeBuilder has more than one point; until then
                // LastPoint stays at the pen-down position, so the first drawn segment starts
                // there.
                if (StrokeBuilder.Index > 1)
                {
                    LineTo(ControlPos);
                    LastPoint = ControlPos;
                }

                // The stored stroke gets every handled move in image coordinates, independent of
                // the on-screen segment just drawn.
                PointF PenImagePos = TransformToImage(e.Location);

                StrokeBuilder.PenMove(PenImagePos);

            }
            LastRepondedPenLocation = e.Location;
            }
            LastNonRepondedPenLocation = e.Location;
        }

        /// <summary>
        /// Ends the gesture only if pen-down recorded a control; a pen-up with no matching press
        /// does nothing.
        /// </summary>
        private void pegasusPen1_OnPenUp(object source, PenEventArgs e)
        {
            if (PenDownControl != null)
            {
                if (PenDownControl is PenPictureBox)
                {
                    (PenDownControl as PenPictureBox).DoPenUp(ScreenPos);
                }

                // Pen color, width and eraser mode are read at pen-up and applied to the whole
                // stroke; a null result is not added to Common.
                Stroke Stroke = StrokeBuilder.PenUp(Common.Pen.Color, Common.Pen.Width, Common.EraserMode);

                if (Stroke != null)
                {
                    Common.AddNewStroke(Stroke);
                }

                // Clearing PenDownControl stops later moves from drawing until the next pen-down.
                PenDownControl = null;
            }
        }

        /// <summary>
        /// Draws one segment from LastPoint into DrawingLayer and pushes the updated window bitmap;
        /// the caller advances LastPoint.
        /// </summary>
        private void LineTo(Point point)
        {
            using (Graphics g = Graphics.FromImage(DrawingLayer))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // Normal ink blends over the layer; eraser mode uses SourceCopy so the eraser
                // pen's pixels replace what is there instead of blending.
                if (!Common.EraserMode)
                {
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    g.DrawLine(Common.Pen, LastPoint, point);
                }
                else
                {
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                    g.DrawLine(Common.EraserPen, LastPoint, point);
                }
            }

            // The layered window is refreshed after each segment so the live stroke shows without
            // waiting for Paint.
            RefreshLayeredBitmap();
        }

        /// <summary>
        /// Shows the save-actions dialog with only the buttons that fit the current state and
        /// carries out the choice; returns false when a save fails or the user cancels, otherwise
        /// true.
        /// </summary>
        public bool OpenFileActionsDialog(bool BeforeExit)
        {
            SaveActionsForm SaveActions = new SaveActionsForm();
            List<PenPictureBox> Buttons = new List<PenPictureBox>();

            bool Changed = Common.Changed;
            // Example: unchanged, never saved, not exiting gives Open and SaveCopy; changed, saved
            // before, exiting gives UpdateCopy and Discard; changed and never saved while exiting
            // gives SaveCopy and Discard.
            if (!Changed && !BeforeExit) Buttons.Add(SaveActions.btnOpen);

            if (string.IsNullOrEmpty(Common.SaveAsFileName)) Buttons.Add(SaveActions.btnSaveCopy);

            if (Changed && !string.IsNullOrEmpty(Common.SaveAsFileName)) Buttons.Add(SaveActions.btnUpdateCopy);

            if (Changed)
            {
                if (BeforeExit)
                {
                    Buttons.Add(SaveActions.btnDiscard);
                }
            }

            foreach (PenPictureBox PictureBox in Buttons)
            {
                PictureBox.Visible = true;
            }

            // The visible buttons are laid out by count: three at x 48, 205, 362; two at 115 and
            // 312; one centred at 205, all at y 73.
            if (Buttons.Count == 3)
            {
                Buttons[0].Location = new Point(48, 73);
                Buttons[1].Location = new Point(205, 73);
                Buttons[2].Location = new Point(362, 73);
            }
            else if (Buttons.Count == 2)
            {
                Buttons[0].Location = new Point(115, 73);
                Buttons[1].Location = new Point(312, 73);
            }
            else if (Buttons.Count == 1)
            {
                Buttons[0].Location = new Point(205, 73);
            }
            else
            {
                // Any other count, including zero, is only reported in a message box before the
                // dialog opens anyway.
                MessageBox.Show(Buttons.Count.ToString());
            }

            SaveActions.UpdateLayeredBitmap();
            // Pen taps go to the dialog while it is open; the finally restores CurrentForm and
            // disposes the dialog on every exit, including the early returns.
            CurrentForm = SaveActions;
            try
            {
                SaveActions.ShowDialog();

                switch (SaveActions.Result)
                {
                    case SaveActionsForm.ResultEnum.Open:
                        // Opening a file goes ahead when there is no image, nothing changed, or a
                        // nested exit-style dialog returns true after saving or discarding.
                        if (MainPictureBox.Image == null || !Changed || OpenFileActionsDialog(true))
                        {
                            Common.PerformOpenFileDialog();
                        }

                        break;
                    case SaveActionsForm.ResultEnum.Override:
                        // Override saves in place, SaveCopy asks for a new file, UpdateCopy writes
                        // to the remembered SaveAsFileName; a failed save makes the method return
                        // false.
                        if (!Common.SaveFile(MainPictureBox.Image, false, ""))
                        {
                            return false;
                        }
                        break;

                    case SaveActionsForm.ResultEnum.SaveCopy:
                        if (!Common.SaveFile(MainPictureBox.Image, true, ""))
                        {
                            return false;
                        }
                        break;

                    case SaveActionsForm.ResultEnum.UpdateCopy:
                        if (!Common.SaveFile(MainPictureBox.Image, false, Common.SaveAsFileName))
                        {
                            return false;
                        }
                        break;

                    // Cancel returns false; any other result, including Discard, falls through to
                    // true so the caller may go on.
                    case SaveActionsForm.ResultEnum.Cancel:
                        return false;
                }

                // True lets callers such as the open path proceed.
                return true;
            }
            finally
            {
                CurrentForm = this;
                SaveActions.Dispose();
            }

        }

        /// <summary>
        /// Shows the pen-width dialog seeded with Common.PenWidth and writes the chosen width back
        /// after it closes.
        /// </summary>
        private void OpenPalleteDialog()
        {
            PalleteDialog = new PenActionsForm();
            PalleteDialog.PenWidthID = Common.PenWidth;

            PalleteDialog.UpdateLayeredBitmap();
            // The dialog is disposed and the field cleared in finally, so PalleteDialog is
            // non-null only while it is shown.
            CurrentForm = PalleteDialog;
            try
            {
                PalleteDialog.ShowDialog();
                Common.PenWidth = PalleteDialog.PenWidthID;
            }
            finally
            {
                CurrentForm = this;
                PalleteDialog.Dispose();
                PalleteDialog = null;
            }


        }

        /// <summary>
        /// Shows the color chooser modally; CurrentForm is not pointed at it, but finally still
        /// resets CurrentForm to this form.
        /// </summary>
        private void OpenColorChooserDialog()
        {
            ColorChooser ColorChooser = new ColorChooser();
            try
            {
                ColorChooser.ShowDialog();
            }
            finally
            {
                CurrentForm = this;
                ColorChooser.Dispose();
                ColorChooser = null;
            }
        }

        /// <summary>
        /// Shows the color palette with btnPallete disabled, so btnPallete_Click ignores clicks
        /// while the dialog is open.
        /// </summary>
        private void OpenColorPaletteDialog()
        {
            ColorPaletteDlg = new ColorPalette();

            CurrentForm = ColorPaletteDlg;
            ColorPaletteDlg.UpdateLayeredBitmap();
            btnPallete.Enabled = false;
            try
            {
                ColorPaletteDlg.ShowDialog();
                btnPallete.Enabled = true;
            }
            finally
            {
                CurrentForm = this;
                ColorPaletteDlg.Dispose();
                ColorPaletteDlg = null;
                // Re-enabled in finally as well, so an exception from the dialog cannot leave the
                // button disabled.
                btnPallete.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the settings dialog; only the Options result does more, opening a second dialog
        /// and reapplying hint settings.
        /// </summary>
        private void OpenSettingsDialog()
        {
            SettingsForm Settings = new SettingsForm();
            Settings.UpdateLayeredBitmap();
            CurrentForm = Settings;
            try
            {
                Settings.ShowDialog();

                switch (Settings.Result)
                {
                    // After Options closes, tooltips are switched on or off by the ShowHints
                    // setting and their texts rebuilt, picking up a changed language.
                    case SettingsForm.ResultEnum.Options:
                        OptionsForm Options = new OptionsForm();
                        CurrentForm = Options;
                        Options.ShowDialog();
                        Options.Dispose();
                        ToolTips.Active = Properties.Settings.Default.ShowHints;
                        InitializeTooltips();
                        break;
                    case SettingsForm.ResultEnum.NewFile:
                        break;
                    case SettingsForm.ResultEnum.Debug:
                        break;
                }
            }
            finally
            {
                CurrentForm = this;
                Settings.Dispose();
            }
        }

        /// <summary>
        /// Sets translated tooltips with their keyboard shortcuts, replacing the designer texts for
        /// these nine controls; upload buttons keep the designer's texts.
        /// </summary>
        private void InitializeTooltips()
        {
            ToolTips.SetToolTip(btnOpen, Strings.Translate("btnOpenTooltip") + " (Ctrl+O)");
            ToolTips.SetToolTip(btnSave, Strings.Translate("btnSaveTooltip") + " (Ctrl+S)");
            ToolTips.SetToolTip(btnPallete, Strings.Translate("btnPalleteTooltip") + " (C)");
            ToolTips.SetToolTip(btnClose, Strings.Translate("btnCloseTooltip") + " (Alt+F4)");
            ToolTips.SetToolTip(btnUndo, Strings.Translate("btnUndoTooltip") + " (Ctrl+Z)");
            ToolTips.SetToolTip(btnRedo, Strings.Translate("btnRedoTooltip") + " (Ctrl+Y)");

            ToolTips.SetToolTip(btnSendToMail, Strings.Translate("btnSendToMailTooltip"));

            ToolTips.SetToolTip(btnPen, Strings.Translate("btnPenTooltip"));
            ToolTips.SetToolTip(btnEraser, Strings.Translate("btnEraserTootip"));
        }

        /// <summary>
        /// Rebuilds DrawingLayer from all stored strokes unless a stroke is in progress, then draws
        /// it over the picture box and frames the box in white.
        /// </summary>
        private void MainForm_Paint(object sender, PaintEventArgs e)
        {
            // Redraw strokes...
            if (!StrokeBuilder.InStroke)
            {
                // The Drawing LAYER..
                if (DrawingLayer != null)
                {
                    DrawingLayer.Dispose();
                }
                // A new layer the size of the picture box is made each time, so it follows layout
                // changes; while a stroke is being drawn, the layer built by LineTo is kept.
                DrawingLayer = new Bitmap(MainPictureBox.Width, MainPictureBox.Height);
                if (Common.Strokes != null && Common.Strokes.Count > 0)
                {
                    using (Graphics Graphics = Graphics.FromImage(DrawingLayer))
                    {
                        Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                        Graphics.Clear(Color.FromArgb(0, 0, 0, 0));

                        Pen Pen = new Pen(Color.Black);
                        Pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                        // A fully transparent pen: with SourceCopy it writes transparent pixels,
                        // clearing earlier ink in the overlay.
                        Pen Eraser = new Pen(Color.FromArgb(0, 0, 0, 0));
                        Eraser.StartCap = System.Drawing.Drawing2D.LineCap.Square;
                        Eraser.EndCap = System.Drawing.Drawing2D.LineCap.Square;

                        foreach (Stroke Stroke in Common.Strokes)
                        {
                            // Points are cloned because TransformToDrawingLayer works in place;
                            // stored strokes must stay in image coordinates. Example: at Zoom 0.5
                            // a stored (400, 300) is drawn at (200, 150).
                            PointF[] Points = (PointF[])Stroke.points.Clone();
                            TransformToDrawingLayer(Points);

                            if (!Stroke.Eraser)
                            {
                                Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                                Pen.Color = Stroke.Color;
                                Pen.Width = Stroke.Width;
                                Graphics.DrawCurve(Pen, Points);
                            }
                            else
                            {
                                // Eraser strokes replay three times wider than their stored width,
                                // with square caps.
                                Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                                Eraser.Width = Stroke.Width *3;
                                Graphics.DrawCurve(Eraser, Points);  
                            }
                        }
                        Pen.Dispose();
                        Eraser.Dispose();
                    }
                }
            }
            // The layer is drawn unscaled at the picture box's location since it was built at
            // picture-box size.
            e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            e.Graphics.DrawImageUnscaled(DrawingLayer, MainPictureBox.Location);

            Rectangle PictureRegion = MainPictureBox.Bounds;
            e.Graphics.DrawRectangle(Pens.White, PictureRegion);
        }


        private void btnOpen_Click(object sender, System.EventArgs e)
        {
            // Pen activity events are off while the file dialog is open and restored in finally
            // even if opening fails.
            pegasusPen1.EnableActivityEvents = false;
            try
            {
                Common.PerformOpenFileDialog();
            }
            finally
            {
                pegasusPen1.EnableActivityEvents = true;
            }
        }


        /// <summary>
        /// Marks the pen connected and refreshes the controls; tablet mode is switched off here,
        /// while WndProc sets the pen mode to Tablet on app reactivation.
        /// </summary>
        private void pegasusPen1_OnConnect(object sender, System.EventArgs e)
        {
            Common.PenIsConnected = true;
            SetFormState(false);
            // SetFormState(false) repaints the layered window only if a button state actually
            // changed.
            pegasusPen1.Device.TabletMode = false;

            if (pegasusPen1.IsPenConnected()) FoundNotetakerDialog.Check();
        }

        private void pegasusPen1_OnDisconnect(object sender, System.EventArgs e)
        {
            Common.PenIsConnected = false;
            SetFormState(false);
        }

        /// <summary>
        /// Closes at once when nothing changed; otherwise Common.CloseFile decides, and a false
        /// result keeps the window open and turns pen events back on.
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            pegasusPen1.EnableActivityEvents = false;
            if (Common.Changed && !Common.CloseFile())
            {
                pegasusPen1.EnableActivityEvents = true;
            }
            else
            {
                Close();
            }
        }

        private void btnPallete_Click(object sender, System.EventArgs e)
        {
            // Enabled is false while the palette is already open or when drawing is unavailable,
            // so repeated taps do not stack dialogs.
            if (btnPallete.Enabled)
            {
                OpenColorPaletteDialog();
            }
        }

        /// <summary>
        /// Forced layer update because undo changes the strokes that are redrawn, and the undo/redo
        /// buttons may change state.
        /// </summary>
        private void btnUndo_Click(object sender, System.EventArgs e)
        {
           Common.Undo();
           SetFormState(true);
        }

        private void btnRedo_Click(object sender, System.EventArgs e)
        {
            Common.Redo();
            SetFormState(true);
        }

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            pegasusPen1.EnableActivityEvents = false;
            try
            {
                // Saves to the remembered SaveAsFileName, which may be empty; pen events are
                // paused and restored around the save.
                Common.SaveFile(MainPictureBox.Image, false, Common.SaveAsFileName);
            }
            finally
            {
                pegasusPen1.EnableActivityEvents = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread; the graph path arrives as the argument, while the API object
        /// and file name come from fields set before the worker started.
        /// </summary>
        private void FacebookPostWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.facebookAPI.Post(
                e.Argument.ToString(),
                null,
                new String[] { this.tempFileName }
            );

        }

        /// <summary>
        /// Runs when the upload ends; IsBusy is false by then, so FinishFacebookAction fully
        /// restores the form.
        /// </summary>
        private void FacebookPostWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FinishFacebookAction();
        }

        /// <summary>
        /// Logs in to Facebook, lets the user pick an album and starts the upload in the
        /// background; the form stays disabled until FinishFacebookAction runs with the worker
        /// idle.
        /// </summary>
        private void btnUploadToFacebook_Click(object sender, System.EventArgs e)
        {
            // Disabling the form, pausing pen events and showing the wait cursor are undone by
            // FinishFacebookAction, whichever path ends the method.
            this.Enabled = false;
            this.pegasusPen1.EnableActivityEvents = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                FacebookLoginLogout loginLogout = new FacebookLoginLogout();
                loginLogout.LogIn(Properties.Settings.Default.FacebookUsername);

                if (loginLogout.ShowDialog() == DialogResult.OK)
                {
                    // DoEvents lets pending window messages run, such as repainting after the
                    // login dialog closes.
                    Application.DoEvents();

                    String token = loginLogout.access_token;
                    Properties.Settings.Default.FacebookToken = token;
                    Properties.Settings.Default.FacebookUsername = loginLogout.Username;
                    Properties.Settings.Default.Save();

                    // albums
                    this.facebookAPI = new FacebookAPI(token);
                    JSONObject albumData = this.facebookAPI.Get("/me/albums");
                    FacebookAlbums albums = new FacebookAlbums(albumData);

                    // album selector
                    FacebookAlbumSelect facebookAlbumSelect = new FacebookAlbumSelect();
                    facebookAlbumSelect.ListBox.Items.AddRange(albums.ToArray());
                    // Preselects the first album; with an empty album list this assignment throws,
                    // and finally still restores the form.
                    facebookAlbumSelect.ListBox.SelectedIndex = 0;

                    if (facebookAlbumSelect.ShowDialog() == DialogResult.OK)
                    {
                        // The progress window is kept in PB so the completion handler can close
                        // it.
                        PB = new FacebookProgressBar();
                        PB.Show();
                        Application.DoEvents();

                        FacebookAlbum album = facebookAlbumSelect.ListBox.SelectedItem as FacebookAlbum;
                        // Example: album Id "123" gives the graph path "/123/photos".
                        String graph = "/" + album.Id + "/photos";
                        // The photo is saved here, on the thread that paints it. The graph path is
                        // passed as the worker argument and read back through e.Argument in DoWork.
                        this.tempFileName = SaveToTempFile();
                        this.FacebookPostWorker.RunWorkerAsync(graph);
                    }
                }
            }
            finally
            {
                // If the upload was started, IsBusy is still true here and this call does nothing;
                // the completion handler finishes later.
                FinishFacebookAction();
            }
        }

        /// <summary>
        /// Saved token and user name are cleared only when the logout dialog returns Abort; any
        /// other result keeps them.
        /// </summary>
        private void lblFacebookSignOut_Click(object sender, System.EventArgs e)
        {
            FacebookLoginLogout loginLogout = new FacebookLoginLogout();

            loginLogout.Logout(Properties.Settings.Default.FacebookToken);

            if (loginLogout.ShowDialog() == DialogResult.Abort)
            {
                Properties.Settings.Default.FacebookToken = "";
                Properties.Settings.Default.FacebookUsername = "";
                Properties.Settings.Default.Save();
                SetFormState(true);
            }
        }

        /// <summary>
        /// Restores the form after a Facebook action, but only when no upload is running, so it can
        /// be called both at the end of the click handler and on completion.
        /// </summary>
        private void FinishFacebookAction()
        {
            if (!this.FacebookPostWorker.IsBusy)
            {
                if (PB != null)
                {
                    PB.Close();
                    PB = null;
                    Application.DoEvents();
                }

                this.facebookAPI = null;
                this.Enabled = true;
                Focus();
                pegasusPen1.EnableActivityEvents = true;
                this.SetFormState(true);
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Logs in to Flickr with the saved token and uploads a temporary JPEG on a worker; a null
        /// login result skips the upload and finally re-enables the form.
        /// </summary>
        private void btnUploadToFlickr_Click(object sender, System.EventArgs e)
        {
            this.Enabled = false;
            this.pegasusPen1.EnableActivityEvents = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                String token = Properties.Settings.Default.FlickrToken;
                // The token returned by FlickrEx replaces the saved one, along with the account's
                // full name shown in lblFlickrUser.
                this.flickrEx = FlickrEx.Login(token);

                if (this.flickrEx != null)
                {
                    Properties.Settings.Default.FlickrToken = this.flickrEx.FlickrToken;
                    Properties.Settings.Default.FlickrUsername = this.flickrEx.Auth.User.FullName;
                    Properties.Settings.Default.Save();

                    PB = new FlickrProgressBar();
                    PB.Show();
                    Application.DoEvents();

                    // The photo is saved here, on the thread that paints it, and its file passed on.
                    this.FlickrPostWorker.RunWorkerAsync(SaveToTempFile());
                }
            }
            finally
            {
                FinishFlickrAction();
            }
        }

        /// <summary>
        /// Runs on the worker thread using the flickrEx login created before RunWorkerAsync; the
        /// file name arrives as the worker argument.
        /// </summary>
        private void FlickrPostWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            String fileName = (String)e.Argument;
            this.flickrEx.UploadPicture(fileName);
        }

        private void FlickrPostWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FinishFlickrAction();
        }

        /// <summary>
        /// Same guarded cleanup as FinishFacebookAction, using the Flickr worker's IsBusy, and also
        /// drops the Flickr login object.
        /// </summary>
        private void FinishFlickrAction()
        {
            if (!this.FlickrPostWorker.IsBusy)
            {
                if (PB != null)
                {
                    PB.Close();
                    PB = null;
                    Application.DoEvents();
                }

                this.flickrEx = null;
                this.Enabled = true;
                Focus();
                pegasusPen1.EnableActivityEvents = true;
                this.SetFormState(true);
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Saved Flickr credentials are cleared only when FlickrEx.Logout returns true.
        /// </summary>
        private void FlickrSignOut_Click(object sender, System.EventArgs e)
        {
            if (FlickrEx.Logout())
            {
                Properties.Settings.Default.FlickrUsername = String.Empty;
                Properties.Settings.Default.FlickrToken = String.Empty;
                Properties.Settings.Default.Save();
                this.SetFormState(true);
            }
        }

        private void pegasusPen1_OnPenButtonDown(object source, System.EventArgs e)
        {
        }
        
        /// <summary>
        /// Keyboard shortcuts; KeyPreview is on, so the form sees keys before the focused control.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // True only when none of Shift, Alt and Ctrl is held.
            bool NoModifiers = !(e.Shift | e.Alt | e.Control);

            switch (e.KeyCode)
            {
                case Keys.C:
                    // Plain C opens the pen-width dialog (PenActionsForm), not the color palette
                    // that btnPallete opens.
                    if (NoModifiers) OpenPalleteDialog();
                    break;
                // O and S are not checked for modifiers, so both the plain key and Ctrl+O or
                // Ctrl+S run the open or save handler.
                case Keys.O:
                    btnOpen_Click(null, new EventArgs());
                    break;
                case Keys.S:
                    btnSave_Click(null, new EventArgs());
                    break;
                case Keys.Z:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        Common.Undo();
                        SetFormState(true);
                    }
                    break;
                case Keys.Y:
                    if (e.Control && !e.Alt && !e.Shift)
                    {
                        Common.Redo();
                        SetFormState(true);
                    }
                    break;

            }
        }

        /// <summary>
        /// Exposes the picture box's image through FormInterface; setting it does not change the
        /// layout, which SetFormLayout handles.
        /// </summary>
        public Image MainImage
        {
            get
            {
                return MainPictureBox.Image;
            }
            set
            {
                MainPictureBox.Image = value;
            }
        }

        public Form FormObject
        {
            get
            {
                return this;
            }
        }

        #region FormLayout

        /// <summary>
        /// Sizes the picture box to fit the screen's working area at the image's aspect ratio,
        /// sizes and centres the window around it, then places the buttons and stretches the frame
        /// pieces to the new size.
        /// </summary>
        public void SetFormLayout()
        {
            int DialogMarginWidth = 160;
            int DialogMarginHeight = 45;
            int RightMargin = 158;
            int BottomMargin = 64;

            // Fixed margins around the picture box: 160 left and 158 right for 318 in all, 45
            // above and 64 below for 109.
            int TotalMarginWidth = DialogMarginWidth + RightMargin;
            int TotalMarginHeight = DialogMarginHeight + BottomMargin;

            // The working area excludes taskbars; 20 more pixels are kept free on each axis.
            Rectangle Area = Screen.GetWorkingArea(this);

            float MaxWidth = Area.Width - TotalMarginWidth - 20;
            float MaxHeight = Area.Height - TotalMarginHeight - 20;


            Size NewSize;
            // Example: working area 1338x789 gives MaxWidth 1000 and MaxHeight 660; a 2000x1000
            // image gets zoom min(0.5, 0.66) = 0.5 and a picture box of 1000x500.
            if (MainImage != null)
            {
            float WidthZoom = MaxWidth / MainImage.Width;
            float HeightZoom = MaxHeight / MainImage.Height;

            // Common.Zoom is set only when an image exists; with no image the previous zoom is
            // kept.
            Common.Zoom = Math.Min(WidthZoom, HeightZoom);
            NewSize = new Size((int)(MainImage.Width * Common.Zoom), (int)(MainImage.Height * Common.Zoom));
            }
            else
            {
                // With no image the picture box takes all the available space.
                NewSize = new Size((int)MaxWidth, (int)MaxHeight);
            }
            
            
            // Continuing the example: the window becomes 1318x609 and is centred at Left 10, Top
            // 90.
            Width = NewSize.Width + TotalMarginWidth;
            Height = NewSize.Height + TotalMarginHeight;

            // Centred in the working area.
            Left = Area.Left + (Area.Width - Width) / 2;
            Top = Area.Top + (Area.Height - Height) / 2;

            // The picture box always starts at (160, 45) in the window, matching the left and top
            // margins.
            MainPictureBox.Bounds = new Rectangle(DialogMarginWidth, DialogMarginHeight, NewSize.Width, NewSize.Height);


            // Left-column buttons sit at x 27 against the picture box's top, middle and bottom;
            // the upload buttons and account labels stack below btnSave.
            btnOpen.Location = new Point(27, MainPictureBox.Top-3);
            btnSave.Location = new Point(27, MainPictureBox.Top + MainPictureBox.Height / 2 - btnSave.Height / 2);
            btnUploadToFacebook.Location = new Point(btnSave.Left + (btnSave.Width/2) - btnUploadToFacebook.Width  - 2, btnSave.Bottom + 3);
            btnUploadToFacebook.Location = new Point(btnSave.Left + 10, btnSave.Bottom + 3);
            btnUploadToFlickr.Location = new Point(btnUploadToFacebook.Right + 20, btnSave.Bottom + 3);
            btnSendToMail.Location = new Point(27, MainPictureBox.Bottom - btnPallete.Height + 5);
        
            btnClose.Location = new Point(MainPictureBox.Right + 35, MainPictureBox.Top + 20);
            btnPallete.Location = new Point(MainPictureBox.Right + 1, btnSave.Top);
            btnEraser.Location = new Point(MainPictureBox.Right + 20, MainPictureBox.Top + MainPictureBox.Height - btnEraser.Height - 20);
            // Pen and eraser buttons share one spot; SetFormState shows one and brings it to the
            // front.
            btnPen.Location = btnEraser.Location;

            // Undo sits just right of the window's horizontal centre and Redo just left of it,
            // both along the picture box's bottom edge.
            btnUndo.Location = new Point(Width / 2 , MainPictureBox.Bottom);
            btnRedo.Location = new Point(Width / 2 - btnRedo.Width, MainPictureBox.Bottom);

            lblFlickrUser.Location = new Point(btnUploadToFlickr.Left, btnUploadToFlickr.Bottom + 2);
            lblFlickrSignOut.Location = new Point(btnUploadToFlickr.Left, lblFlickrUser.Bottom + 2);

            lblFacebookUser.Location = new Point(btnUploadToFacebook.Left, btnUploadToFacebook.Bottom + 2);
            lblFacebookSignOut.Location = new Point(btnUploadToFacebook.Left, lblFacebookUser.Bottom + 2);

            // The status image is centred 8 pixels right of the middle, 30 pixels above the
            // picture box, and brought to the front so frame pieces do not cover it.
            LedPictureBox.Location = new Point((Width / 2) - (LedPictureBox.Width / 2) + 8, MainPictureBox.Top - 30);
            LedPictureBox.BringToFront();


            // Frame corners are pinned to the window corners; the side pieces are then stretched
            // to fill the gaps between them.
            TopLeftBox.Location = new Point(0, 0);
            BottomLeftBox.Location = new Point(0, Height - BottomLeftBox.Height);
            TopRightBox.Location = new Point(Width - TopRightBox.Width, 0);
            BottomRightBox.Location = new Point(Width - BottomRightBox.Width, Height - BottomRightBox.Height);

            // Stretched side pieces take their image's native thickness; the extra +2 or +5 pixels
            // make each overlap its neighbour.
            LeftBox.Bounds = new Rectangle(0, TopLeftBox.Bottom, LeftBox.Image.Width, BottomLeftBox.Top - TopLeftBox.Bottom + 2);

            TopBox.Location = new Point((Width - TopBox.Width) / 2, 0);
            TopSideLeftBox.Bounds = new Rectangle(TopLeftBox.Right, 0, TopBox.Left - TopLeftBox.Right + 5, TopSideLeftBox.Image.Height);
            TopSideRightBox.Bounds = new Rectangle(TopBox.Right, 0, TopRightBox.Left - TopBox.Right + 2, TopSideRightBox.Image.Height);
            
            RightBox.Bounds = new Rectangle(Width - RightBox.Image.Width, TopRightBox.Bottom, RightBox.Image.Width, BottomRightBox.Top - TopRightBox.Bottom+2);

            // Top and bottom centre pieces are centred, with stretched pieces filling to the
            // corner pieces on each side.
            BottomBox.Location = new Point((Width - BottomBox.Width) / 2, BottomRightBox.Top);
            BottomSideRightBox.Bounds = new Rectangle(BottomBox.Right, BottomBox.Top, BottomRightBox.Left - BottomBox.Right + 2, BottomSideRightBox.Image.Height);
            BottomSideLeftBox.Bounds = new Rectangle(BottomLeftBox.Right, BottomLeftBox.Top, BottomBox.Left - BottomLeftBox.Right + 2, BottomSideLeftBox.Image.Height);
        }

        


        /// <summary>
        /// Returns the zoomed image size placed at the fixed offset (200, 150);
        /// MainPictureBox.Image must not be null.
        /// </summary>
        public Rectangle GetImageRect()
        {
            int Width = (int)(Common.Zoom * MainPictureBox.Image.Width);
            int Height = (int)(Common.Zoom * MainPictureBox.Image.Height);

            int AreaHeight = 150;
            int AreaWidth = 200;

            int Left = AreaWidth;
            int Top = AreaHeight;
            return new Rectangle(Left, Top, Width, Height);
        }

        /// <summary>
        /// Syncs control states with Common and settings; Change notes any toggled enabled or
        /// visible state, and the costly layered-bitmap redraw runs only then or when forced.
        /// </summary>
        public void SetFormState(bool ForceLayerUpdate)
        {
            bool Change = false;

            // Undo is available when the current stack is non-empty; redo when the temp stack
            // holds undone items.
            bool HasUndo = (Common.UndoRedo.GetCurrentStackSize() != 0);
            if (btnUndo.Enabled != HasUndo)
            {
                btnUndo.Enabled = HasUndo;
                Change = true;
            }

            bool HasRedo = (Common.UndoRedo.GetTempStackSize() != 0);
            if (btnRedo.Enabled != HasRedo)
            {
                btnRedo.Enabled = HasRedo;
                Change = true;
            }

            // While connected, the status tooltip adds the program version and the device's
            // product ID and firmware.
            if (pegasusPen1.Connected)
            {
                ToolTips.SetToolTip(LedPictureBox, Strings.Translate("LedTooltipOn") + "\n" + Strings.Translate("ProductName") + " Version:" + Assembly.GetExecutingAssembly().GetName().Version.ToString() +
                    "\nProduct ID:" + pegasusPen1.Device.ProductID + "\nFirmware Version:" + pegasusPen1.Device.Firmware);
            }
            else
            {
                ToolTips.SetToolTip(LedPictureBox, Strings.Translate("LedTooltipOff"));
            }

            // Drawing needs both a connected pen and an image; LedPictureBox.Enabled tracks the
            // last applied value for all four controls.
            bool DrawArea = (pegasusPen1.Connected && MainPictureBox.Image != null);
            if (LedPictureBox.Enabled != DrawArea)
            {
                btnPallete.Enabled = DrawArea;
                LedPictureBox.Enabled = DrawArea;
                btnPen.Enabled = DrawArea;
                btnEraser.Enabled = DrawArea;
                Change = true;
            }

            bool ImageIsLoaded = MainPictureBox.Image != null;

            if (btnSendToMail.Enabled != ImageIsLoaded)
            {
                btnSendToMail.Enabled = ImageIsLoaded;
                Change = true;
            }

            // Save follows the mail button, so both need an image; this one is not counted in
            // Change.
            btnSave.Enabled = btnSendToMail.Enabled;

            // Shows btnPen while in eraser mode (to switch back) and btnEraser otherwise.
            if (btnPen.Visible != Common.EraserMode)
            {
                btnEraser.Visible = !Common.EraserMode;
                btnPen.Visible = Common.EraserMode;
                Change = true;
            }
            // Both lie at one place: the shown one is kept in front, where the pen's hit test
            // finds it.
            (Common.EraserMode ? btnPen : btnEraser).BringToFront();

            // An empty saved token hides that account's name and sign-out link; otherwise the
            // stored user name is shown.
            if (PhotoSketcher.Properties.Settings.Default.FlickrToken.Length == 0)
            {
                this.lblFlickrUser.Visible = false;
                this.lblFlickrSignOut.Visible = false;
            }
            else
            {
                this.lblFlickrUser.Visible = true;
                this.lblFlickrUser.Text = PhotoSketcher.Properties.Settings.Default.FlickrUsername;
                this.lblFlickrSignOut.Visible = true;
            }

            if (PhotoSketcher.Properties.Settings.Default.FacebookToken.Length == 0)
            {
                this.lblFacebookUser.Visible = false;
                this.lblFacebookSignOut.Visible = false;
            }
            else
            {
                this.lblFacebookUser.Visible = true;
                this.lblFacebookUser.Text = PhotoSketcher.Properties.Settings.Default.FacebookUsername;
                this.lblFacebookSignOut.Visible = true;
            }

            // UpdateLayeredBitmap is the base-class redraw of the window bitmap.
            if (Change || ForceLayerUpdate)
            {
                UpdateLayeredBitmap();
            }

            // The pen cursor is refreshed on every call, changed or not.
            Common.RefreshPenCursor();
        }

        private void btnEraser_Click(object sender, System.EventArgs e)
        {
            TogglePenEraserMode();
        }

        private void btnPen_Click(object sender, System.EventArgs e)
        {
            TogglePenEraserMode();
        }

        /// <summary>
        /// Only flips Common.EraserMode; the pen/eraser button swap appears the next time
        /// SetFormState runs.
        /// </summary>
        private void TogglePenEraserMode()
        {
            Common.EraserMode = !Common.EraserMode;
        }

        /// <summary>
        /// Window activation is tracked apart from app activation in WndProc; both feed the pen
        /// cursor refresh.
        /// </summary>
        private void MainForm_Activated(object sender, System.EventArgs e)
        {
            Common.WinActive = true;
            Common.RefreshPenCursor();
        }

        private void MainForm_Deactivate(object sender, System.EventArgs e)
        {
            Common.WinActive = false;
            Common.RefreshPenCursor();
        }

        /// <summary>
        /// Saves the image as a temporary JPEG and starts MapiSend.Exe hidden with subject, body
        /// and attachment arguments.
        /// </summary>
        private void btnSendToMail_Click(object sender, System.EventArgs e)
        {
            String Subject = "Emailing: Photo Sketcher Picture";
            String Body = "\n\nCreated By Photo Sketcher ©";
            String FileName = this.SaveToTempFile();

            ProcessStartInfo PSI = new ProcessStartInfo();
            PSI.WindowStyle = ProcessWindowStyle.Hidden;
            // MapiSend.Exe is looked up in the executable's own directory.
            PSI.FileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "MapiSend.Exe");
            // Arguments use T:, B: and A: prefixes, each value in double quotes; holding Ctrl at
            // click time appends " V".
            PSI.Arguments = "T:\"" + Subject + "\" B:\"" + Body + "\" A:\"" + FileName + "\"";

            // Hold down control to edit the file?
            if ((Control.ModifierKeys & Keys.Control) != 0)
            {
                PSI.Arguments += " V";
            }

            Process Process = new Process();
            Process.StartInfo = PSI;
            Process.Start();
            Process.Dispose();
        }

        /// <summary>
        /// Writes the image with its strokes as a JPEG in the temp directory, named after the
        /// current file, and returns the path.
        /// </summary>
        private String SaveToTempFile()
        {
            // GetTempFileName creates an empty file, deleted at once. Its path is used only for the
            // temp directory and as the last-resort base name.
            String tempFileName = Path.GetTempFileName();
            File.Delete(tempFileName);

            // Base name preference: SaveAsFileName, then MainFileName, then the generated temp
            // name. Example: MainFileName "beach.png" with no save-as name gives "beach.jpg" in
            // the temp directory.
            String savedFileName = Common.SaveAsFileName;
            if (string.IsNullOrEmpty(savedFileName))
            {
                savedFileName = Common.MainFileName;
            }
            if (string.IsNullOrEmpty(savedFileName))
            {
                savedFileName = tempFileName;
            }

            savedFileName = Path.GetFileNameWithoutExtension(savedFileName);
            tempFileName = Path.Combine(Path.GetDirectoryName(tempFileName), savedFileName + ".jpg");
            // An existing file of that name is deleted; if deleting fails, numbered names are
            // tried instead.
            if (File.Exists(tempFileName))
            {
                try
                {
                    File.Delete(tempFileName);
                }
                catch
                {
                    // Tries beach1.jpg up to beach99.jpg and stops at the first name not in use;
                    // if all exist, the loop ends on beach99.jpg.
                    for (int i = 1; i < 100; i++)
                    {
                        tempFileName = Path.Combine(Path.GetDirectoryName(tempFileName), savedFileName + i.ToString() + ".jpg");
                        if (!File.Exists(tempFileName))
                            break;
                    }
                }
            }

            // The image and strokes are saved to the chosen path, overwriting only when the
            // earlier delete did not run.
            Common.SaveImageAndStrokesToJpeg(MainPictureBox.Image, tempFileName);
            return tempFileName;
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Asks Windows to repaint every window, erasing backgrounds, after the layered main
            // window closes.
            InvalidateRect(IntPtr.Zero, IntPtr.Zero, true);
        }

        private void ToolTips_Popup(object sender, PopupEventArgs e)
        {
        }

        /// <summary>
        /// Mouse press and release toggle the pressed look on the Facebook button.
        /// </summary>
        private void btnUploadToFacebook_MouseDown(object sender, MouseEventArgs e)
        {
            btnUploadToFacebook.DownState = true;
        }

        private void btnUploadToFacebook_MouseUp(object sender, MouseEventArgs e)
        {
            btnUploadToFacebook.DownState = false;
        }
        #endregion
    }
}
