using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using Pegasus.Library;
using System.IO;
using System.ComponentModel;

namespace PhotoSketcher
{
    public partial class MainForm : LayeredWithRegions
    {
        private System.ComponentModel.IContainer components;
        private PenPictureBox btnRedo;
        private PenPictureBox MainPictureBox;
        private Pegasus.Components.PegasusPen pegasusPen1;
        private PenPictureBox btnOpen;
        private PenPictureBox btnClose;
        private PenPictureBox btnSave;
        private PenPictureBox btnPallete;
        private PenPictureBox btnUndo;
        private PenPictureBox TopLeftBox;
        private PenPictureBox TopBox;
        private PenPictureBox BottomLeftBox;
        private PenPictureBox BottomRightBox;
        private PenPictureBox TopRightBox;
        private PenPictureBox RightBox;
        private PenPictureBox BottomBox;
        private PenPictureBox LeftBox;
        private PenPictureBox LedPictureBox;
        private System.Windows.Forms.ToolTip ToolTips;
        private PenPictureBox btnEraser;
        private PenPictureBox btnSendToMail;
        private PenPictureBox btnPen;
        private PenPictureBox TopSideLeftBox;
        private PenPictureBox TopSideRightBox;
        private PenPictureBox BottomSideRightBox;
        private PenPictureBox BottomSideLeftBox;
        private PenPictureBox btnUploadToFacebook;
        private PenPictureBox btnUploadToFlickr;
        private System.Windows.Forms.Label lblFlickrSignOut;
        private System.Windows.Forms.Label lblFacebookSignOut;
        private System.Windows.Forms.Label lblFacebookUser;
        private System.Windows.Forms.Label lblFlickrUser;
        private System.ComponentModel.BackgroundWorker FacebookPostWorker;
        private System.ComponentModel.BackgroundWorker FlickrPostWorker;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Layout

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.btnRedo = new PhotoSketcher.PenPictureBox();
            this.MainPictureBox = new PhotoSketcher.PenPictureBox();
            this.btnOpen = new PhotoSketcher.PenPictureBox();
            this.btnClose = new PhotoSketcher.PenPictureBox();
            this.btnSave = new PhotoSketcher.PenPictureBox();
            
            this.btnPallete = new PhotoSketcher.PenPictureBox();
            this.btnUndo = new PhotoSketcher.PenPictureBox();
                
