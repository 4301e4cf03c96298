using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PhotoSketcher;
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

        public Sketcher()
        {
            Photo = MakePhoto(400, 300);
            Common.FileNameArgument = Photo;
            Form = Ui.Run(() => { MainForm f = new MainForm(); f.Show(); return f; });
            Ui.Waiting(() => Ui.Run(() => Form.MainImage != null));
        }

        /// <summary>
        /// A white JPEG of the size given, in a folder of its own.
        /// </summary>
        public static string MakePhoto(int width, int height)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "photo.jpg");
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.White);
                bitmap.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        public T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public void Call(string name, params object[] args)
        {
            typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, args);
        }

        public void Key(Keys key)
        {
            Ui.Run(() => Call("MainForm_KeyDown", Form, new KeyEventArgs(key)));
        }

        public static Stroke Line(float x1, float y1, float x2, float y2)
        {
            return new Stroke { Color = Color.Black, Width = 4, points = new[] { new PointF(x1, y1), new PointF((x1 + x2) / 2, (y1 + y2) / 2), new PointF(x2, y2) } };
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray()) open.Close();
            });
            Common.Changed = false;
            Ui.Run(() => Form.Dispose());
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
                    float zoom = Math.Min((area.Width - 318 - 20) / 400f, (area.Height - 109 - 20) / 300f);
                    Assert.Equal(zoom, Common.Zoom);
                    Assert.Equal(new Size((int)(400 * zoom), (int)(300 * zoom)), picture.Size);
                    Assert.Equal(picture.Width + 318, sketcher.Form.Width);
                    Assert.Equal(sketcher.Photo, Common.MainFileName);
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
                Ui.Waiting(() => Common.PenIsConnected);
                Point center = Ui.Run(() =>
                {
                    PictureBox picture = sketcher.Field<PictureBox>("MainPictureBox");
                    return new Point(picture.Left + picture.Width / 2, picture.Top + picture.Height / 2);
                });
                // Pen units to the window: 9400 of them span its width, from pen X -4700 and Y 2000.
                float unit = 9400f / Ui.Run(() => sketcher.Form.Width);
                int penX = (int)(center.X * unit) - 4700, penY = (int)(center.Y * unit) + 2000;
                pen.Send("hover " + penX + " " + penY);
                pen.Send("down " + penX + " " + penY);
                for (int i = 1; i <= 20; i++) pen.Send("move " + (penX + i * 40) + " " + penY);
                pen.Send("up");
                Ui.Waiting(() => Common.Strokes.Count == 1);

                Ui.Run(() =>
                {
                    Assert.True(Common.Changed);
                    Assert.True(sketcher.Field<PenPictureBox>("btnUndo").Enabled);
                    Bitmap look = (Bitmap)sketcher.Form.BackgroundImage;
                    Assert.True(look.GetPixel(center.X + 30, center.Y).GetBrightness() < 0.5f);
                });
            }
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
                sketcher.Key(Keys.Control | Keys.Z);
                Assert.Single(Common.Strokes);
                Assert.True(Ui.Run(() => sketcher.Field<PenPictureBox>("btnRedo").Enabled));
                Ui.Run(() => sketcher.Call("btnUndo_Click", null, EventArgs.Empty));
                Assert.Empty(Common.Strokes);
                Assert.False(Ui.Run(() => sketcher.Field<PenPictureBox>("btnUndo").Enabled));
                sketcher.Key(Keys.Control | Keys.Y);
                Assert.Single(Common.Strokes);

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
                Common.SaveAsFileName = sketcher.Photo;
                Ui.Run(() => Common.AddNewStroke(Sketcher.Line(50, 150, 350, 150)));
                Ui.Run(() => sketcher.Call("btnSave_Click", null, EventArgs.Empty));

                Assert.False(Common.Changed);
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(sketcher.Photo), "~photo.jpg")));
                using (Bitmap saved = new Bitmap(sketcher.Photo))
                {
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
                Ui.Post(() => sketcher.Call("btnClose_Click", null, EventArgs.Empty));
                Ui.Click(Ui.Open<SaveDontSaveDialog>(), "Cancel");
                Ui.Waiting(() => Ui.Run(() => !Application.OpenForms.OfType<SaveDontSaveDialog>().Any()));
                Assert.False(Ui.Run(() => sketcher.Form.IsDisposed));
                Assert.Single(Common.Strokes);
            }
        }

        [Fact]
        public void StrokeBuilderKeepsTwoPointsForOneMoveAndNoneForATap()
        {
            StrokeBuilder.PenDown(new PointF(1, 2));
            Assert.Null(StrokeBuilder.PenUp(Color.Red, 3, false));

            StrokeBuilder.PenDown(new PointF(1, 2));
            StrokeBuilder.PenMove(new PointF(5, 6));
            Stroke stroke = StrokeBuilder.PenUp(Color.Red, 3, true);
            Assert.Equal(new[] { new PointF(1, 2), new PointF(1, 2) }, stroke.points);
            Assert.True(stroke.Eraser);
        }
    }
}
