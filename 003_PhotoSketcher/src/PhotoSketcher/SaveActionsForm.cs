using System;
using System.Drawing;
using System.Windows.Forms;

namespace PhotoSketcher
{
    /// <summary>
    /// The save actions window: the caller shows the buttons that fit and places them; a tap on
    /// one sets Result and closes it. Closing it any other way is Cancel.
    /// </summary>
    public class SaveActionsForm : LayeredWithRegions
    {
        public enum ResultEnum { Open, Override, SaveCopy, UpdateCopy, Discard, Cancel }

        public ResultEnum Result = ResultEnum.Cancel;

        public PenPictureBox btnOpen;
        public PenPictureBox btnSaveCopy;
        public PenPictureBox btnUpdateCopy;
        public PenPictureBox btnDiscard;

        public SaveActionsForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 200);
            btnOpen = AddButton(ResultEnum.Open);
            btnSaveCopy = AddButton(ResultEnum.SaveCopy);
            btnUpdateCopy = AddButton(ResultEnum.UpdateCopy);
            btnDiscard = AddButton(ResultEnum.Discard);
        }

        private PenPictureBox AddButton(ResultEnum result)
        {
            PenPictureBox button = new PenPictureBox();
            button.Size = new Size(110, 60);
            button.BackColor = Color.LightGray;
            button.Visible = false;
            button.Click += delegate(object sender, EventArgs e) { Result = result; Close(); };
            Controls.Add(button);
            return button;
        }
    }
}