            this.TopLeftBox = new PhotoSketcher.PenPictureBox();
            this.TopBox = new PhotoSketcher.PenPictureBox();
            this.BottomLeftBox = new PhotoSketcher.PenPictureBox();
            this.BottomRightBox = new PhotoSketcher.PenPictureBox();
            this.TopRightBox = new PhotoSketcher.PenPictureBox();
            this.RightBox = new PhotoSketcher.PenPictureBox();
            this.BottomBox = new PhotoSketcher.PenPictureBox();
            this.LeftBox = new PhotoSketcher.PenPictureBox();
            this.LedPictureBox = new PhotoSketcher.PenPictureBox();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.btnEraser = new PhotoSketcher.PenPictureBox();
            this.btnSendToMail = new PhotoSketcher.PenPictureBox();
            this.btnPen = new PhotoSketcher.PenPictureBox();
            this.btnUploadToFacebook = new PhotoSketcher.PenPictureBox();
            this.btnUploadToFlickr = new PhotoSketcher.PenPictureBox();
            this.TopSideLeftBox = new PhotoSketcher.PenPictureBox();
            this.TopSideRightBox = new PhotoSketcher.PenPictureBox();
            this.BottomSideRightBox = new PhotoSketcher.PenPictureBox();
            this.BottomSideLeftBox = new PhotoSketcher.PenPictureBox();
            this.lblFlickrSignOut = new System.Windows.Forms.Label();
            this.lblFacebookSignOut = new System.Windows.Forms.Label();
            this.lblFacebookUser = new System.Windows.Forms.Label();
            this.lblFlickrUser = new System.Windows.Forms.Label();
            this.FacebookPostWorker = new System.ComponentModel.BackgroundWorker();
            this.FlickrPostWorker = new System.ComponentModel.BackgroundWorker();
            this.pegasusPen1 = new Pegasus.Components.PegasusPen(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.btnRedo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPallete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnUndo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopLeftBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomLeftBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomRightBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopRightBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LeftBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LedPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEraser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSendToMail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnUploadToFacebook)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnUploadToFlickr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopSideLeftBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopSideRightBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomSideRightBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomSideLeftBox)).BeginInit();
            this.SuspendLayout();
            //
            // btnRedo
            //
            this.btnRedo.BackColor = System.Drawing.Color.Transparent;
            this.btnRedo.Checked = false;
            this.btnRedo.DownState = false;
            this.btnRedo.Effects.ClickEffect = false;
            this.btnRedo.Effects.TwoStateButton = false;
            this.btnRedo.Image = ((System.Drawing.Image)(resources.GetObject("btnRedo.Image")));
            this.btnRedo.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnRedo.ImageDisabled")));
            this.btnRedo.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnRedo.ImageDown")));
            this.btnRedo.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnRedo.ImageHover")));
            this.btnRedo.ImageLeave = null;
            this.btnRedo.Location = new System.Drawing.Point(280, 348);
            this.btnRedo.Name = "btnRedo";
            this.btnRedo.Size = new System.Drawing.Size(109, 60);
            this.btnRedo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnRedo.TabIndex = 5;
            this.btnRedo.TabStop = false;
            this.ToolTips.SetToolTip(this.btnRedo, "Redo.");
            this.btnRedo.Click += new System.EventHandler(this.btnRedo_Click);
            //
            // MainPictureBox
            //
            this.MainPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.MainPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.MainPictureBox.Checked = false;
            this.MainPictureBox.DownState = false;
            this.MainPictureBox.Effects.ClickEffect = false;
            this.MainPictureBox.Effects.TwoStateButton = false;
            this.MainPictureBox.ImageDisabled = null;
            this.MainPictureBox.ImageDown = null;
            this.MainPictureBox.ImageHover = null;
            this.MainPictureBox.ImageLeave = null;
            this.MainPictureBox.Location = new System.Drawing.Point(165, 75);
            this.MainPictureBox.MouseResponse = false;
            this.MainPictureBox.Name = "MainPictureBox";
            this.MainPictureBox.Size = new System.Drawing.Size(759, 356);
            this.MainPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.MainPictureBox.TabIndex = 6;
            this.MainPictureBox.TabStop = false;
            //
            // btnOpen
            //
            this.btnOpen.BackColor = System.Drawing.Color.Transparent;
            this.btnOpen.Checked = false;
            this.btnOpen.DownState = false;
            this.btnOpen.Effects.ClickEffect = false;
            this.btnOpen.Effects.TwoStateButton = true;
            this.btnOpen.Image = ((System.Drawing.Image)(resources.GetObject("btnOpen.Image")));
            this.btnOpen.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnOpen.ImageDisabled")));
            this.btnOpen.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnOpen.ImageDown")));
            this.btnOpen.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnOpen.ImageHover")));
            this.btnOpen.ImageLeave = null;
            this.btnOpen.Location = new System.Drawing.Point(2, 0);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(140, 130);
            this.btnOpen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnOpen.TabIndex = 7;
            this.btnOpen.TabStop = false;
            this.ToolTips.SetToolTip(this.btnOpen, "Click to open Image File actions... ");
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);

            //
            // btnClose
            //
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.Checked = false;
            this.btnClose.DownState = false;
            this.btnClose.Effects.ClickEffect = false;
            this.btnClose.Effects.TwoStateButton = false;
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageDisabled = null;
            this.btnClose.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnClose.ImageDown")));
            this.btnClose.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnClose.ImageHover")));
            this.btnClose.ImageLeave = null;
            this.btnClose.Location = new System.Drawing.Point(878, 2);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(64, 63);
            this.btnClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnClose.TabIndex = 8;
            this.btnClose.TabStop = false;
            this.ToolTips.SetToolTip(this.btnClose, "Close");
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            //
            // btnSave
            //
            this.btnSave.BackColor = System.Drawing.Color.Transparent;
            this.btnSave.Checked = false;
            this.btnSave.DownState = false;
            this.btnSave.Effects.ClickEffect = false;
            this.btnSave.Effects.TwoStateButton = false;
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageDisabled")));
            this.btnSave.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageDown")));
            this.btnSave.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnSave.ImageHover")));
            this.btnSave.ImageLeave = null;
            this.btnSave.Location = new System.Drawing.Point(2, 136);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(140, 133);
            this.btnSave.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnSave.TabIndex = 9;
            this.btnSave.TabStop = false;
            this.ToolTips.SetToolTip(this.btnSave, "Change global settings, and show Help...");
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);

            //
            // btnPallete
            //
            this.btnPallete.BackColor = System.Drawing.Color.Transparent;
            this.btnPallete.Checked = false;
            this.btnPallete.DownState = false;
            this.btnPallete.Effects.ClickEffect = false;
            this.btnPallete.Effects.TwoStateButton = false;
            this.btnPallete.Image = ((System.Drawing.Image)(resources.GetObject("btnPallete.Image")));
            this.btnPallete.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnPallete.ImageDisabled")));
            this.btnPallete.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnPallete.ImageDown")));
            this.btnPallete.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnPallete.ImageHover")));
            this.btnPallete.ImageLeave = null;
            this.btnPallete.Location = new System.Drawing.Point(832, 121);
            this.btnPallete.Name = "btnPallete";
            this.btnPallete.Size = new System.Drawing.Size(140, 133);
            this.btnPallete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnPallete.TabIndex = 10;
            this.btnPallete.TabStop = false;
            this.ToolTips.SetToolTip(this.btnPallete, "Change Pen Width and Color...");
            this.btnPallete.Click += new System.EventHandler(this.btnPallete_Click);
            //
            // btnUndo
            //
            this.btnUndo.BackColor = System.Drawing.Color.Transparent;
            this.btnUndo.Checked = false;
            this.btnUndo.DownState = false;
            this.btnUndo.Effects.ClickEffect = false;
            this.btnUndo.Effects.TwoStateButton = false;
            this.btnUndo.Image = ((System.Drawing.Image)(resources.GetObject("btnUndo.Image")));
            this.btnUndo.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnUndo.ImageDisabled")));
            this.btnUndo.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnUndo.ImageDown")));
            this.btnUndo.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnUndo.ImageHover")));
            this.btnUndo.ImageLeave = null;
            this.btnUndo.Location = new System.Drawing.Point(388, 348);
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(109, 60);
            this.btnUndo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnUndo.TabIndex = 11;
            this.btnUndo.TabStop = false;
            this.ToolTips.SetToolTip(this.btnUndo, "Undo.");
            this.btnUndo.Click += new System.EventHandler(this.btnUndo_Click);


            
            //
            // TopLeftBox
            //
            this.TopLeftBox.BackColor = System.Drawing.Color.Transparent;
            this.TopLeftBox.Checked = false;
            this.TopLeftBox.DownState = false;
            this.TopLeftBox.Effects.ClickEffect = false;
            this.TopLeftBox.Effects.TwoStateButton = false;
            this.TopLeftBox.Image = ((System.Drawing.Image)(resources.GetObject("TopLeftBox.Image")));
            this.TopLeftBox.ImageDisabled = null;
            this.TopLeftBox.ImageDown = null;
            this.TopLeftBox.ImageHover = null;
            this.TopLeftBox.ImageLeave = null;
            this.TopLeftBox.Location = new System.Drawing.Point(148, 2);
            this.TopLeftBox.MouseResponse = false;
            this.TopLeftBox.Name = "TopLeftBox";
            this.TopLeftBox.Size = new System.Drawing.Size(160, 120);
            this.TopLeftBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.TopLeftBox.TabIndex = 12;
            this.TopLeftBox.TabStop = false;
            //
            // TopBox
            //
            this.TopBox.BackColor = System.Drawing.Color.Transparent;
            this.TopBox.Checked = false;
            this.TopBox.DownState = false;
            this.TopBox.Effects.ClickEffect = false;
            this.TopBox.Effects.TwoStateButton = false;
            this.TopBox.Image = ((System.Drawing.Image)(resources.GetObject("TopBox.Image")));
            this.TopBox.ImageDisabled = null;
            this.TopBox.ImageDown = null;
            this.TopBox.ImageHover = null;
            this.TopBox.ImageLeave = null;
            this.TopBox.Location = new System.Drawing.Point(408, 12);
            this.TopBox.MouseResponse = false;
            this.TopBox.Name = "TopBox";
            this.TopBox.Size = new System.Drawing.Size(178, 120);
            this.TopBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.TopBox.TabIndex = 19;
            this.TopBox.TabStop = false;
            //
            // BottomLeftBox
            //
            this.BottomLeftBox.BackColor = System.Drawing.Color.Transparent;
            this.BottomLeftBox.Checked = false;
            this.BottomLeftBox.DownState = false;
            this.BottomLeftBox.Effects.ClickEffect = false;
            this.BottomLeftBox.Effects.TwoStateButton = false;
            this.BottomLeftBox.Image = ((System.Drawing.Image)(resources.GetObject("BottomLeftBox.Image")));
            this.BottomLeftBox.ImageDisabled = null;
            this.BottomLeftBox.ImageDown = null;
            this.BottomLeftBox.ImageHover = null;
            this.BottomLeftBox.ImageLeave = null;
            this.BottomLeftBox.Location = new System.Drawing.Point(154, 190);
            this.BottomLeftBox.MouseResponse = false;
            this.BottomLeftBox.Name = "BottomLeftBox";
            this.BottomLeftBox.Size = new System.Drawing.Size(160, 120);
            this.BottomLeftBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.BottomLeftBox.TabIndex = 20;
            this.BottomLeftBox.TabStop = false;
            //
            // BottomRightBox
            //
            this.BottomRightBox.BackColor = System.Drawing.Color.Transparent;
            this.BottomRightBox.Checked = false;
            this.BottomRightBox.DownState = false;
            this.BottomRightBox.Effects.ClickEffect = false;
            this.BottomRightBox.Effects.TwoStateButton = false;
            this.BottomRightBox.Image = ((System.Drawing.Image)(resources.GetObject("BottomRightBox.Image")));
            this.BottomRightBox.ImageDisabled = null;
            this.BottomRightBox.ImageDown = null;
            this.BottomRightBox.ImageHover = null;
            this.BottomRightBox.ImageLeave = null;
            this.BottomRightBox.Location = new System.Drawing.Point(668, 159);
            this.BottomRightBox.MouseResponse = false;
            this.BottomRightBox.Name = "BottomRightBox";
            this.BottomRightBox.Size = new System.Drawing.Size(158, 120);
            this.BottomRightBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.BottomRightBox.TabIndex = 21;
            this.BottomRightBox.TabStop = false;
            //
            // TopRightBox
            //
            this.TopRightBox.BackColor = System.Drawing.Color.Transparent;
            this.TopRightBox.Checked = false;
            this.TopRightBox.DownState = false;
            this.TopRightBox.Effects.ClickEffect = false;
            this.TopRightBox.Effects.TwoStateButton = false;
            this.TopRightBox.Image = ((System.Drawing.Image)(resources.GetObject("TopRightBox.Image")));
            this.TopRightBox.ImageDisabled = null;
            this.TopRightBox.ImageDown = null;
            this.TopRightBox.ImageHover = null;
            this.TopRightBox.ImageLeave = null;
            this.TopRightBox.Location = new System.Drawing.Point(678, 12);
            this.TopRightBox.MouseResponse = false;
            this.TopRightBox.Name = "TopRightBox";
            this.TopRightBox.Size = new System.Drawing.Size(158, 120);
            this.TopRightBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.TopRightBox.TabIndex = 22;
            this.TopRightBox.TabStop = false;
            //
            // RightBox
            //
            this.RightBox.BackColor = System.Drawing.Color.Transparent;
            this.RightBox.Checked = false;
            this.RightBox.DownState = false;
            this.RightBox.Effects.ClickEffect = false;
            this.RightBox.Effects.TwoStateButton = false;
            this.RightBox.Image = ((System.Drawing.Image)(resources.GetObject("RightBox.Image")));
            this.RightBox.ImageDisabled = null;
            this.RightBox.ImageDown = null;
            this.RightBox.ImageHover = null;
            this.RightBox.ImageLeave = null;
            this.RightBox.InitialImage = ((System.Drawing.Image)(resources.GetObject("RightBox.InitialImage")));
            this.RightBox.Location = new System.Drawing.Point(725, 146);
            this.RightBox.MouseResponse = false;
            this.RightBox.Name = "RightBox";
            this.RightBox.Size = new System.Drawing.Size(101, 7);
            this.RightBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.RightBox.TabIndex = 23;
            this.RightBox.TabStop = false;
            //
            // BottomBox
            //
            this.BottomBox.BackColor = System.Drawing.Color.Transparent;
            this.BottomBox.Checked = false;
            this.BottomBox.DownState = false;
            this.BottomBox.Effects.ClickEffect = false;
            this.BottomBox.Effects.TwoStateButton = false;
            this.BottomBox.Image = ((System.Drawing.Image)(resources.GetObject("BottomBox.Image")));
            this.BottomBox.ImageDisabled = null;
            this.BottomBox.ImageDown = null;
            this.BottomBox.ImageHover = null;
            this.BottomBox.ImageLeave = null;
            this.BottomBox.Location = new System.Drawing.Point(345, 161);
            this.BottomBox.MouseResponse = false;
            this.BottomBox.Name = "BottomBox";
            this.BottomBox.Size = new System.Drawing.Size(292, 120);
            this.BottomBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.BottomBox.TabIndex = 24;
            this.BottomBox.TabStop = false;
            //
            // LeftBox
            //
            this.LeftBox.BackColor = System.Drawing.Color.Black;
            this.LeftBox.Checked = false;
            this.LeftBox.DownState = false;
            this.LeftBox.Effects.ClickEffect = false;
            this.LeftBox.Effects.TwoStateButton = false;
            this.LeftBox.Image = ((System.Drawing.Image)(resources.GetObject("LeftBox.Image")));
            this.LeftBox.ImageDisabled = null;
            this.LeftBox.ImageDown = null;
            this.LeftBox.ImageHover = null;
            this.LeftBox.ImageLeave = null;
            this.LeftBox.InitialImage = null;
            this.LeftBox.Location = new System.Drawing.Point(154, 128);
            this.LeftBox.MouseResponse = false;
            this.LeftBox.Name = "LeftBox";
            this.LeftBox.Size = new System.Drawing.Size(106, 27);
            this.LeftBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.LeftBox.TabIndex = 25;
            this.LeftBox.TabStop = false;
            //
            // LedPictureBox
            //
            this.LedPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.LedPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.LedPictureBox.Checked = false;
            this.LedPictureBox.DownState = false;
            this.LedPictureBox.Effects.ClickEffect = false;
            this.LedPictureBox.Effects.TwoStateButton = false;
            this.LedPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("LedPictureBox.Image")));
            this.LedPictureBox.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("LedPictureBox.ImageDisabled")));
            this.LedPictureBox.ImageDown = null;
            this.LedPictureBox.ImageHover = null;
            this.LedPictureBox.ImageLeave = null;
            this.LedPictureBox.Location = new System.Drawing.Point(435, 44);
            this.LedPictureBox.Name = "LedPictureBox";
            this.LedPictureBox.Size = new System.Drawing.Size(121, 25);
            this.LedPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.LedPictureBox.TabIndex = 26;
            this.LedPictureBox.TabStop = false;
            //
            // ToolTips
            //
            this.ToolTips.IsBalloon = true;
            this.ToolTips.ShowAlways = true;
            this.ToolTips.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.ToolTips.ToolTipTitle = "Photo Sketcher Tip";
            this.ToolTips.Popup += new System.Windows.Forms.PopupEventHandler(this.ToolTips_Popup);
            //
            // btnEraser
            //
            this.btnEraser.BackColor = System.Drawing.Color.Transparent;
            this.btnEraser.Checked = false;
            this.btnEraser.DownState = false;
            this.btnEraser.Effects.ClickEffect = false;
            this.btnEraser.Effects.TwoStateButton = false;
            this.btnEraser.Image = ((System.Drawing.Image)(resources.GetObject("btnEraser.Image")));
            this.btnEraser.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnEraser.ImageDisabled")));
            this.btnEraser.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnEraser.ImageDown")));
            this.btnEraser.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnEraser.ImageHover")));
            this.btnEraser.ImageLeave = null;
            this.btnEraser.Location = new System.Drawing.Point(882, 348);
            this.btnEraser.Name = "btnEraser";
            this.btnEraser.Size = new System.Drawing.Size(90, 73);
            this.btnEraser.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnEraser.TabIndex = 28;
            this.btnEraser.TabStop = false;
            this.ToolTips.SetToolTip(this.btnEraser, "Close");
            this.btnEraser.Click += new System.EventHandler(this.btnEraser_Click);
            //
            // btnSendToMail
            //
            this.btnSendToMail.BackColor = System.Drawing.Color.Transparent;
            this.btnSendToMail.Checked = false;
            this.btnSendToMail.DownState = false;
            this.btnSendToMail.Effects.ClickEffect = false;
            this.btnSendToMail.Effects.TwoStateButton = false;
            this.btnSendToMail.Image = ((System.Drawing.Image)(resources.GetObject("btnSendToMail.Image")));
            this.btnSendToMail.ImageDisabled = ((System.Drawing.Image)(resources.GetObject("btnSendToMail.ImageDisabled")));
            this.btnSendToMail.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnSendToMail.ImageDown")));
            this.btnSendToMail.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnSendToMail.ImageHover")));
            this.btnSendToMail.ImageLeave = null;
            this.btnSendToMail.Location = new System.Drawing.Point(2, 275);
            this.btnSendToMail.Name = "btnSendToMail";
            this.btnSendToMail.Size = new System.Drawing.Size(140, 133);
            this.btnSendToMail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnSendToMail.TabIndex = 29;
            this.btnSendToMail.TabStop = false;
            this.ToolTips.SetToolTip(this.btnSendToMail, "Change global settings, and show Help...");
            this.btnSendToMail.Click += new System.EventHandler(this.btnSendToMail_Click);
            //
            // btnPen
            //
            this.btnPen.BackColor = System.Drawing.Color.Transparent;
            this.btnPen.Checked = false;
            this.btnPen.DownState = false;
            this.btnPen.Effects.ClickEffect = false;
            this.btnPen.Effects.TwoStateButton = false;
            this.btnPen.Image = ((System.Drawing.Image)(resources.GetObject("btnPen.Image")));
            this.btnPen.ImageDisabled = null;
            this.btnPen.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnPen.ImageDown")));
            this.btnPen.ImageHover = ((System.Drawing.Image)(resources.GetObject("btnPen.ImageHover")));
            this.btnPen.ImageLeave = null;
            this.btnPen.Location = new System.Drawing.Point(786, 348);
            this.btnPen.Name = "btnPen";
            this.btnPen.Size = new System.Drawing.Size(90, 73);
            this.btnPen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnPen.TabIndex = 30;
            this.btnPen.TabStop = false;
            this.ToolTips.SetToolTip(this.btnPen, "Close");
            this.btnPen.Visible = false;
            this.btnPen.Click += new System.EventHandler(this.btnPen_Click);

            //
            // btnUploadToFacebook
            //
            this.btnUploadToFacebook.BackColor = System.Drawing.Color.Transparent;
            this.btnUploadToFacebook.Checked = false;
            this.btnUploadToFacebook.DownState = false;
            this.btnUploadToFacebook.Effects.ClickEffect = true;
            this.btnUploadToFacebook.Effects.TwoStateButton = false;
            this.btnUploadToFacebook.Image = ((System.Drawing.Image)(resources.GetObject("btnUploadToFacebook.Image")));
            this.btnUploadToFacebook.ImageDisabled = null;
            this.btnUploadToFacebook.ImageDown = null;
            this.btnUploadToFacebook.ImageHover = null;
            this.btnUploadToFacebook.ImageLeave = null;
            this.btnUploadToFacebook.Location = new System.Drawing.Point(25, 414);
            this.btnUploadToFacebook.Name = "btnUploadToFacebook";
            this.btnUploadToFacebook.Size = new System.Drawing.Size(42, 42);
            this.btnUploadToFacebook.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnUploadToFacebook.TabIndex = 35;
            this.btnUploadToFacebook.TabStop = false;
            this.ToolTips.SetToolTip(this.btnUploadToFacebook, "Upload the current image to Facebook...");
            this.btnUploadToFacebook.Click += new System.EventHandler(this.btnUploadToFacebook_Click);
            this.btnUploadToFacebook.MouseDown += new MouseEventHandler(this.btnUploadToFacebook_MouseDown);
            this.btnUploadToFacebook.MouseUp += new MouseEventHandler(this.btnUploadToFacebook_MouseUp);

            //
            // btnUploadToFlickr
            //
            this.btnUploadToFlickr.BackColor = System.Drawing.Color.Transparent;
            this.btnUploadToFlickr.Checked = false;
            this.btnUploadToFlickr.DownState = false;
            this.btnUploadToFlickr.Effects.ClickEffect = false;
            this.btnUploadToFlickr.Effects.TwoStateButton = false;
            this.btnUploadToFlickr.Image = ((System.Drawing.Image)(resources.GetObject("btnUploadToFlickr.Image")));
            this.btnUploadToFlickr.ImageDisabled = null;
            this.btnUploadToFlickr.ImageDown = ((System.Drawing.Image)(resources.GetObject("btnUploadToFlickr.ImageDown")));
            this.btnUploadToFlickr.ImageHover = null;
            this.btnUploadToFlickr.ImageLeave = null;
            this.btnUploadToFlickr.Location = new System.Drawing.Point(71, 414);
            this.btnUploadToFlickr.Name = "btnUploadToFlickr";
            this.btnUploadToFlickr.Size = new System.Drawing.Size(40, 40);
            this.btnUploadToFlickr.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnUploadToFlickr.TabIndex = 36;
            this.btnUploadToFlickr.TabStop = false;
            this.ToolTips.SetToolTip(this.btnUploadToFlickr, "Upload the current image to Flickr...");
            this.btnUploadToFlickr.Click += new System.EventHandler(this.btnUploadToFlickr_Click);

            //
            // TopSideLeftBox
            //
            this.TopSideLeftBox.BackColor = System.Drawing.Color.Transparent;
            this.TopSideLeftBox.Checked = false;
            this.TopSideLeftBox.DownState = false;
            this.TopSideLeftBox.Effects.ClickEffect = false;
            this.TopSideLeftBox.Effects.TwoStateButton = false;
            this.TopSideLeftBox.Image = ((System.Drawing.Image)(resources.GetObject("TopSideLeftBox.Image")));
            this.TopSideLeftBox.ImageDisabled = null;
            this.TopSideLeftBox.ImageDown = null;
            this.TopSideLeftBox.ImageHover = null;
            this.TopSideLeftBox.ImageLeave = null;
            this.TopSideLeftBox.InitialImage = null;
            this.TopSideLeftBox.Location = new System.Drawing.Point(320, 2);
            this.TopSideLeftBox.MouseResponse = false;
            this.TopSideLeftBox.Name = "TopSideLeftBox";
            this.TopSideLeftBox.Size = new System.Drawing.Size(10, 120);
            this.TopSideLeftBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.TopSideLeftBox.TabIndex = 31;
            this.TopSideLeftBox.TabStop = false;
            //
            // TopSideRightBox
            //
            this.TopSideRightBox.BackColor = System.Drawing.Color.Transparent;
            this.TopSideRightBox.Checked = false;
            this.TopSideRightBox.DownState = false;
            this.TopSideRightBox.Effects.ClickEffect = false;
            this.TopSideRightBox.Effects.TwoStateButton = false;
            this.TopSideRightBox.Image = ((System.Drawing.Image)(resources.GetObject("TopSideRightBox.Image")));
            this.TopSideRightBox.ImageDisabled = null;
            this.TopSideRightBox.ImageDown = null;
            this.TopSideRightBox.ImageHover = null;
            this.TopSideRightBox.ImageLeave = null;
            this.TopSideRightBox.InitialImage = null;
            this.TopSideRightBox.Location = new System.Drawing.Point(643, 12);
            this.TopSideRightBox.MouseResponse = false;
            this.TopSideRightBox.Name = "TopSideRightBox";
            this.TopSideRightBox.Size = new System.Drawing.Size(10, 120);
            this.TopSideRightBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.TopSideRightBox.TabIndex = 32;
            this.TopSideRightBox.TabStop = false;
            //
            // BottomSideRightBox
            //
            this.BottomSideRightBox.BackColor = System.Drawing.Color.Transparent;
            this.BottomSideRightBox.Checked = false;
            this.BottomSideRightBox.DownState = false;
            this.BottomSideRightBox.Effects.ClickEffect = false;
            this.BottomSideRightBox.Effects.TwoStateButton = false;
            this.BottomSideRightBox.Image = ((System.Drawing.Image)(resources.GetObject("BottomSideRightBox.Image")));
            this.BottomSideRightBox.ImageDisabled = null;
            this.BottomSideRightBox.ImageDown = null;
            this.BottomSideRightBox.ImageHover = null;
            this.BottomSideRightBox.ImageLeave = null;
            this.BottomSideRightBox.InitialImage = null;
            this.BottomSideRightBox.Location = new System.Drawing.Point(643, 159);
            this.BottomSideRightBox.MouseResponse = false;
            this.BottomSideRightBox.Name = "BottomSideRightBox";
            this.BottomSideRightBox.Size = new System.Drawing.Size(19, 120);
            this.BottomSideRightBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BottomSideRightBox.TabIndex = 33;
            this.BottomSideRightBox.TabStop = false;
            //
            // BottomSideLeftBox
            //
            this.BottomSideLeftBox.BackColor = System.Drawing.Color.Transparent;
            this.BottomSideLeftBox.Checked = false;
            this.BottomSideLeftBox.DownState = false;
            this.BottomSideLeftBox.Effects.ClickEffect = false;
            this.BottomSideLeftBox.Effects.TwoStateButton = false;
            this.BottomSideLeftBox.Image = ((System.Drawing.Image)(resources.GetObject("BottomSideLeftBox.Image")));
            this.BottomSideLeftBox.ImageDisabled = null;
            this.BottomSideLeftBox.ImageDown = null;
            this.BottomSideLeftBox.ImageHover = null;
            this.BottomSideLeftBox.ImageLeave = null;
            this.BottomSideLeftBox.InitialImage = null;
            this.BottomSideLeftBox.Location = new System.Drawing.Point(320, 161);
            this.BottomSideLeftBox.MouseResponse = false;
            this.BottomSideLeftBox.Name = "BottomSideLeftBox";
            this.BottomSideLeftBox.Size = new System.Drawing.Size(19, 120);
            this.BottomSideLeftBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.BottomSideLeftBox.TabIndex = 34;
            this.BottomSideLeftBox.TabStop = false;

            //
            // lblFlickrSignOut
            //
            this.lblFlickrSignOut.AutoSize = true;
            this.lblFlickrSignOut.Cursor = Cursors.Hand;
            this.lblFlickrSignOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblFlickrSignOut.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblFlickrSignOut.Location = new System.Drawing.Point(68, 476);
            this.lblFlickrSignOut.Name = "lblFlickrSignOut";
            this.lblFlickrSignOut.Size = new System.Drawing.Size(48, 13);
            this.lblFlickrSignOut.TabIndex = 37;
            this.lblFlickrSignOut.Text = "Sign Out";
            this.lblFlickrSignOut.Click += new EventHandler(this.FlickrSignOut_Click);

            //
            // lblFacebookSignOut
            //
            this.lblFacebookSignOut.AutoSize = true;
            this.lblFacebookSignOut.Cursor = Cursors.Hand;
            this.lblFacebookSignOut.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblFacebookSignOut.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblFacebookSignOut.Location = new System.Drawing.Point(19, 476);
            this.lblFacebookSignOut.Name = "lblFacebookSignOut";
            this.lblFacebookSignOut.Size = new System.Drawing.Size(48, 13);
            this.lblFacebookSignOut.TabIndex = 38;
            this.lblFacebookSignOut.Text = "Sign Out";
            this.lblFacebookSignOut.Click += new EventHandler(this.lblFacebookSignOut_Click);

            //
            // lblFacebookUser
            //
            this.lblFacebookUser.AutoSize = true;
            this.lblFacebookUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblFacebookUser.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblFacebookUser.Location = new System.Drawing.Point(19, 463);
            this.lblFacebookUser.Name = "lblFacebookUser";
            this.lblFacebookUser.Size = new System.Drawing.Size(77, 13);
            this.lblFacebookUser.TabIndex = 39;
            this.lblFacebookUser.Text = "FacebookUser";

            //
            // lblFlickrUser
            //
            this.lblFlickrUser.AutoSize = true;
            this.lblFlickrUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblFlickrUser.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblFlickrUser.Location = new System.Drawing.Point(68, 463);
            this.lblFlickrUser.Name = "lblFlickrUser";
            this.lblFlickrUser.Size = new System.Drawing.Size(54, 13);
            this.lblFlickrUser.TabIndex = 40;
            this.lblFlickrUser.Text = "FlickrUser";

            //
            // FacebookPostWorker
            //
            this.FacebookPostWorker.DoWork += new DoWorkEventHandler(this.FacebookPostWorker_DoWork);
            this.FacebookPostWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.FacebookPostWorker_RunWorkerCompleted);

            //
            // FlickrPostWorker
            //
            this.FlickrPostWorker.DoWork += new DoWorkEventHandler(this.FlickrPostWorker_DoWork);
            this.FlickrPostWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.FlickrPostWorker_RunWorkerCompleted);

            //
            // pegasusPen1
            //
            this.pegasusPen1.Enabled = false;
            this.pegasusPen1.InitialComPort = 16;
            this.pegasusPen1.Saved = false;
            this.pegasusPen1.OnPenDown += new Pegasus.Library.PenEventDelegate(this.pegasusPen1_OnPenDown);
            this.pegasusPen1.OnPenMove += new Pegasus.Library.PenEventDelegate(this.pegasusPen1_OnPenMove);
            this.pegasusPen1.OnPenUp += new Pegasus.Library.PenEventDelegate(this.pegasusPen1_OnPenUp);
            this.pegasusPen1.OnPenHover += new Pegasus.Library.PenEventDelegate(this.pegasusPen1_OnPenHover);
            this.pegasusPen1.OnConnect += new System.EventHandler(this.pegasusPen1_OnConnect);
            this.pegasusPen1.OnDisconnect += new System.EventHandler(this.pegasusPen1_OnDisconnect);
            this.pegasusPen1.OnPenButtonDown += new Pegasus.Library.PenButtonDelegate(this.pegasusPen1_OnPenButtonDown);

            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(988, 498);

            this.Controls.Add(this.lblFlickrUser);
            this.Controls.Add(this.lblFacebookUser);
            this.Controls.Add(this.lblFacebookSignOut);
            this.Controls.Add(this.lblFlickrSignOut);

            this.Controls.Add(this.btnUploadToFlickr);
            this.Controls.Add(this.btnUploadToFacebook);
            this.Controls.Add(this.btnPen);
            this.Controls.Add(this.btnPallete);
            this.Controls.Add(this.btnEraser);
            this.Controls.Add(this.MainPictureBox);
            this.Controls.Add(this.btnSendToMail);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.LeftBox);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.LedPictureBox);
            this.Controls.Add(this.btnUndo);
            this.Controls.Add(this.btnRedo);

            this.Controls.Add(this.BottomSideLeftBox);
            this.Controls.Add(this.BottomSideRightBox);
            this.Controls.Add(this.TopSideRightBox);
            this.Controls.Add(this.TopSideLeftBox);
            this.Controls.Add(this.BottomBox);
            this.Controls.Add(this.RightBox);
            this.Controls.Add(this.TopRightBox);
            this.Controls.Add(this.BottomRightBox);
            this.Controls.Add(this.BottomLeftBox);
            this.Controls.Add(this.TopBox);
            this.Controls.Add(this.TopLeftBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "z`";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Paint += new PaintEventHandler(MainForm_Paint);
            this.KeyDown += new KeyEventHandler(MainForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.btnRedo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPallete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnUndo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopLeftBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomLeftBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomRightBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopRightBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RightBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LeftBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LedPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnEraser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSendToMail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnPen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnUploadToFacebook)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnUploadToFlickr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopSideLeftBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TopSideRightBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomSideRightBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BottomSideLeftBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region InteropO

        public enum WM_SYSCOMMAND_WPARAM
        {
            SC_FIRST = 0xF000,
            SC_SIZE = 0xF000,
            SC_MOVE = 0xF010,
            SC_MINIMIZE = 0xF020,
            SC_MAXIMIZE = 0xF030,
            SC_NEXTWINDOW = 0xF040,
            SC_PREVWINDOW = 0xF050,
            SC_CLOSE = 0xF060,
            SC_VSCROLL = 0xF070,
            SC_HSCROLL = 0xF080,
            SC_MOUSEMENU = 0xF090,
            SC_KEYMENU = 0xF100,
            SC_ARRANGE = 0xF110,
            SC_RESTORE = 0xF120,
            SC_TASKLIST = 0xF130,
            SC_SCREENSAVE = 0xF140,
            SC_HOTKEY = 0xF150,
            SC_DEFAULT = 0xF160,
            SC_MONITORPOWER = 0xF170,
            SC_CONTEXTHELP = 0xF180,
            SC_SEPARATOR = 0xF00F
        }
        #endregion InteropO

    }
}
