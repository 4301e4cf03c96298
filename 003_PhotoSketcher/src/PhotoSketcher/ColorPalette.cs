/*
 * A pop-up palette form where the user picks the shared pen color and pen width that it reads from
 * and writes to Common. A color comes from one of six preset boxes or from the pixel clicked in
 * the penPictureBox1 image. A width comes from one of six width buttons whose Tag holds the
 * number. The arrow moves beside the chosen width button. Each pick calls UpdateLayeredBitmap so
 * the Paint handler redraws the current-color swatch and the width samples over the controls'
 * bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace PhotoSketcher
{
	public class ColorPalette : LayeredWithRegions
	{
		/// <summary>
		/// Indexed by pen width: slot 0 stays empty, so widths 1 to 6 index the matching WidthBox
		/// directly.
		/// </summary>
		PenPictureBox[] PenWidthButtons;

		private Color penColor=Color.Black;

		public Color PenColor
		{
			get {return penColor;}
			set
			{
				penColor=value;
				UpdateLayeredBitmap();
			}
		}

		private int penWidth=1;

		public int PenWidth
		{
			get {return penWidth;}
			// Accepts only 1 to 6, since it indexes PenWidthButtons; moves the arrow 2 pixels
			// below the chosen button's top, then redraws.
			set 
			{
				penWidth=value;
				PicBoxArrow.Top=PenWidthButtons[penWidth].Top+2;
				UpdateLayeredBitmap();
			}
		}


		private System.ComponentModel.Container components = null;
		private PenPictureBox penPictureBox1;
		private PenPictureBox penPictureBox2;
		private PenPictureBox btnClose;
		private PenPictureBox ColorBox1;
		private PenPictureBox ColorBox2;
		private PenPictureBox ColorBox3;
		private PenPictureBox ColorBox4;
		private PenPictureBox ColorBox5;
		private PenPictureBox ColorBox6;
		private PenPictureBox WidthBox1;
		private PenPictureBox WidthBox2;
		private PenPictureBox WidthBox3;
		private PenPictureBox WidthBox4;
		private PenPictureBox WidthBox5;
		private PenPictureBox WidthBox6;
		private PenPictureBox CurrentColorBox;
		private PenPictureBox PicBoxArrow;

		public ColorPalette()
		{
			InitializeComponent();
			// Filled after InitializeComponent creates the boxes and before PenWidth is set,
			// because the PenWidth setter reads this array.
			PenWidthButtons=new PenPictureBox[7];
			PenWidthButtons[1]=WidthBox1;
			PenWidthButtons[2]=WidthBox2;
			PenWidthButtons[3]=WidthBox3;
			PenWidthButtons[4]=WidthBox4;
			PenWidthButtons[5]=WidthBox5;
			PenWidthButtons[6]=WidthBox6;
			PenWidth=Common.PenWidth;
			// These replace the designer colors; ColorBox_Click hands the clicked box's BackColor
			// to Common.PenColor.
			ColorBox1.BackColor=Color.FromArgb(255,235,28,35);
			ColorBox2.BackColor=Color.FromArgb(255,169,215,39);
			ColorBox3.BackColor=Color.FromArgb(255,240,240,240);
			ColorBox4.BackColor=Color.FromArgb(255,248,82,197);
			ColorBox5.BackColor=Color.FromArgb(255,13,62,204);
			ColorBox6.BackColor=Color.FromArgb(255,31,31,31);
		}


		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorPalette));
			this.penPictureBox1 = new PhotoSketcher.PenPictureBox();
			this.penPictureBox2 = new PhotoSketcher.PenPictureBox();
			this.btnClose = new PhotoSketcher.PenPictureBox();
			this.ColorBox1 = new PhotoSketcher.PenPictureBox();
			this.ColorBox2 = new PhotoSketcher.PenPictureBox();
			this.ColorBox3 = new PhotoSketcher.PenPictureBox();
			this.ColorBox4 = new PhotoSketcher.PenPictureBox();
			this.ColorBox5 = new PhotoSketcher.PenPictureBox();
			this.ColorBox6 = new PhotoSketcher.PenPictureBox();
			this.WidthBox1 = new PhotoSketcher.PenPictureBox();
			this.WidthBox2 = new PhotoSketcher.PenPictureBox();
			this.WidthBox3 = new PhotoSketcher.PenPictureBox();
			this.WidthBox4 = new PhotoSketcher.PenPictureBox();
			this.WidthBox5 = new PhotoSketcher.PenPictureBox();
			this.WidthBox6 = new PhotoSketcher.PenPictureBox();
			this.CurrentColorBox = new PhotoSketcher.PenPictureBox();
			this.PicBoxArrow = new PhotoSketcher.PenPictureBox();
			((System.ComponentModel.ISupportInitialize)(this.penPictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.penPictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CurrentColorBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PicBoxArrow)).BeginInit();
			this.SuspendLayout();
			// 
			// penPictureBox1
			// 
			this.penPictureBox1.Checked = false;
			this.penPictureBox1.DownState = false;
			this.penPictureBox1.Effects.ClickEffect = false;
			this.penPictureBox1.Effects.TwoStateButton = false;
			this.penPictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("penPictureBox1.Image")));
			this.penPictureBox1.ImageDisabled = null;
			this.penPictureBox1.ImageDown = null;
			this.penPictureBox1.ImageHover = null;
			this.penPictureBox1.ImageLeave = null;
			this.penPictureBox1.Location = new System.Drawing.Point(202, 65);
			this.penPictureBox1.Name = "penPictureBox1";
			this.penPictureBox1.Size = new System.Drawing.Size(175, 187);
			this.penPictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.penPictureBox1.TabIndex = 0;
			this.penPictureBox1.TabStop = false;
			this.penPictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.penPictureBox1_MouseDown);
			// 
			// penPictureBox2
			// 
			this.penPictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.penPictureBox2.Checked = false;
			this.penPictureBox2.DownState = false;
			this.penPictureBox2.Effects.ClickEffect = false;
			this.penPictureBox2.Effects.TwoStateButton = false;
			this.penPictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("penPictureBox2.Image")));
			this.penPictureBox2.ImageDisabled = null;
			this.penPictureBox2.ImageDown = null;
			this.penPictureBox2.ImageHover = null;
			this.penPictureBox2.ImageLeave = null;
			this.penPictureBox2.Location = new System.Drawing.Point(12, 3);
			this.penPictureBox2.Name = "penPictureBox2";
			this.penPictureBox2.Size = new System.Drawing.Size(557, 356);
			this.penPictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.penPictureBox2.TabIndex = 1;
			this.penPictureBox2.TabStop = false;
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
			this.btnClose.Location = new System.Drawing.Point(508, 138);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(83, 82);
			this.btnClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.btnClose.TabIndex = 3;
			this.btnClose.TabStop = false;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// ColorBox1
			// 
			this.ColorBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
			this.ColorBox1.Checked = false;
			this.ColorBox1.DownState = false;
			this.ColorBox1.Effects.ClickEffect = true;
			this.ColorBox1.Effects.TwoStateButton = false;
			this.ColorBox1.Image = ((System.Drawing.Image)(resources.GetObject("ColorBox1.Image")));
			this.ColorBox1.ImageDisabled = null;
			this.ColorBox1.ImageDown = null;
			this.ColorBox1.ImageHover = null;
			this.ColorBox1.ImageLeave = null;
			this.ColorBox1.Location = new System.Drawing.Point(97, 68);
			this.ColorBox1.Name = "ColorBox1";
			this.ColorBox1.Size = new System.Drawing.Size(91, 33);
			this.ColorBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ColorBox1.TabIndex = 5;
			this.ColorBox1.TabStop = false;
			this.ColorBox1.Click += new System.EventHandler(this.ColorBox_Click);
			// 
			// ColorBox2
			// 
			this.ColorBox2.Checked = false;
			this.ColorBox2.DownState = false;
			this.ColorBox2.Effects.ClickEffect = true;
			this.ColorBox2.Effects.TwoStateButton = false;
			this.ColorBox2.Image = ((System.Drawing.Image)(resources.GetObject("ColorBox2.Image")));
			this.ColorBox2.ImageDisabled = null;
			this.ColorBox2.ImageDown = null;
			this.ColorBox2.ImageHover = null;
			this.ColorBox2.ImageLeave = null;
			this.ColorBox2.Location = new System.Drawing.Point(97, 103);
			this.ColorBox2.Name = "ColorBox2";
			this.ColorBox2.Size = new System.Drawing.Size(91, 33);
			this.ColorBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ColorBox2.TabIndex = 6;
			this.ColorBox2.TabStop = false;
			this.ColorBox2.Click += new System.EventHandler(this.ColorBox_Click);
			// 
			// ColorBox3
			// 
			this.ColorBox3.Checked = false;
			this.ColorBox3.DownState = false;
			this.ColorBox3.Effects.ClickEffect = true;
			this.ColorBox3.Effects.TwoStateButton = false;
			this.ColorBox3.Image = ((System.Drawing.Image)(resources.GetObject("ColorBox3.Image")));
			this.ColorBox3.ImageDisabled = null;
			this.ColorBox3.ImageDown = null;
			this.ColorBox3.ImageHover = null;
			this.ColorBox3.ImageLeave = null;
			this.ColorBox3.Location = new System.Drawing.Point(97, 138);
			this.ColorBox3.Name = "ColorBox3";
			this.ColorBox3.Size = new System.Drawing.Size(91, 33);
			this.ColorBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ColorBox3.TabIndex = 7;
			this.ColorBox3.TabStop = false;
			this.ColorBox3.Click += new System.EventHandler(this.ColorBox_Click);
			// 
			// ColorBox4
			// 
			this.ColorBox4.Checked = false;
			this.ColorBox4.DownState = false;
			this.ColorBox4.Effects.ClickEffect = true;
			this.ColorBox4.Effects.TwoStateButton = false;
			this.ColorBox4.Image = ((System.Drawing.Image)(resources.GetObject("ColorBox4.Image")));
			this.ColorBox4.ImageDisabled = null;
			this.ColorBox4.ImageDown = null;
			this.ColorBox4.ImageHover = null;
			this.ColorBox4.ImageLeave = null;
			this.ColorBox4.Location = new System.Drawing.Point(97, 173);
			this.ColorBox4.Name = "ColorBox4";
			this.ColorBox4.Size = new System.Drawing.Size(91, 33);
			this.ColorBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ColorBox4.TabIndex = 8;
			this.ColorBox4.TabStop = false;
			this.ColorBox4.Click += new System.EventHandler(this.ColorBox_Click);
			// 
			// ColorBox5
			// 
			this.ColorBox5.Checked = false;
			this.ColorBox5.DownState = false;
			this.ColorBox5.Effects.ClickEffect = true;
			this.ColorBox5.Effects.TwoStateButton = false;
			this.ColorBox5.Image = ((System.Drawing.Image)(resources.GetObject("ColorBox5.Image")));
			this.ColorBox5.ImageDisabled = null;
			this.ColorBox5.ImageDown = null;
			this.ColorBox5.ImageHover = null;
			this.ColorBox5.ImageLeave = null;
			this.ColorBox5.Location = new System.Drawing.Point(97, 208);
			this.ColorBox5.Name = "ColorBox5";
			this.ColorBox5.Size = new System.Drawing.Size(91, 33);
			this.ColorBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ColorBox5.TabIndex = 9;
			this.ColorBox5.TabStop = false;
			this.ColorBox5.Click += new System.EventHandler(this.ColorBox_Click);
			// 
			// ColorBox6
			// 
			this.ColorBox6.Checked = false;
			this.ColorBox6.DownState = false;
			this.ColorBox6.Effects.ClickEffect = true;
			this.ColorBox6.Effects.TwoStateButton = false;
			this.ColorBox6.Image = ((System.Drawing.Image)(resources.GetObject("ColorBox6.Image")));
			this.ColorBox6.ImageDisabled = null;
			this.ColorBox6.ImageDown = null;
			this.ColorBox6.ImageHover = null;
			this.ColorBox6.ImageLeave = null;
			this.ColorBox6.Location = new System.Drawing.Point(97, 243);
			this.ColorBox6.Name = "ColorBox6";
			this.ColorBox6.Size = new System.Drawing.Size(91, 33);
			this.ColorBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.ColorBox6.TabIndex = 10;
			this.ColorBox6.TabStop = false;
			this.ColorBox6.Click += new System.EventHandler(this.ColorBox_Click);
			// 
			// WidthBox1
			// 
			this.WidthBox1.BackColor = System.Drawing.Color.Transparent;
			this.WidthBox1.Checked = false;
			this.WidthBox1.DownState = false;
			this.WidthBox1.Effects.ClickEffect = true;
			this.WidthBox1.Effects.TwoStateButton = false;
			this.WidthBox1.Image = ((System.Drawing.Image)(resources.GetObject("WidthBox1.Image")));
			this.WidthBox1.ImageDisabled = null;
			this.WidthBox1.ImageDown = null;
			this.WidthBox1.ImageHover = null;
			this.WidthBox1.ImageLeave = ((System.Drawing.Image)(resources.GetObject("WidthBox1.ImageLeave")));
			this.WidthBox1.Location = new System.Drawing.Point(388, 68);
			this.WidthBox1.Name = "WidthBox1";
			this.WidthBox1.Size = new System.Drawing.Size(91, 33);
			this.WidthBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.WidthBox1.TabIndex = 11;
			this.WidthBox1.TabStop = false;
			this.WidthBox1.Tag = "1";
			this.WidthBox1.Click += new System.EventHandler(this.WidthBox_Click);
			// 
			// WidthBox2
			// 
			this.WidthBox2.BackColor = System.Drawing.Color.Transparent;
			this.WidthBox2.Checked = false;
			this.WidthBox2.DownState = false;
			this.WidthBox2.Effects.ClickEffect = true;
			this.WidthBox2.Effects.TwoStateButton = false;
			this.WidthBox2.Image = ((System.Drawing.Image)(resources.GetObject("WidthBox2.Image")));
			this.WidthBox2.ImageDisabled = null;
			this.WidthBox2.ImageDown = null;
			this.WidthBox2.ImageHover = null;
			this.WidthBox2.ImageLeave = null;
			this.WidthBox2.Location = new System.Drawing.Point(388, 103);
			this.WidthBox2.Name = "WidthBox2";
			this.WidthBox2.Size = new System.Drawing.Size(91, 33);
			this.WidthBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.WidthBox2.TabIndex = 12;
			this.WidthBox2.TabStop = false;
			this.WidthBox2.Tag = "2";
			this.WidthBox2.Click += new System.EventHandler(this.WidthBox_Click);
			// 
			// WidthBox3
			// 
			this.WidthBox3.BackColor = System.Drawing.Color.Transparent;
			this.WidthBox3.Checked = false;
			this.WidthBox3.DownState = false;
			this.WidthBox3.Effects.ClickEffect = true;
			this.WidthBox3.Effects.TwoStateButton = false;
			this.WidthBox3.Image = ((System.Drawing.Image)(resources.GetObject("WidthBox3.Image")));
			this.WidthBox3.ImageDisabled = null;
			this.WidthBox3.ImageDown = null;
			this.WidthBox3.ImageHover = null;
			this.WidthBox3.ImageLeave = null;
			this.WidthBox3.Location = new System.Drawing.Point(388, 138);
			this.WidthBox3.Name = "WidthBox3";
			this.WidthBox3.Size = new System.Drawing.Size(91, 33);
			this.WidthBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.WidthBox3.TabIndex = 13;
			this.WidthBox3.TabStop = false;
			this.WidthBox3.Tag = "3";
			this.WidthBox3.Click += new System.EventHandler(this.WidthBox_Click);
			// 
			// WidthBox4
			// 
			this.WidthBox4.BackColor = System.Drawing.Color.Transparent;
			this.WidthBox4.Checked = false;
			this.WidthBox4.DownState = false;
			this.WidthBox4.Effects.ClickEffect = true;
			this.WidthBox4.Effects.TwoStateButton = false;
			this.WidthBox4.Image = ((System.Drawing.Image)(resources.GetObject("WidthBox4.Image")));
			this.WidthBox4.ImageDisabled = null;
			this.WidthBox4.ImageDown = null;
			this.WidthBox4.ImageHover = null;
			this.WidthBox4.ImageLeave = null;
			this.WidthBox4.Location = new System.Drawing.Point(388, 173);
			this.WidthBox4.Name = "WidthBox4";
			this.WidthBox4.Size = new System.Drawing.Size(91, 33);
			this.WidthBox4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.WidthBox4.TabIndex = 14;
			this.WidthBox4.TabStop = false;
			this.WidthBox4.Tag = "4";
			this.WidthBox4.Click += new System.EventHandler(this.WidthBox_Click);
			// 
			// WidthBox5
			// 
			this.WidthBox5.BackColor = System.Drawing.Color.Transparent;
			this.WidthBox5.Checked = false;
			this.WidthBox5.DownState = false;
			this.WidthBox5.Effects.ClickEffect = true;
			this.WidthBox5.Effects.TwoStateButton = false;
			this.WidthBox5.Image = ((System.Drawing.Image)(resources.GetObject("WidthBox5.Image")));
			this.WidthBox5.ImageDisabled = null;
			this.WidthBox5.ImageDown = null;
			this.WidthBox5.ImageHover = null;
			this.WidthBox5.ImageLeave = null;
			this.WidthBox5.Location = new System.Drawing.Point(388, 208);
			this.WidthBox5.Name = "WidthBox5";
			this.WidthBox5.Size = new System.Drawing.Size(91, 33);
			this.WidthBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.WidthBox5.TabIndex = 15;
			this.WidthBox5.TabStop = false;
			this.WidthBox5.Tag = "5";
			this.WidthBox5.Click += new System.EventHandler(this.WidthBox_Click);
			// 
			// WidthBox6
			// 
			this.WidthBox6.BackColor = System.Drawing.Color.Transparent;
			this.WidthBox6.Checked = false;
			this.WidthBox6.DownState = false;
			this.WidthBox6.Effects.ClickEffect = true;
			this.WidthBox6.Effects.TwoStateButton = false;
			this.WidthBox6.Image = ((System.Drawing.Image)(resources.GetObject("WidthBox6.Image")));
			this.WidthBox6.ImageDisabled = null;
			this.WidthBox6.ImageDown = null;
			this.WidthBox6.ImageHover = null;
			this.WidthBox6.ImageLeave = null;
			this.WidthBox6.Location = new System.Drawing.Point(388, 243);
			this.WidthBox6.Name = "WidthBox6";
			this.WidthBox6.Size = new System.Drawing.Size(91, 33);
			this.WidthBox6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.WidthBox6.TabIndex = 16;
			this.WidthBox6.TabStop = false;
			this.WidthBox6.Tag = "6";
			this.WidthBox6.Click += new System.EventHandler(this.WidthBox_Click);
			// 
			// CurrentColorBox
			// 
			this.CurrentColorBox.Checked = false;
			this.CurrentColorBox.DownState = false;
			this.CurrentColorBox.Effects.ClickEffect = false;
			this.CurrentColorBox.Effects.TwoStateButton = false;
			this.CurrentColorBox.ImageDisabled = null;
			this.CurrentColorBox.ImageDown = null;
			this.CurrentColorBox.ImageHover = null;
			this.CurrentColorBox.ImageLeave = null;
			this.CurrentColorBox.Location = new System.Drawing.Point(202, 269);
			this.CurrentColorBox.Name = "CurrentColorBox";
			this.CurrentColorBox.Size = new System.Drawing.Size(175, 27);
			this.CurrentColorBox.TabIndex = 17;
			this.CurrentColorBox.TabStop = false;
			this.CurrentColorBox.Visible = false;
			// 
			// PicBoxArrow
			// 
			this.PicBoxArrow.BackColor = System.Drawing.Color.Transparent;
			this.PicBoxArrow.Checked = false;
			this.PicBoxArrow.DownState = false;
			this.PicBoxArrow.Effects.ClickEffect = true;
			this.PicBoxArrow.Effects.TwoStateButton = true;
			this.PicBoxArrow.Image = ((System.Drawing.Image)(resources.GetObject("PicBoxArrow.Image")));
			this.PicBoxArrow.ImageDisabled = null;
			this.PicBoxArrow.ImageDown = null;
			this.PicBoxArrow.ImageHover = null;
			this.PicBoxArrow.ImageLeave = ((System.Drawing.Image)(resources.GetObject("PicBoxArrow.ImageLeave")));
			this.PicBoxArrow.Location = new System.Drawing.Point(476, 70);
			this.PicBoxArrow.Name = "PicBoxArrow";
			this.PicBoxArrow.Size = new System.Drawing.Size(24, 24);
			this.PicBoxArrow.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.PicBoxArrow.TabIndex = 18;
			this.PicBoxArrow.TabStop = false;
			this.PicBoxArrow.Tag = "1";
			// 
			// ColorPalette
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(603, 365);
			this.Controls.Add(this.PicBoxArrow);
			this.Controls.Add(this.CurrentColorBox);
			this.Controls.Add(this.WidthBox6);
			this.Controls.Add(this.WidthBox5);
			this.Controls.Add(this.WidthBox4);
			this.Controls.Add(this.WidthBox3);
			this.Controls.Add(this.WidthBox2);
			this.Controls.Add(this.WidthBox1);
			this.Controls.Add(this.ColorBox6);
			this.Controls.Add(this.ColorBox5);
			this.Controls.Add(this.ColorBox4);
			this.Controls.Add(this.ColorBox3);
			this.Controls.Add(this.ColorBox2);
			this.Controls.Add(this.ColorBox1);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.penPictureBox1);
			this.Controls.Add(this.penPictureBox2);
			this.Name = "ColorPalette";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorPalette_Paint);
			this.Shown += new System.EventHandler(this.ColorPalette_Shown);
			((System.ComponentModel.ISupportInitialize)(this.penPictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.penPictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ColorBox6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.WidthBox6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CurrentColorBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PicBoxArrow)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void penPictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// penPictureBox1 auto-sizes to its image, so the click point is also a pixel position
			// in the bitmap.
			Bitmap bmp=penPictureBox1.Image as Bitmap;
			Common.PenColor=bmp.GetPixel(e.X,e.Y);
			UpdateLayeredBitmap();
		}


		private void ColorPalette_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// CurrentColorBox is hidden, so only its bounds are used, as the area of the swatch
			// painted in the current pen color.
			DrawPic(e.Graphics,CurrentColorBox,Common.PenColor);
			DrawPenWidth(e.Graphics,WidthBox1,1);
			DrawPenWidth(e.Graphics,WidthBox2,2);
			DrawPenWidth(e.Graphics,WidthBox3,3);
			DrawPenWidth(e.Graphics,WidthBox4,4);
			DrawPenWidth(e.Graphics,WidthBox5,5);
			DrawPenWidth(e.Graphics,WidthBox6,6);
		}

		private void DrawPic(Graphics g, PenPictureBox pic,Color Color1)
		{	
			int Delta2=40;
			// Lightens each channel by 40, capped at 255, for the far end of the gradient:
			// (235,28,35) gives (255,68,75).
			Color Color2=Color.FromArgb(255,Math.Min(Color1.R+Delta2,255),Math.Min(Color1.G+Delta2,255),Math.Min(Color1.B+Delta2,255));
			LinearGradientBrush brush=new LinearGradientBrush(new Point(pic.Left,pic.Top), new Point(pic.Right,pic.Bottom),Color1,Color2);
			GraphicsPath gp=RoundedRectangle.Create(pic.Bounds,14);
			g.FillPath(brush,gp);
			brush.Dispose();
			gp.Dispose();
		}


		/// <summary>
		/// Draws a black sample line of the given width across the middle of the button, 18 pixels
		/// in from each side. While the button is pressed, the line shifts 3 pixels right and down.
		/// For WidthBox1 at (388,68), 91 by 33, the line runs from x 406 to 461 at y 84.
		/// </summary>
		private void DrawPenWidth(Graphics g, PenPictureBox pic,int PenWidth)
		{
			Pen pen=new Pen(Color.Black);
			int offset=0;
			if (pic.DownState) offset=3;
			pen.Width=PenWidth;
			int top=pic.Top+pic.Height/2+offset;
			g.DrawLine(pen,new Point(pic.Left+18+offset,top),new Point(pic.Right-18+offset,top));
			pen.Dispose();
		}

		private void ColorBox_Click(object sender, System.EventArgs e)
		{
			PenPictureBox pic=sender as PenPictureBox;
			Common.PenColor=pic.BackColor;			
			UpdateLayeredBitmap();
		}

		private void WidthBox_Click(object sender, System.EventArgs e)
		{
			PenPictureBox pic=sender as PenPictureBox;
			// Setting PenWidth moves the arrow first; then the width is stored in Common for the
			// rest of the program.
			PenWidth=Convert.ToInt32(pic.Tag);
			Common.PenWidth=PenWidth;
		}

		private void ColorPalette_Shown(object sender, System.EventArgs e)
		{
			// Runs once the form is visible, so the pen cursor is rebuilt with the palette marked
			// active.
			Common.WinActive=true;
			Common.RefreshPenCursor();
		}
	}
}
