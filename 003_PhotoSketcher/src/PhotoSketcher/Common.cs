/*
 * Common is the static hub of a photo sketching editor: it holds the shared state and runs the
 * open, close, undo and save flow. The shared state is the current image (reached through
 * formInterface), the stroke list, undo and redo snapshots, and pen settings kept in the
 * application settings. Init must run first, after formInterface is set, because it builds the
 * dialogs, sets up both pens and then loads a file. Opening always passes through CloseFile, which
 * may ask to save changed work, before LoadNewFile decodes a temporary copy of the JPEG. Saving
 * draws the strokes on a transparent layer, lays it over the photo, encodes JPEG and swaps the
 * result into place through a temp file and a "~" backup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace PhotoSketcher
{
    static class Common
    {
        /// <summary>
        /// Target of silent saves; empty or null makes SaveFile show its dialog. It is set only
        /// when a save went through the dialog and reset to null by each newly loaded file.
        /// </summary>
        public static string SaveAsFileName = "";
        private static SaveFileDialog saveFileDialog;
        private static OpenFileDialog openFileDialog;
        /// <summary>
        /// Path of the file last loaded; cleared to an empty string by Clear.
        /// </summary>
        public static string MainFileName;
        /// <summary>
        /// Path that Init tries to open before falling back to the open dialog.
        /// </summary>
        public static string FileNameArgument;
        public static Strokes Strokes = new Strokes();
        /// <summary>
        /// Unsaved-work flag: AddNewStroke sets it, while Clear and a successful SaveFile reset it.
        /// CloseFile prompts only while it is true.
        /// </summary>
        public static bool Changed = false;
        /// <summary>
        /// One of the four conditions RefreshPenCursor needs before it shows the pen cursor.
        /// </summary>
        public static bool PenIsConnected;
        

        /// <summary>
        /// Must run after formInterface is assigned, since loading a file and the form-state calls
        /// dereference it.
        /// </summary>
        public static void Init()
        {
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "Jpg";
            saveFileDialog.Filter = "Jpeg Documents (*.jpg,*.jpeg) | *.jpeg;*.jpg";
            saveFileDialog.Title = "Save Jpeg File";

            openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = "jpg";
            openFileDialog.Filter = "Jpeg Pictures (*.jpg; *.jpeg) | *.jpeg;*.jpg";
            openFileDialog.Title = "Open Jpeg File";

            // Reading PenColor and PenWidth here loads the saved settings into their backing
            // fields on first use.
            Pen.LineJoin = LineJoin.Round;
            Pen.Color = PenColor;
            Pen.Width = PenWidth;
            
            // The eraser is always three times the pen width, e.g. pen 4 gives eraser 12; the
            // PenWidth setter keeps this ratio.
            EraserPen.Width = PenWidth*3;
            EraserPen.StartCap = LineCap.Square;
            EraserPen.EndCap = LineCap.Square;

            // Created once so ExternalFile_DragDrop can queue OpenFiles on the form's message loop
            // with BeginInvoke.
            openFilesDelegate = new OpenFilesDelegate(Common.OpenFiles);

            // A missing, empty or nonexistent path falls through to the open dialog, so startup
            // always either loads a file or offers to pick one.
            if (FileNameArgument != null && FileNameArgument.Length > 0 && File.Exists(FileNameArgument))
            {
                LoadNewFile(FileNameArgument);
            }
            else
	        {
		        PerformOpenFileDialog();
	        }


            
        }



        
        #region Pen

        
        /// <summary>
        /// Color.Empty marks "not read yet"; the getter fills it from the settings on first access.
        /// </summary>
        private static Color penColor = Color.Empty;
        public static Color PenColor
        {
            get
            {
                if (penColor == Color.Empty)
                {
                    // A stored value of 0 is treated as "no saved color", so black is used.
                    if (Properties.Settings.Default.PenColor != 0)
                    {
                        penColor = Color.FromArgb(Properties.Settings.Default.PenColor);
                    }
                    else
                    {
                        penColor = Color.Black;
                    }

                }
                return penColor;
            }
            // Besides updating the shared Pen, each change is written to the settings and saved at
            // once.
            set 
            {
                penColor = value;
                Pen.Color = penColor; 
                Properties.Settings.Default.PenColor = penColor.ToArgb();
                Properties.Settings.Default.Save();
            }
        }
        public static Pen Pen = new Pen(System.Drawing.Color.Black);

        /// <summary>
        /// Zero means "not read yet"; the getter loads the saved width on first access.
        /// </summary>
        private static int penWidth = 0;
        public static int PenWidth
        {
            get 
            {
                if (penWidth == 0)
                {
                    penWidth = Properties.Settings.Default.PenWidth;
                }
                return penWidth;
            }
            set 
            {
                // The cursor is refreshed at the end of this setter so the eraser cursor square
                // follows the new width.
                penWidth = value;
                Pen.Width = PenWidth; 
                EraserPen.Width = PenWidth * 3;
                if (EraserPen.Width == 1)
                {
                    MessageBox.Show("PenWidth is 1");
                }
                Properties.Settings.Default.PenWidth = value;
                Properties.Settings.Default.Save();
                RefreshPenCursor();
            }
        }


        private static bool eraserMode = false;
        public static bool EraserMode
        {
            get { return eraserMode; }
            // Refreshes the form controls with SetFormState(false), the same call AddNewStroke
            // makes, so formInterface must already be set.
            set 
            {
                eraserMode = value;
                formInterface.SetFormState(false);
            }
        }


        /// <summary>
        /// Fully transparent; the save routines draw eraser strokes with SourceCopy, which writes
        /// transparent pixels into the stroke layer and removes earlier strokes there. The photo
        /// below is not altered.
        /// </summary>
        public static Pen EraserPen = new Pen(Color.FromArgb(0, 0, 0, 0));

        #endregion

        #region Undo Redo

        /// <summary>
        /// The current stack holds a full clone of the stroke list after each new stroke; the temp
        /// stack holds snapshots removed by Undo and available to Redo.
        /// </summary>
        public static UndoRedoStacks UndoRedo = new UndoRedoStacks();


        /// <summary>
        /// Example: after three strokes the current stack holds [1], [1,2], [1,2,3]. Undo moves
        /// [1,2,3] to the temp stack and rebuilds Strokes from [1,2]. Undoing the last snapshot
        /// leaves an empty list, and an empty stack does nothing. Changed is not touched.
        /// </summary>
        public static void Undo()
        {
            try
            {
                // Popping the only snapshot leaves no top to read, so this branch only clears the
                // list.
                if (UndoRedo.GetCurrentStackSize() == 1)
                {
                    UndoRedo.PushToTempStack(UndoRedo.PopFromCurrentStack());
                    Common.Strokes.Clear();
                }
                else if (UndoRedo.GetCurrentStackSize() > 1)
                {
                    UndoRedo.PushToTempStack(UndoRedo.PopFromCurrentStack());
                    Common.Strokes.Clear();
                    Common.Strokes.AddRange(UndoRedo.ShowCurrentStackTop());
                }
            }
            catch { }
        }
        /// <summary>
        /// Moves the most recently undone snapshot back onto the current stack and rebuilds Strokes
        /// from it; any exception is swallowed, as in Undo.
        /// </summary>
        public static void Redo()
        {
            try
            {
                if (UndoRedo.GetTempStackSize() > 0)
                {
                    UndoRedo.PushToCurrentStack(UndoRedo.PopFromTempStack());
                    Common.Strokes.Clear();
                    Common.Strokes.AddRange(UndoRedo.ShowCurrentStackTop());
                }
            }
            catch { }
        }


        /// <summary>
        /// The stroke is added first so the pushed clone includes it. Clearing the temp stack drops
        /// every redoable snapshot once new drawing starts.
        /// </summary>
        public static void AddNewStroke(Stroke NewStroke)
        {
            Common.Strokes.Add(NewStroke);
            if (UndoRedo.GetTempStackSize() > 0)
            {
                UndoRedo.ClearTempStack();
            }
            // A clone is pushed so later changes to Strokes cannot alter the stored snapshot.
            UndoRedo.PushToCurrentStack(Common.Strokes.Clone());
             
            formInterface.SetFormState(false);
            Changed = true;
        }

        #endregion

        #region Pen color pallete

        private static Color[] ColorPallete = new Color[]
		{
			Color.Empty,
			Color.FromArgb(255, 255, 221, 20),
			Color.FromArgb(255, 235, 28, 35),
			Color.FromArgb(255, 169, 215, 39),
			Color.FromArgb(255, 240, 240, 240),
			Color.FromArgb(255, 248, 82, 197),
			Color.FromArgb(255, 13, 62, 204),
			Color.FromArgb(255, 247, 126, 5),
			Color.FromArgb(255, 31, 31, 31),
		};

        #endregion



        static private int penColorID;

        /// <summary>
        /// Resets the document to empty but leaves the undo stacks alone; CloseFile clears those
        /// right after calling this.
        /// </summary>
        public static void Clear()
        {
            Common.formInterface.MainImage = null;
            Common.MainFileName = "";

            Common.Changed = false;
            // A new list is assigned instead of clearing the old one, so snapshots pushed earlier
            // keep their own contents.
            Common.Strokes = new Strokes();

            formInterface.SetFormState(true);
        }

        /// <summary>
        /// Returns true when closing may go on. No discards the changes, Yes goes on only if
        /// SaveFile succeeds, and Cancel or any other result stops the close.
        /// </summary>
        private static bool PerformSaveDontSaveDialog()
        {
            SaveDontSaveDialog dlg = new SaveDontSaveDialog();

            switch (dlg.ShowDialog())
            {
                case DialogResult.No:
                    return true;
                case DialogResult.Yes:
                    // With SaveAsFileName empty or null, SaveFile shows its save dialog, and
                    // cancelling it returns false, which also stops the close.
                    return SaveFile(Common.formInterface.MainImage, false, Common.SaveAsFileName);
                case DialogResult.Cancel:
                default:
                    return false;
            }
        }

        public static bool CloseFile()
        {

            // The conditions short-circuit: with no image or no changes there is no prompt at all.
            if (Common.formInterface.MainImage == null || Common.Changed == false || PerformSaveDontSaveDialog())
            {
                Clear();

                UndoRedo.ClearAllStacks();

                return true;
            }

            return false;
        }

        private delegate void OpenFilesDelegate(string[] s);
        private static OpenFilesDelegate openFilesDelegate;
        /// <summary>
        /// Only the first dropped file is opened; the rest are ignored.
        /// </summary>
        private static void OpenFiles(string[] FileNames) //called indirectly by 'ExternalFile_DragDrop'
        {
            LoadNewFile(FileNames[0]);
        }
        /// <summary>
        /// An empty name does nothing. If CloseFile is refused, the current document stays open.
        /// </summary>
        private static void LoadNewFile(string FileName)
        {
            // When PerformOpenFileDialog has already closed the document, this second CloseFile
            // finds no image and returns true without a prompt.
            if (FileName.Length > 0 && CloseFile() == true)
            {
                // A file that can't be read leaves the closed, empty document as it is.
                if (!LoadJpegFileToImage(FileName))
                {
                    return;
                }
                Common.formInterface.SetFormLayout();

                Common.MainFileName = FileName;
                // Null forces the next plain save through the dialog, so a newly opened file is
                // not overwritten silently.
                Common.SaveAsFileName = null;

                Common.formInterface.SetFormState(true);
            }
        }

        public static FormInterface formInterface;

        /// <summary>
        /// Screen-to-image scale; the save routines divide stroke widths by it so lines keep their
        /// on-screen thickness at full image resolution.
        /// </summary>
        public static float Zoom;
        /// <summary>
        /// Chooses the smaller ratio so the whole image fits. Example: a 2000x1000 image in an
        /// 800x600 client gives ratioX 0.4 and ratioY 0.6, so Zoom is 0.4. With no image Zoom keeps
        /// its old value.
        /// </summary>
        public static void RecalcZoom(int ClientWidth, int ClientHeight)
        {
            if (Common.formInterface.MainImage != null)
            {
                float ratioX = (float)ClientWidth / (float)Common.formInterface.MainImage.Width;
                float ratioY = (float)ClientHeight / (float)Common.formInterface.MainImage.Height;
                Zoom = Math.Min(ratioX, ratioY);
            }
        }

        #region Various Open file commands

        /// <summary>
        /// Asks for the file before closing the current one, so cancelling the dialog leaves the
        /// open document untouched. Returns false on cancel or refused close.
        /// </summary>
        public static bool PerformOpenFileDialog()
        {
            String FileName = ShowOpenFileDialog();

            if(String.IsNullOrEmpty(FileName))
            {
                return false;
            }

            if (CloseFile() == false)
            {
                return false;
            }
            
            
            
            LoadNewFile(FileName);

            return true;
        }

        /// <summary>
        /// Opens a given path after closing the current document; a missing file or a refused close
        /// does nothing.
        /// </summary>
        public static void PerformCopyDataCommand(string FileName)
        {
            if (!File.Exists(FileName) || CloseFile() == false)
            {
                return;
            }

            LoadNewFile(FileName);
        }



        #endregion

        #region Dialogs methods

        /// <summary>
        /// Starts in the folder last opened from and stores the new folder only when the user
        /// confirms. Returns null on cancel.
        /// </summary>
        public static string ShowOpenFileDialog()
        {
            openFileDialog.InitialDirectory = Properties.Settings.Default.LastOpenFolder;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            Properties.Settings.Default.LastOpenFolder = Path.GetDirectoryName(openFileDialog.FileName);
            Properties.Settings.Default.Save();

            return openFileDialog.FileName;
        }

        #endregion

        #region Load image from file - Save strokes in image

        /// <summary>
        /// Decodes a temporary copy because an image made from a stream needs that stream open for
        /// its whole life; this way only the copy stays open, never the user's file.
        /// </summary>
        private static bool LoadJpegFileToImage(string FileName)
        {
            string tempFileName = Path.GetTempFileName();

            // Overwrite is needed because GetTempFileName has already created an empty file at
            // that path. A failed copy throws out of this method, since it sits outside the try.
            System.IO.File.Copy(FileName, tempFileName, true);

            Stream s = null;
            try
            {
                s = File.Open(tempFileName, FileMode.Open);
                Common.formInterface.MainImage = Image.FromStream(s);

                return true;
            }
            catch
            {
                // No image holds the stream of a file that can't be read, so it and its copy go.
                if (s != null)
                {
                    s.Close();
                }
                File.Delete(tempFileName);
                MessageBox.Show(String.Format(Strings.Translate("CannotOpenFileMsg"), FileName));
            }

            return false;
        }



        /// <summary>
        /// The dialog is shown when asked for or when no target is known. A cancelled dialog
        /// returns false, and file errors are thrown to the caller.
        /// </summary>
        public static bool SaveFile(Image image, bool ShowDialog, string ExportFileName)
        {
            bool differentFolders = false;
            string saveFileName;

            if (ShowDialog || String.IsNullOrEmpty(ExportFileName))
            {
                saveFileDialog.InitialDirectory = Properties.Settings.Default.LastSaveFolder;
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                Properties.Settings.Default.LastSaveFolder = Path.GetDirectoryName(saveFileDialog.FileName);
                Properties.Settings.Default.Save();

                saveFileName = saveFileDialog.FileName;
                // Marks that the target came from the dialog, so it becomes the silent-save target
                // further down.
                differentFolders = true;
            }
            else
            {
                saveFileName = ExportFileName;
            }


            string tempFileName = Path.GetTempFileName();

            // The backup sits beside the target with a "~" prefix, e.g. pic.jpg gets ~pic.jpg in
            // the same folder.
            string tempFileNameBak = Path.Combine(Path.GetDirectoryName(saveFileName),"~"+Path.GetFileName(saveFileName));


            try
            {
                // The temp file is freshly created and empty, so Append simply writes from its
                // start.
                using (Stream stream = new FileStream(tempFileName, FileMode.Append, FileAccess.Write))
                {
                    SaveImageAndStrokesToStream(image, stream);
                }


                // The existing file is moved aside only after the new content is fully written, so
                // an encoding failure leaves the target as it was.
                if (File.Exists(saveFileName))
                {
                    if (File.Exists(tempFileNameBak))
                        File.Delete(tempFileNameBak);

                    File.Move(saveFileName, tempFileNameBak);
                }


                try
                {
                    File.Move(tempFileName, saveFileName);
                }
                catch
                {
                    // If the move fails, the old file is put back when the target is missing. If
                    // something still holds the target name, the backup is dropped instead. The
                    // error is then rethrown.
                    if (File.Exists(tempFileNameBak))
                    {
                        if (!File.Exists(saveFileName))
                        {
                            File.Move(tempFileNameBak, saveFileName);
                        }
                        else
                        {
                            File.Delete(tempFileNameBak);
                        }
                    }
                    throw;
                }


                if (File.Exists(tempFileNameBak))
                    File.Delete(tempFileNameBak);
            }
            finally
            {
                // Runs on success and on failure; after a successful move the temp path no longer
                // exists and nothing is deleted.
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);
            }


            



            if (differentFolders == true)
            {
                Common.SaveAsFileName = saveFileName;
            }

            // Reached only after the file is in place, so a failed save keeps the unsaved-work
            // flag.
            Common.Changed = false;

            return true;
        }


        /// <summary>
        /// Writes straight to a file at quality 50. The result is a new bitmap with no property
        /// items copied from the source image.
        /// </summary>
        public static void SaveImageAndStrokesToJpeg(Image image, string FileName)
        {
            //create an 'orig image' sized bitmap for the strokes
            Bitmap imageWithStrokes = new Bitmap(image.Width, image.Height);

            System.Drawing.Imaging.Encoder encoder =  System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters encoderParameters = new EncoderParameters(1);

            EncoderParameter encoderParameter = new EncoderParameter(encoder, 50L);
            encoderParameters.Param[0] = encoderParameter;


            ImageCodecInfo imageEncoder = GetEncoder(ImageFormat.Jpeg);


            using (Graphics g = Graphics.FromImage(imageWithStrokes))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                Pen pen = new Pen(Color.Black);
                pen.LineJoin = LineJoin.Round;

                Pen eraser = new Pen(Color.FromArgb(0, 0, 0, 0));
                eraser.StartCap = LineCap.Square;
                eraser.EndCap = LineCap.Square;


                // The stroke layer starts fully transparent, so only drawn strokes cover the photo
                // when the layer is composited.
                g.Clear(Color.FromArgb(0, 0, 0, 0));

                if (Common.Strokes != null && Common.Strokes.Count > 0)
                {
                    foreach (Stroke stroke in Common.Strokes)
                    {
                        // Works on a copy of the points, so the stored stroke is not touched while
                        // drawing.
                        PointF[] points = (PointF[])stroke.points.Clone();

                        if (stroke.Eraser == false)
                        {
                            pen.Color = stroke.Color;
                            // Widths are stored in screen units; e.g. width 6 at Zoom 0.5 becomes
                            // 12 image pixels.
                            pen.Width = stroke.Width / Zoom;
                            g.CompositingMode = CompositingMode.SourceOver;

                            g.DrawCurve(pen, points);
                        }
                        else
                        {
                            eraser.Width = stroke.Width / Zoom*3;
                            // SourceCopy replaces layer pixels with the eraser's transparent color
                            // instead of blending over them, which is what removes strokes.
                            g.CompositingMode = CompositingMode.SourceCopy;
                            g.DrawCurve(eraser, points);
                        }
                    }
                }
            }



            //create 'result bitmap' that will have the orig + imageWithStrokes on top of it

            Bitmap result = new Bitmap(image.Width, image.Height);

            using (Graphics g = Graphics.FromImage(result))
            {
                // The photo goes down first and the stroke layer on top; transparent layer pixels
                // let the photo show through.
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
                g.DrawImage(imageWithStrokes, new Rectangle(0, 0,imageWithStrokes.Width, imageWithStrokes.Height));
            }


            result.Save(FileName, imageEncoder, encoderParameters);
            imageWithStrokes.Dispose();
            result.Dispose();
        }


        /// <summary>
        /// Produces the same picture as SaveImageAndStrokesToJpeg but at quality 90, into a stream,
        /// and keeps the source's metadata. SaveFile uses this one.
        /// </summary>
        public static void SaveImageAndStrokesToStream(Image image, Stream stream)
        {
            //create an 'orig image' sized bitmap for the strokes
            Bitmap imageWithStrokes = new Bitmap(image.Width , image.Height);


            System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters encoderParameters = new EncoderParameters(1);

            EncoderParameter encoderParameter = new EncoderParameter(encoder, 90L);
            encoderParameters.Param[0] = encoderParameter;


            ImageCodecInfo imageEncoder = GetEncoder(ImageFormat.Jpeg);



            using (Graphics g = Graphics.FromImage(imageWithStrokes))
            {



                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                Pen pen = new Pen(Color.Black);
                pen.LineJoin = LineJoin.Round;

                Pen eraser = new Pen(Color.FromArgb(0, 0, 0, 0));
                eraser.StartCap = LineCap.Square;
                eraser.EndCap = LineCap.Square;


                g.Clear(Color.FromArgb(0, 0, 0, 0));

                if (Common.Strokes != null && Common.Strokes.Count > 0)
                {
                    foreach (Stroke stroke in Common.Strokes)
                    {
                        PointF[] points = (PointF[])stroke.points.Clone();

                        if (stroke.Eraser == false)
                        {
                            pen.Color = stroke.Color;
                            pen.Width = stroke.Width / Zoom;
                            g.CompositingMode = CompositingMode.SourceOver;

                            g.DrawCurve(pen, points);
                        }
                        else
                        {
                            eraser.Width = stroke.Width / Zoom*3;
                            g.CompositingMode = CompositingMode.SourceCopy;
                            g.DrawCurve(eraser, points);
                        }
                    }
                }
            }









            //create 'result bitmap' that will have the orig + imageWithStrokes on top of it

            Bitmap result = new Bitmap(image);



            //save original exif data.


            int[] propertyIdList = image.PropertyIdList;

            // Get property item list   

            for (int i = 0; i < propertyIdList.Length; i++)
            {
                // Items the bitmap refuses are skipped one by one, so a single bad item does not
                // block the save.
                try
                {
                    result.SetPropertyItem(image.GetPropertyItem(propertyIdList[i]));
                }
                catch(Exception)
                {
                }
            }

            

            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
                g.DrawImage(imageWithStrokes, new Rectangle(0, 0, imageWithStrokes.Width, imageWithStrokes.Height));
            }






            // The caller owns the stream; it is neither flushed nor closed here.
            result.Save(stream, imageEncoder, encoderParameters);
            imageWithStrokes.Dispose();
            result.Dispose();
        }



        /// <summary>
        /// Matches codecs by format GUID and returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
        #endregion



        /// <summary>
        /// Only file drops get the Copy effect; other data gets None, so the drop is refused.
        /// </summary>
        public static void ExternalFile_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        /// <summary>
        /// BeginInvoke queues the load until after this handler returns, so prompts and dialogs do
        /// not run inside the drag operation. Any exception is swallowed, so a bad drop is ignored.
        /// </summary>
        public static void ExternalFile_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                Array a = (Array)e.Data.GetData(DataFormats.FileDrop);

                if (a != null)
                {
                    Common.formInterface.FormObject.BeginInvoke(openFilesDelegate, a);
                    Common.formInterface.FormObject.Activate();
                }
            }
            catch (Exception)
            {

            }
        





        }

        #region AnimateWindow

        /// <summary>
        /// Copies the screen that contains the origin point into a 24-bit bitmap.
        /// </summary>
        private static FastBitmap FastCaptureScreen()
        {
            Rectangle rect = Screen.GetBounds(Screen.GetBounds(Point.Empty));
            FastBitmap _image = new FastBitmap(rect.Width, rect.Height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(_image.InternalBitmap))
            {
                g.CopyFromScreen(Point.Empty, Point.Empty, rect.Size);
            }
            return _image;
        }

        /// <summary>
        /// Shows a dimmed screenshot on a borderless maximized form, with a layered top-most form
        /// above it holding the given image in a 200x300 box at its center.
        /// </summary>
        public static void AnimateWindow(Image WinImage)
        {
            FastBitmap oldImage = FastCaptureScreen();
            oldImage.Dim();

            Form p_backForm = new Form();
            p_backForm.FormBorderStyle = FormBorderStyle.None;
            p_backForm.ShowInTaskbar = false;
            p_backForm.WindowState = FormWindowState.Maximized;
            PictureBox p_backForm_PictureBox = new PictureBox();
            p_backForm_PictureBox.Parent = p_backForm;
            p_backForm_PictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            p_backForm_PictureBox.Dock = DockStyle.Fill;
            p_backForm_PictureBox.Image = oldImage.InternalBitmap;
            p_backForm.Show();

            LayeredWithRegions layeredForm = new LayeredWithRegions();
            layeredForm.Bounds = p_backForm.Bounds;
            PictureBox pb = new PenPictureBox();
            pb.Parent = layeredForm;
            pb.SizeMode = PictureBoxSizeMode.Normal;
            int newWidth = 200;
            int newHeight = 300;
            // Centering example: a 1920x1080 layered form places the box at (860, 390).
            pb.Bounds = new Rectangle((layeredForm.Width - newWidth) / 2, (layeredForm.Height - newHeight) / 2, newWidth, newHeight);
            pb.Image = WinImage;
            layeredForm.TopMost = true;
            layeredForm.UpdateLayeredBitmap();

            layeredForm.Show();

            System.Windows.Forms.Timer aniTimer = new System.Windows.Forms.Timer();
            aniTimer.Tick += new EventHandler(AniTimer_Tick);
            aniTimer.Interval = 3;
            Counter = 0;
            aniTimer.Start();

            
        }

        /// <summary>
        /// Reset to zero by AnimateWindow just before its timer starts.
        /// </summary>
        private static int Counter;
        private static void AniTimer_Tick(object sender, EventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Together with WinActive, PenIsConnected and a loaded image, these decide whether
        /// RefreshPenCursor shows the pen cursor.
        /// </summary>
        public static bool AppActive = true;
        public static bool WinActive = true;

        /// <summary>
        /// Any one condition failing hides the custom cursor. Otherwise the cursor is clipped to
        /// the form's bounds and its image follows the current mode.
        /// </summary>
        public static void RefreshPenCursor()
        {


            if (Common.PenIsConnected && AppActive && WinActive && Common.formInterface.MainImage != null)
            {
                PenCursor.ShowCursor();
                PenCursor.ClipRect = Common.formInterface.FormObject.Bounds;


                if (EraserMode == true)
                {
                    int newWidth = (int)EraserPen.Width;
                    if (EraserPen.Width == 1)
                    {
                        MessageBox.Show("Eraser Width is 1!");
                    }
                    // The eraser cursor is a square as wide as the eraser itself, so it shows the
                    // area one stroke will clear.
                    Bitmap cursorImage = new Bitmap(newWidth, newWidth);



                    using (Graphics g = Graphics.FromImage(cursorImage))
                    {
                        g.Clear(Color.White);
                        Pen pen = new Pen(Color.Black);
                        // The border is drawn at width-1 because a rectangle outline covers one
                        // pixel past its size, so this keeps the right and bottom edges inside the
                        // bitmap.
                        g.DrawRectangle(pen, new Rectangle(0, 0, newWidth-1, newWidth-1));
                    }

                    PenCursor.Image = cursorImage;
                    // Half-width offsets center the square on the pointer, e.g. width 12 gives
                    // (-6, -6).
                    PenCursor.Offset = new Point(-newWidth / 2, -newWidth / 2);
                }
                else
                {
                    PenCursor.Image = Properties.Resources.ballpen;
                    // Fixed offset for the ballpen image instead of the centered offset used for
                    // the eraser square.
                    PenCursor.Offset = new Point(-2, -15);
                }
            }
            else
            {
                PenCursor.HideCursor();
            }
        }




    }
}
