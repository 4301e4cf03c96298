/*
 * A PictureBox that acts as an image button, swapping between a resting image, a hover image and a
 * pressed image as the mouse or a pen-driven caller moves over it, presses it and releases it.
 * Pressing goes through the DownState setter, which saves the resting image in ImageLeave the
 * first time any swap happens and puts it back on release. Every swap calls UpdateFormLayer so a
 * LayeredWithRegions parent form can refresh. The DoPen methods replay down, hover and up at
 * screen positions. A release over the control raises Click only if the press was registered
 * first.
 */
namespace PhotoSketcher
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class PenPictureBox : PictureBox
    {
        //The WM_NCHITTEST message is sent to a window when the cursor moves, or
        //when a mouse button is pressed or released. If the mouse is not captured,
        //the message is sent to the window beneath the cursor. Otherwise, the message
        //is sent to the window that has captured the mouse.
        private const int WM_NCHITTEST = 0x0084;

        /// <summary>
        /// Backing value for DownState; written only by its setter, which swaps images on each
        /// change.
        /// </summary>
        private bool downState;
        private Effects effects = new Effects();
        /// <summary>
        /// When false, hit tests outside the designer report the control as transparent, so mouse
        /// input passes to the window beneath it.
        /// </summary>
        private bool mouseResponce = true;
        /// <summary>
        /// Read by the DoPen methods; the Visible property only stores this flag and does not
        /// itself show or hide the window.
        /// </summary>
        private bool visible = true;

        public Image ImageDown { get; set; }

        public Image ImageHover { get; set; }

        public Image ImageDisabled { get; set; }

        public bool Checked { get; set; }

        /// <summary>
        /// 取得或設定控制項的效果。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Effects Effects
        {
            get { return this.effects; }
            set { this.effects = value; }
        }

        /// <summary>
        /// 取得或設定控制項是否會回應滑鼠事件。
        /// </summary>
        [DefaultValue(true)]
        public bool MouseResponse
        {
            get { return this.mouseResponce; }
            set { this.mouseResponce = value; }
        }

        /// <summary>
        /// 取得或設定控制項是否可見。
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        /// <summary>
        /// 取得或設定控制項的離開圖片。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Image ImageLeave { get; set; }

        /// <summary>
        /// 取得或設定控制項的按下狀態。
        /// </summary>
        public bool DownState
        {
            get { return this.downState; }
            set
            {
                // Acts only on a real change, so setting the same value twice neither re-saves nor
                // re-swaps images.
                if (this.downState != value)
                {
                    this.downState = value;

                    if (this.downState)
                    {
                        // With no image there is nothing to show pressed, but the state still
                        // becomes true.
                        if (this.Image != null)
                        {
                            if (this.ImageDown != null)
                            {
                                // ImageLeave is filled only while empty, so if the hover image was
                                // already swapped in, the saved resting image stays the original
                                // rather than the hover one.
                                if (this.ImageLeave == null)
                                {
                                    this.ImageLeave = this.Image;
                                }

                                this.Image = this.ImageDown;
                                this.UpdateFormLayer();
                            }
                            else if (this.Effects.ClickEffect)
                            {
                                if (this.ImageLeave == null)
                                {
                                    this.ImageLeave = this.Image;
                                }

                                // Without a dedicated pressed image, ClickEffect builds one from
                                // the current image, which may be the hover image at this point;
                                // with neither option set the image does not change.
                                this.Image = CreateDownStateImage(this.Image);
                                this.UpdateFormLayer();
                            }
                        }
                    }
                    else if (this.ImageLeave != null)
                    {
                        // Release puts back the saved resting image even if the pointer is still
                        // over the control.
                        this.Image = this.ImageLeave;
                        this.UpdateFormLayer();
                    }
                }
            }
        }

        #region Override Methods

        /// <summary>
        /// Windows Communication.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                if (!this.DesignMode && !this.MouseResponse)
                {
                    // -1 is HTTRANSPARENT, which makes Windows treat the control as transparent to
                    // hit testing and send the message to the window beneath it in the same
                    // thread.
                    m.Result = new IntPtr(-1);
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// 引發 MouseDown 事件。
        /// </summary>
        public void OnMouseDown(MouseEventArgs e)
        {
            // Forwards to the base handler only while enabled; DoPenDown calls this so a replayed
            // press runs the same MouseDown handlers as a real one.
            if (this.Enabled)
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// 引發 MouseUp 事件。
        /// </summary>
        public void OnMouseUp(MouseEventArgs e)
        {
            if (this.Enabled)
            {
                base.OnMouseUp(e);
            }

            // Without a parent form the release cannot be located, so neither Click nor the
            // DownState reset happens.
            Form form = this.ParentForm;

            if (form == null)
            {
                return;
            }

            // e.Location is client-relative, so it is converted to screen and then to form-client
            // coordinates to ask the form what lies under the release point.
            Point screenPos = this.PointToScreen(e.Location);

            // GetChildAtPoint looks only at the form's direct children, so this branch is taken
            // only when the control sits directly on the form and is the child found at that
            // point.
            if (form.GetChildAtPoint(form.PointToClient(screenPos)) == this)
            {
                if (this.DownState)
                {
                    // Click fires only when the press registered, so a press that began elsewhere
                    // and ended here does not click.
                    base.OnClick(e);
                }

                // Released first, so that re-raising enter brings back the hover image after it.
                if (!this.Effects.TwoStateButton)
                {
                    this.DownState = false;
                }
                this.OnMouseEnter(EventArgs.Empty);
            }
            else
            {
                // When the release is elsewhere, the leave path runs before the reset, so for an
                // ordinary button the resting image comes back and no Click fires.
                this.OnMouseLeave(EventArgs.Empty);

                if (!this.Effects.TwoStateButton)
                {
                    this.DownState = false;
                }
            }
        }

        /// <summary>
        /// 引發 MouseEnter 事件。
        /// </summary>
        public void OnMouseEnter(EventArgs e)
        {
            // Also called after a release over the control, so the hover image is applied again
            // once DownState has restored the resting image.
            if (this.Enabled)
            {
                base.OnMouseEnter(e);
            }
        }

        /// <summary>
        /// 引發 MouseLeave 事件。
        /// </summary>
        public void OnMouseLeave(EventArgs e)
        {
            if (this.Enabled)
            {
                base.OnMouseLeave(e);
            }
        }

        /// <summary>
        /// 引發 MouseClick 事件。
        /// </summary>
        public void OnMouseClick(MouseEventArgs e)
        {
            if (this.Enabled)
            {
                base.OnMouseClick(e);
            }
        }

        /// <summary>
        /// 進行控制項的初始化。
        /// </summary>
        protected override void OnCreateControl()
        {
            // In the designer the base initialisation is skipped and no handlers are attached, so
            // hovering or clicking there swaps no images.
            if (this.DesignMode)
            {
                return;
            }

            base.OnCreateControl();

            //MouseDown、MouseUp、MouseEnter 與 MouseLeave 事件是用來控制物件的 DownState 狀態。
            this.MouseDown += new MouseEventHandler(this.PenPictureBox_MouseDown);
            this.MouseUp += new MouseEventHandler(this.PenPictureBox_MouseUp);
            this.MouseEnter += new EventHandler(this.PenPictureBox_MouseEnter);
            this.MouseLeave += new EventHandler(this.PenPictureBox_MouseLeave);
        }

        /// <summary>
        /// 處理 MouseDown 事件，控制 DownState 狀態。
        /// </summary>
        private void PenPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            // A two-state button latches: OnMouseUp clears DownState only for ordinary buttons, so
            // once down it stays down until DownState is set to false from outside.
            if (this.Effects.TwoStateButton)
            {
                if (!this.DownState)
                {
                    this.DownState = true;
                }
            }
            else
            {
                this.DownState = true;
            }
        }

        #endregion

        #region Private Methods

        private Image CreateDownStateImage(Image SourceImage)
        {
            // Example: a 40×20 source gives a 43×23 bitmap with the source drawn at (3,3), so the
            // picture appears shifted 3 pixels right and down.
            Bitmap downStateImage = new Bitmap(SourceImage.Width + 3, SourceImage.Height + 3);

            using (Graphics graphics = Graphics.FromImage(downStateImage))
            {
                // Cleared to fully transparent so the 3-pixel margin at the top and left stays
                // see-through.
                graphics.Clear(Color.FromArgb(0, 0, 0, 0));
                graphics.DrawImage(SourceImage, new Rectangle(3, 3, SourceImage.Width, SourceImage.Height));
            }

            return downStateImage;
        }

        /// <summary>
        /// 處理 MouseUp 事件；沒動作。
        /// </summary>
        private void PenPictureBox_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 處理 MouseEnter 事件，換圖使之產生滑鼠浮動效果。
        /// </summary>
        private void PenPictureBox_MouseEnter(object sender, EventArgs e)
        {
            // Without a hover image, entering changes nothing.
            if (this.ImageHover != null)
            {
                if (this.ImageLeave == null)
                {
                    this.ImageLeave = this.Image;
                }

                this.Image = this.ImageHover;
                this.UpdateFormLayer();
            }
        }

        /// <summary>
        /// 處理 MouseLeave 事件，換圖使之產生滑鼠離開效果。
        /// </summary>
        private void PenPictureBox_MouseLeave(object sender, EventArgs e)
        {
            // A two-state button keeps its current image on leave, so a latched pressed image
            // stays visible after the pointer goes away.
            if (this.ImageLeave != null && !this.Effects.TwoStateButton)
            {
                this.Image = this.ImageLeave;
                this.UpdateFormLayer();
            }
        }

        #endregion

        #region FlashCode Methods

        /// <summary>
        /// 模擬 MouseDown 動作。
        /// </summary>
        public void DoPenDown(Point ScreenPos)
        {
            // Only Normal and AutoSize are accepted, the modes where the image sits unscaled at
            // the client origin; these are the same modes in which RegionHelper clips the control.
            if (this.Enabled && this.Visible &&
                (this.SizeMode == PictureBoxSizeMode.AutoSize || this.SizeMode == PictureBoxSizeMode.Normal))
            {
                Point p = this.PointToClient(ScreenPos);
                // Replays a single left-button press at the client point matching the given screen
                // position.
                this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        /// <summary>
        /// 模擬 MouseEnter 與 MouseLeave 動作。
        /// </summary>
        public void DoPenHover(bool Enter)
        {
            if (this.Enabled && this.Visible &&
                (this.SizeMode == PictureBoxSizeMode.AutoSize || this.SizeMode == PictureBoxSizeMode.Normal))
            {
                if (Enter)
                {
                    this.OnMouseEnter(EventArgs.Empty);
                }
                else
                {
                    this.OnMouseLeave(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 模擬 MouseUp 動作。
        /// </summary>
        public void DoPenUp(Point ScreenPos)
        {
            if (this.Enabled && this.Visible &&
                (this.SizeMode == PictureBoxSizeMode.AutoSize || this.SizeMode == PictureBoxSizeMode.Normal))
            {
                Point p = this.PointToClient(ScreenPos);
                // Passes MouseButtons.None; OnMouseUp decides click and release from DownState and
                // the release position, not from the button.
                this.OnMouseUp(new MouseEventArgs(MouseButtons.None, 1, p.X, p.Y, 0));
            }
        }

        private Form ParentForm
        {
            get { return GetParentForm(this); }
        }

        private Form GetParentForm(Control control)
        {
            // Walks up the parent chain recursively until it meets a Form, and returns null when
            // the control is not inside one.
            if (control.Parent == null)
            {
                return null;
            }

            if (control.Parent is Form)
            {
                return control.Parent as Form;
            }
            else
            {
                return GetParentForm(control.Parent);
            }
        }

        // cast the parent form to LayeredWithRegions and call UpdateLayeredBitmap.
        private void UpdateFormLayer()
        {
            Form form = this.ParentForm;

            // Every image swap in this class ends here; when the parent is not a
            // LayeredWithRegions form, nothing further is done.
            if (form != null && form is LayeredWithRegions)
            {
                (form as LayeredWithRegions).UpdateLayeredBitmap();
            }
        }

        #endregion
    }
}
