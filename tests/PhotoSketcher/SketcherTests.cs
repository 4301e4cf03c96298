/*
 * Drives the PhotoSketcher main form and its dialogs, checking how the form sizes itself on start,
 * pen strokes and button taps, undo and redo, saving, closing, opening, drag-and-drop, pen
 * connection, the palette, the actions window and the eraser. Every test builds a Sketcher. It
 * writes a fresh white JPEG, makes it the file argument in Common, shows MainForm and waits for
 * the photo to load. Disposing the Sketcher closes dialogs and resets the static Common state so
 * the next test starts clean. Private fields and handlers are reached by reflection, and calls
 * that open a dialog go through Ui.Post so the test can find the dialog with Ui.Open and answer
 * it. Tests that use PenStandIn send it text lines such as "hover x y" in pen units, then wait
 * until Common or the controls show the result.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PhotoSketcher;
using ColorPalette = PhotoSketcher.ColorPalette;
using Properties = PhotoSketcher.Properties;
using Xunit;

namespace Tests.PhotoSketcher
{
    /// <summary>
    /// MainForm as Program makes it, started with a photo as its argument.
    /// </summary>
    public sealed class Sketcher : IDisposable
    {
        public readonly MainForm Form;
        public readonly string Photo;

        /// <summary>
        /// The argument is set before the form is made, so the form opens that photo the way it
        /// would from a command line.
        /// </summary>
        public Sketcher()
        {
            Photo = MakePhoto(400, 300);
            Common.FileNameArgument = Photo;
            Form = Ui.Run(() => { MainForm f = new MainForm(); f.Show(); return f; });
            // Polls until MainImage is set, so no test runs against a form whose photo has not
            // loaded yet.
            Ui.Waiting(() => Ui.Run(() => Form.MainImage != null));
        }

        /// <summary>
        /// A white JPEG of the size given, in a folder of its own.
        /// </summary>
        public static string MakePhoto(int width, int height)
        {
            // Each photo gets its own GUID-named folder, so tests never share files, and a check
            // for a leftover file beside the photo sees only this test's output.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "photo.jpg");
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                // A plain white photo lets pixel tests tell ink (brightness below 0.5) from
                // untouched paper (above 0.9).
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.White);
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        /// <summary>
        /// Reads a private instance field of MainForm by name; a wrong name makes GetField return
        /// null and the call then throws NullReferenceException.
        /// </summary>
        public T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        /// <summary>
        /// Invokes a private MainForm method by name, so handlers can be run without real input;
        /// exceptions thrown inside come back wrapped in TargetInvocationException.
        /// </summary>
        public void Call(string name, params object[] args)
        {
            typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, args);
        }

        public void Key(Keys key)
        {
            // Runs the KeyDown handler directly with the form as sender, so the key reaches the
            // form whether or not it has focus.
            Ui.Run(() => Call("MainForm_KeyDown", Form, new KeyEventArgs(key)));
        }

        public static Stroke Line(float x1, float y1, float x2, float y2)
        {
            // Adds the midpoint as a third point, so Line(10, 10, 100, 100) gives (10,10),
            // (55,55), (100,100), drawn black and 4 wide.
            return new Stroke { Color = Color.Black, Width = 4, points = new[] { new PointF(x1, y1), new PointF((x1 + x2) / 2, (y1 + y2) / 2), new PointF(x2, y2) } };
        }

        public void Dispose()
        {
            // Strokes, undo stacks, Changed, PenIsConnected and the file argument are static in
            // Common and outlive the form, so they are reset here, or the next test would start
            // with this test's ink and state.
            Ui.CloseModalForms();
            Common.Changed = false;
            Common.PenIsConnected = false;
            Ui.Run(() =>
            {
                // The dialog that a pen connection opens is a separate form, so it is closed on
                // its own before the main form is disposed.
                foreach (Form open in Application.OpenForms.OfType<FoundNotetakerDialog>().ToArray()) open.Close();
                Form.Dispose();
            });
            Common.Strokes = new Strokes();
            Common.UndoRedo.ClearAllStacks();
            Common.FileNameArgument = null;
        }
    }

    public class SketcherTests
    {
        [Fact]
        public void StartOpensTheArgumentAndFitsTheWindowToThePhoto()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Run(() =>
                {
                    PictureBox picture = sketcher.Field<PictureBox>("MainPictureBox");
                    Rectangle area = Screen.GetWorkingArea(sketcher.Form);
                    // The zoom is the smaller of the width fit and the height fit of the 400×300
                    // photo. For example, a 1920×1080 working area gives min((1920 − 338) / 400,
                    // (1080 − 129) / 300) = min(3.955, 3.17) = 3.17, so the picture is 1268×951.
                    float zoom = Math.Min((area.Width - 318 - 20) / 400f, (area.Height - 109 - 20) / 300f);
                    Assert.Equal(zoom, Common.Zoom);
                    Assert.Equal(new Size((int)(400 * zoom), (int)(300 * zoom)), picture.Size);
                    // The form's width is always the picture's width plus 318, whatever the zoom.
                    Assert.Equal(picture.Width + 318, sketcher.Form.Width);
                    Assert.Equal(sketcher.Photo, Common.MainFileName);
                    // Nothing has been drawn yet, so undo starts disabled.
                    Assert.False(sketcher.Field<PenPictureBox>("btnUndo").Enabled);
                });
            }
        }

        [Fact]
        public void PenStrokeIsDrawnOverThePhotoAndKept()
        {
            using (PenStandIn pen = new PenStandIn())
            using (Sketcher sketcher = new Sketcher())
            {
                // Pen packets are only acted on after the connection is reported, so every pen
                // test waits for this first.
                Ui.Waiting(() => Common.PenIsConnected);
                Ui.Run(() => Common.PenColor = Color.Black);
                Point center = Ui.Run(() =>
                {
                    PictureBox picture = sketcher.Field<PictureBox>("MainPictureBox");
                    return new Point(picture.Left + picture.Width / 2, picture.Top + picture.Height / 2);
                });
                // Pen units to the window: 9400 of them span its width, from pen X -4700 and Y 2000.
                float unit = 9400f / Ui.Run(() => sketcher.Form.Width);
                // For example, on a window 1600 wide the unit is 5.875, so a centre at x 800 maps
                // to pen X 800 × 5.875 − 4700 = 0.
                int penX = (int)(center.X * unit) - 4700, penY = (int)(center.Y * unit) + 2000;
                pen.Send("hover " + penX + " " + penY);
                pen.Send("down " + penX + " " + penY);
                for (int i = 1; i <= 20; i++) pen.Send("move " + (penX + i * 40) + " " + penY);
                pen.Send("up");
                // Pen lines arrive without waiting, so the test waits until the finished stroke is
                // recorded before checking.
                Ui.Waiting(() => Common.Strokes.Count == 1);

                Ui.Run(() =>
                {
                    Assert.True(Common.Changed);
                    Assert.True(sketcher.Field<PenPictureBox>("btnUndo").Enabled);
                    // The form's background image holds the photo with the ink drawn over it, so
                    // the new stroke shows there as dark pixels.
                    Bitmap look = (Bitmap)sketcher.Form.BackgroundImage;
                    Assert.True(look.GetPixel(center.X + 30, center.Y).GetBrightness() < 0.5f);
                });
            }
        }

        [Fact]
        public void PenHoverShowsAButtonsHoverImageAndATapPressesIt()
        {
            using (PenStandIn pen = new PenStandIn())
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Waiting(() => Common.PenIsConnected);
                Ui.Run(() =>
                {
                    // Closes the dialog shown on connection and adds one stroke, so the undo
                    // button has something to take back.
                    foreach (Form found in Application.OpenForms.OfType<FoundNotetakerDialog>().ToArray()) found.Close();
                    sketcher.Form.Focus();
                    Common.AddNewStroke(Sketcher.Line(10, 10, 100, 100));
                });
                PenPictureBox undo = Ui.Run(() => sketcher.Field<PenPictureBox>("btnUndo"));
                string at = PenAt(sketcher, undo);

                pen.Send("hover " + at);
                // A hover over the button swaps its image for its hover image.
                Ui.Waiting(() => Ui.Run(() => undo.Image == undo.ImageHover));
                pen.Send("down " + at);
                pen.Send("up");
                // A pen down and up on the undo button undoes the single stroke.
                Ui.Waiting(() => Common.Strokes.Count == 0);

                // The pen cursor, shown since the hover, leaves the keys to the window under the
                // pointer.
                Point corner = Ui.Run(() => sketcher.Field<PictureBox>("MainPictureBox").PointToScreen(new Point(10, 10)));
                // Ctrl+Y redoes the stroke the tap undid, which proves the keys still reach the
                // form.
                Ui.XDoTool("mousemove " + corner.X + " " + corner.Y + " key ctrl+y");
                Ui.Waiting(() => Common.Strokes.Count == 1);

                // The eraser and pen buttons share one place: a tap presses the one shown, once
                // the pen's connection has enabled it.
                PenPictureBox eraserButton = Ui.Run(() => sketcher.Field<PenPictureBox>("btnEraser"));
                Ui.Waiting(() => Ui.Run(() => eraserButton.Enabled));
                string eraser = PenAt(sketcher, eraserButton);
                // The first tap presses the eraser button, which turns eraser mode on.
                foreach (string line in new[] { "hover " + eraser, "down " + eraser, "up" }) pen.Send(line);
                Ui.Waiting(() => Common.EraserMode);
                // The pen is already over that spot, so no hover is sent; the pen button now shown
                // there turns eraser mode off.
                foreach (string line in new[] { "down " + eraser, "up" }) pen.Send(line);
                Ui.Waiting(() => !Common.EraserMode);
            }
        }

        /// <summary>
        /// The pen position of a control's centre: 9400 pen units span the window's width, from pen
        /// X -4700 and Y 2000.
        /// </summary>
        private static string PenAt(Sketcher sketcher, Control control)
        {
            // For example, on a window 940 wide the unit is 10, so a control centred at (100, 50)
            // gives "-3700 2500".
            return Ui.Run(() =>
            {
                float unit = 9400f / sketcher.Form.Width;
                return (int)((control.Left + control.Width / 2) * unit) - 4700 + " " + ((int)((control.Top + control.Height / 2) * unit) + 2000);
            });
        }

        [Fact]
        public void UndoAndRedoFollowTheStacksAndANewStrokeDropsRedo()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Run(() =>
                {
                    Common.AddNewStroke(Sketcher.Line(10, 10, 100, 100));
                    Common.AddNewStroke(Sketcher.Line(10, 100, 100, 10));
                });
                // Ctrl+Z removes the last stroke and makes redo available.
                sketcher.Key(Keys.Control | Keys.Z);
                Assert.Single(Common.Strokes);
                Assert.True(Ui.Run(() => sketcher.Field<PenPictureBox>("btnRedo").Enabled));
                // The undo button does the same as Ctrl+Z, and emptying the strokes disables undo.
                Ui.Run(() => sketcher.Call("btnUndo_Click", null, EventArgs.Empty));
                Assert.Empty(Common.Strokes);
                Assert.False(Ui.Run(() => sketcher.Field<PenPictureBox>("btnUndo").Enabled));
                // Ctrl+Y brings back the first stroke; the second is still on the redo stack.
                sketcher.Key(Keys.Control | Keys.Y);
                Assert.Single(Common.Strokes);

                // Adding a new stroke clears the redo stack, so redo becomes disabled even though
                // one undone stroke was left.
                Ui.Run(() => Common.AddNewStroke(Sketcher.Line(0, 0, 50, 50)));
                Assert.Equal(2, Common.Strokes.Count);
                Assert.False(Ui.Run(() => sketcher.Field<PenPictureBox>("btnRedo").Enabled));
            }
        }

        [Fact]
        public void SaveWritesThePhotoWithItsStrokesOverTheOldFile()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                // With a save-as name already set, saving writes straight over the photo without
                // showing a file dialog.
                Common.SaveAsFileName = sketcher.Photo;
                Ui.Run(() => Common.AddNewStroke(Sketcher.Line(50, 150, 350, 150)));
                Ui.Run(() => sketcher.Call("btnSave_Click", null, EventArgs.Empty));

                Assert.False(Common.Changed);
                // No "~photo.jpg" may be left in the photo's folder after saving.
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(sketcher.Photo), "~photo.jpg")));
                using (Bitmap saved = new Bitmap(sketcher.Photo))
                {
                    // The pixels are read in the photo's own coordinates, not zoomed ones: (200,
                    // 150) lies on the line from (50,150) to (350,150), and (200, 50) lies well
                    // away from it.
                    Assert.True(saved.GetPixel(200, 150).GetBrightness() < 0.5f);
                    Assert.True(saved.GetPixel(200, 50).GetBrightness() > 0.9f);
                }
            }
        }

        [Fact]
        public void CloseWithChangesAsksAndCancelKeepsTheWindow()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Run(() => Common.AddNewStroke(Sketcher.Line(10, 10, 100, 100)));
                // Posted because closing with changes opens a modal dialog that the test must
                // answer.
                Ui.Post(() => sketcher.Call("btnClose_Click", null, EventArgs.Empty));
                Ui.Click(Ui.Open<SaveDontSaveDialog>(), "Cancel");
                Ui.Waiting(() => Ui.Run(() => !Application.OpenForms.OfType<SaveDontSaveDialog>().Any()));
                // Cancel leaves the form open and keeps its one stroke.
                Assert.False(Ui.Run(() => sketcher.Form.IsDisposed));
                Assert.Single(Common.Strokes);
            }
        }

        [Fact]
        public void OpenAndTheFirstSaveAskThroughTheirDialogsAndCancelKeepsThePhoto()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Run(() => Common.AddNewStroke(Sketcher.Line(10, 10, 100, 100)));
                // With no save-as name set, Ctrl+S opens a file dialog instead of writing.
                Ui.Post(() => sketcher.Call("MainForm_KeyDown", sketcher.Form, new KeyEventArgs(Keys.Control | Keys.S)));
                Form save = Ui.Open<Form>(FileDialog);
                // Setting DialogResult on a modal form closes it with that result, which here is
                // Cancel.
                Ui.Run(() => save.DialogResult = DialogResult.Cancel);
                Ui.Waiting(() => Ui.Run(() => !save.Visible));
                // A cancelled save leaves the changes unsaved.
                Assert.True(Common.Changed);

                Ui.Post(() => sketcher.Call("btnOpen_Click", null, EventArgs.Empty));
                Form open = Ui.Open<Form>(FileDialog);
                Ui.Run(() => open.DialogResult = DialogResult.Cancel);
                Ui.Waiting(() => Ui.Run(() => !open.Visible));
                // A cancelled open keeps the current photo.
                Assert.Equal(sketcher.Photo, Common.MainFileName);
            }
        }

        private static bool FileDialog(Form form)
        {
            // Picks the modal form whose type name contains "CommonDialog", which is the test's
            // sign of an open or save file dialog.
            return form.Modal && form.GetType().FullName.Contains("CommonDialog");
        }

        [Fact]
        public void DroppedPhotoIsOpenedAndACommandForAMissingOneKeepsIt()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                string other = Sketcher.MakePhoto(200, 100);
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { other });
                // Calls Common's drop handler directly with a file-drop DataObject, as a drag from
                // outside would deliver it.
                Ui.Run(() => Common.ExternalFile_DragDrop(null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy)));
                Ui.Waiting(() => Common.MainFileName == other);
                // The new image's width of 200 shows that the dropped photo replaced the 400-wide
                // one.
                Assert.Equal(200, Ui.Run(() => sketcher.Form.MainImage.Width));

                // A copy-data command naming a missing file keeps the photo open.
                Ui.Run(() => Common.PerformCopyDataCommand(Path.Combine(Path.GetDirectoryName(other), "missing.jpg")));
                Assert.Equal(other, Common.MainFileName);
            }
        }

        [Fact]
        public void PenConnectAndDisconnectSetTheLedTooltipAndDrawingControls()
        {
            // Clears the static flag on the dialog class, so the dialog shows again on this
            // connection even if an earlier test already showed it.
            typeof(FoundNotetakerDialog).GetField("shown", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            using (PenStandIn pen = new PenStandIn())
            using (Sketcher sketcher = new Sketcher())
            {
                // The LED box becomes enabled once the pen connects.
                Ui.Waiting(() => Ui.Run(() => sketcher.Field<PictureBox>("LedPictureBox").Enabled));
                Ui.Open<FoundNotetakerDialog>();
                Ui.Run(() =>
                {
                    string tip = sketcher.Field<ToolTip>("ToolTips").GetToolTip(sketcher.Field<PictureBox>("LedPictureBox"));
                    // The LED tooltip carries the product ID and firmware version reported on
                    // connection.
                    Assert.Contains("Product ID:10", tip);
                    Assert.Contains("Firmware Version:1.7", tip);
                    Assert.True(sketcher.Field<PenPictureBox>("btnPen").Enabled);
                });
                // After an unplug the LED and the palette button are both disabled.
                pen.Send("unplug");
                Ui.Waiting(() => Ui.Run(() => !sketcher.Field<PictureBox>("LedPictureBox").Enabled));
                Assert.False(Ui.Run(() => sketcher.Field<PenPictureBox>("btnPallete").Enabled));
            }
        }

        [Fact]
        public void PaletteSetsColourFromItsBoxesAndImageAndWidthAndKeepsThem()
        {
            using (PenStandIn pen = new PenStandIn())
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Waiting(() => Common.PenIsConnected);
                Ui.Post(() => sketcher.Call("btnPallete_Click", null, EventArgs.Empty));
                ColorPalette palette = Ui.Open<ColorPalette>();
                Ui.Run(() =>
                {
                    PenPictureBox box1 = (PenPictureBox)typeof(ColorPalette).GetField("ColorBox1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(palette);
                    MethodInfo colorBox = typeof(ColorPalette).GetMethod("ColorBox_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                    // Runs the colour-box click handler with ColorBox1 as sender, as a click on
                    // that box would.
                    colorBox.Invoke(palette, new object[] { box1, EventArgs.Empty });
                    // The palette's background image at the chosen box holds that box's colour.
                    Assert.Equal(box1.BackColor.ToArgb(), ((Bitmap)palette.BackgroundImage).GetPixel(box1.Left + 5, box1.Top + 5).ToArgb());
                    // The chosen colour is stored in the settings as an ARGB integer.
                    Assert.Equal(Color.FromArgb(255, 235, 28, 35).ToArgb(), Properties.Settings.Default.PenColor);

                    // A mouse down at (5, 5) on the colour picture sets the pen colour checked
                    // below.
                    typeof(ColorPalette).GetMethod("penPictureBox1_MouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(palette, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                    Assert.Equal(Color.FromArgb(0xD3, 0xD3, 0xD3), Common.PenColor);

                    PenPictureBox width4 = (PenPictureBox)typeof(ColorPalette).GetField("WidthBox4", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(palette);
                    bool mouseClicked = false;
                    width4.MouseClick += (s, e) => mouseClicked = true;
                    // OnMouseClick raises MouseClick, so the handler added just above runs.
                    width4.OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                    Assert.True(mouseClicked);
                    // A pen tap on the width box sets the pen width to 4 and stores it in the
                    // settings.
                    Tap(width4);
                    Assert.Equal(4, Common.PenWidth);
                    Assert.Equal(4, Properties.Settings.Default.PenWidth);
                    palette.Close();
                });
            }
        }

        /// <summary>
        /// A pen tap on a button, as the program passes it on, on the UI thread.
        /// </summary>
        private static void Tap(PenPictureBox button)
        {
            // DoPenDown and DoPenUp take screen points, so the button's centre is converted to
            // screen coordinates first.
            Point centre = button.PointToScreen(new Point(button.Width / 2, button.Height / 2));
            button.DoPenDown(centre);
            button.DoPenUp(centre);
        }

        [Fact]
        public void CKeyOpensThePenActionsWindowWhichSetsTheWidth()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                // The C key opens the actions window; the call is posted so the test can find the
                // window with Ui.Open.
                Ui.Post(() => sketcher.Call("MainForm_KeyDown", sketcher.Form, new KeyEventArgs(Keys.C)));
                PenActionsForm actions = Ui.Open<PenActionsForm>();
                // Single finds the one button whose Tag is 5; the (int) cast throws if any
                // PenPictureBox there has a Tag that is not a boxed int.
                Ui.Run(() => Tap(actions.Controls.OfType<PenPictureBox>().Single(b => (int)b.Tag == 5)));
                Ui.Waiting(() => Common.PenWidth == 5);
            }
        }

        [Fact]
        public void EraserButtonTogglesWithThePenButtonAndEraserStrokesClearInk()
        {
            using (Sketcher sketcher = new Sketcher())
            {
                Ui.Run(() =>
                {
                    // The eraser is three times the pen's width, on screen as when saving.
                    Assert.Equal(Common.PenWidth * 3, Common.EraserPen.Width);
                    // Eraser mode hides the eraser button and shows the pen button in its place.
                    sketcher.Call("btnEraser_Click", null, EventArgs.Empty);
                    Assert.True(Common.EraserMode);
                    Assert.True(sketcher.Field<PenPictureBox>("btnPen").Visible);
                    Assert.False(sketcher.Field<PenPictureBox>("btnEraser").Visible);

                    Common.AddNewStroke(Sketcher.Line(50, 150, 350, 150));
                    Stroke eraser = Sketcher.Line(150, 150, 250, 150);
                    eraser.Eraser = true;
                    Common.AddNewStroke(eraser);
                    // Rebuilds the background image, so both new strokes appear in it.
                    sketcher.Form.UpdateLayeredBitmap();
                    PictureBox picture = sketcher.Field<PictureBox>("MainPictureBox");
                    Bitmap look = (Bitmap)sketcher.Form.BackgroundImage;
                    // Photo coordinates are scaled by the zoom and offset by the picture's
                    // position; for example, at a zoom of 3.17 the line's y of 150 becomes
                    // picture.Top + 475.
                    int y = picture.Top + (int)(150 * Common.Zoom);
                    // x 100 lies outside the erased stretch from 150 to 250, so it stays dark,
                    // while x 200 inside that stretch shows white paper again.
                    Assert.True(look.GetPixel(picture.Left + (int)(100 * Common.Zoom), y).GetBrightness() < 0.5f);
                    Assert.True(look.GetPixel(picture.Left + (int)(200 * Common.Zoom), y).GetBrightness() > 0.9f);

                    // The pen button ends eraser mode and shows the eraser button again.
                    sketcher.Call("btnPen_Click", null, EventArgs.Empty);
                    Assert.False(Common.EraserMode);
                    Assert.True(sketcher.Field<PenPictureBox>("btnEraser").Visible);
                });
            }
        }

        [Fact]
        public void StrokeBuilderKeepsEveryPointOfAStrokeAndNoneForATap()
        {
            // A pen down followed by a pen up with no move is a tap, so PenUp returns null.
            StrokeBuilder.PenDown(new PointF(1, 2));
            Assert.Null(StrokeBuilder.PenUp(Color.Red, 3, false));

            StrokeBuilder.PenDown(new PointF(1, 2));
            StrokeBuilder.PenMove(new PointF(5, 6));
            // The eraser flag given to PenUp is copied onto the stroke, and the points are kept
            // exactly as given.
            Stroke stroke = StrokeBuilder.PenUp(Color.Red, 3, true);
            Assert.Equal(new[] { new PointF(1, 2), new PointF(5, 6) }, stroke.points);
            Assert.True(stroke.Eraser);

            StrokeBuilder.PenDown(new PointF(1, 2));
            StrokeBuilder.PenMove(new PointF(3, 4));
            StrokeBuilder.PenMove(new PointF(5, 6));
            // Each PenDown starts a new point list, so the earlier strokes leave nothing behind.
            Assert.Equal(new[] { new PointF(1, 2), new PointF(3, 4), new PointF(5, 6) }, StrokeBuilder.PenUp(Color.Red, 3, false).points);
        }
    }
}
