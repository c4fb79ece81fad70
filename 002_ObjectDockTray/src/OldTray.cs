/*
 * Builds a fixed test layout: skinned tiles, one tile holding a DWM thumbnail and a label, and an
 * added ShortcutItem that shows a message box when clicked. The form is centered on the primary
 * screen and fades in from zero opacity. On load the thumbnail is bound to a fixed window handle.
 * Moving the mouse into and out of that tile switches Aero Peek on and off, and clicking the tile
 * hides it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObjectDockTray.Controls;
using Jalmetro.Common.RenderPanels;

namespace ObjectDockTray
{
	public class OldTray : RenderedLayer
	{

		private ObjectDockTray.Helpers.DWMThumbnail dwmThumbnail1;
		private Jalmetro.Common.RenderPanels.SkinControl skinControl2;
		private Jalmetro.Common.RenderPanels.SkinControl skinControl4;
		private System.Windows.Forms.Label label1;
		private Jalmetro.Common.RenderPanels.SkinControl skinControl3;
		private Jalmetro.Common.RenderPanels.SkinControl skinControl1;
		private Jalmetro.Common.RenderPanels.SkinControl skinControl5;
		private Jalmetro.Common.RenderPanels.SkinControl skinControl6;
		private System.Windows.Forms.Label label2;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.skinControl2 = new Jalmetro.Common.RenderPanels.SkinControl();
			this.skinControl4 = new Jalmetro.Common.RenderPanels.SkinControl();
			this.dwmThumbnail1 = new ObjectDockTray.Helpers.DWMThumbnail();
			this.label1 = new System.Windows.Forms.Label();
			this.skinControl3 = new Jalmetro.Common.RenderPanels.SkinControl();
			this.skinControl1 = new Jalmetro.Common.RenderPanels.SkinControl();
			this.skinControl5 = new Jalmetro.Common.RenderPanels.SkinControl();
			this.skinControl6 = new Jalmetro.Common.RenderPanels.SkinControl();
			this.label2 = new System.Windows.Forms.Label();
			this.skinControl4.SuspendLayout();
			this.SuspendLayout();
			// 
			// skinControl2
			// 
			this.skinControl2.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
			this.skinControl2.BackColor = System.Drawing.Color.Transparent;
			this.skinControl2.FadeBetweenStates = true;
			this.skinControl2.Location = new System.Drawing.Point(278, 110);
			this.skinControl2.Margin = new System.Windows.Forms.Padding(0);
			this.skinControl2.Name = "skinControl2";
			this.skinControl2.OmitCenterColor = System.Drawing.Color.Transparent;
			this.skinControl2.Opacity = 1;
			this.skinControl2.OpenSkinFolder = "";
			this.skinControl2.Size = new System.Drawing.Size(151, 125);
			this.skinControl2.Skin = "GlassTile";
			this.skinControl2.SkinMargins = new System.Windows.Forms.Padding(22, 22, 30, 30);
			this.skinControl2.SkinOutterMargins = new System.Windows.Forms.Padding(13, 12, 18, 19);
			this.skinControl2.TabIndex = 7;
			this.skinControl2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.skinControl2.TransparentBackground = true;
			// 
			// skinControl4
			// 
			this.skinControl4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.skinControl4.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
			this.skinControl4.BackColor = System.Drawing.Color.Transparent;
			this.skinControl4.Controls.Add(this.dwmThumbnail1);
			this.skinControl4.Controls.Add(this.label1);
			this.skinControl4.FadeBetweenStates = true;
			this.skinControl4.Location = new System.Drawing.Point(16, 130);
			this.skinControl4.Margin = new System.Windows.Forms.Padding(0);
			this.skinControl4.Name = "skinControl4";
			this.skinControl4.OmitCenterColor = System.Drawing.Color.Transparent;
			this.skinControl4.Opacity = 1;
			this.skinControl4.OpenSkinFolder = "";
			this.skinControl4.Size = new System.Drawing.Size(259, 106);
			this.skinControl4.Skin = "AniTile";
			this.skinControl4.SkinMargins = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.skinControl4.SkinOutterMargins = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.skinControl4.TabIndex = 5;
			this.skinControl4.Text = "skinControl1";
			this.skinControl4.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.skinControl4.TransparentBackground = true;
			this.skinControl4.Load += new System.EventHandler(this.skinControl4_Load);
			this.skinControl4.MouseLeave += new System.EventHandler(this.skinControl4_MouseLeave);
			this.skinControl4.Click += new System.EventHandler(this.skinControl4_Click);
			this.skinControl4.MouseHover += new System.EventHandler(this.skinControl4_MouseHover);
			this.skinControl4.DragEnter += new System.Windows.Forms.DragEventHandler(this.skinControl4_DragEnter);
			this.skinControl4.MouseEnter += new System.EventHandler(this.skinControl4_MouseEnter);
			// 
			// dwmThumbnail1
			// 
			this.dwmThumbnail1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dwmThumbnail1.Location = new System.Drawing.Point(0, 0);
			this.dwmThumbnail1.Name = "dwmThumbnail1";
			this.dwmThumbnail1.Padding = new System.Windows.Forms.Padding(4);
			this.dwmThumbnail1.Size = new System.Drawing.Size(259, 106);
			this.dwmThumbnail1.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(-132, 86);
			this.label1.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(294, 86);
			this.label1.TabIndex = 3;
			this.label1.Text = "label 1 just a test of how this works";
			this.label1.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// skinControl3
			// 
			this.skinControl3.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
			this.skinControl3.BackColor = System.Drawing.Color.Transparent;
			this.skinControl3.FadeBetweenStates = true;
			this.skinControl3.Location = new System.Drawing.Point(180, 4);
			this.skinControl3.Margin = new System.Windows.Forms.Padding(0);
			this.skinControl3.Name = "skinControl3";
			this.skinControl3.OmitCenterColor = System.Drawing.Color.Transparent;
			this.skinControl3.Opacity = 1;
			this.skinControl3.OpenSkinFolder = "";
			this.skinControl3.Size = new System.Drawing.Size(137, 86);
			this.skinControl3.Skin = "AniTile";
			this.skinControl3.SkinMargins = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.skinControl3.SkinOutterMargins = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.skinControl3.TabIndex = 4;
			this.skinControl3.Text = "skinControl1";
			this.skinControl3.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.skinControl3.TransparentBackground = true;
			// 
			// skinControl1
			// 
			this.skinControl1.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
			this.skinControl1.BackColor = System.Drawing.Color.Transparent;
			this.skinControl1.FadeBetweenStates = true;
			this.skinControl1.Location = new System.Drawing.Point(16, 4);
			this.skinControl1.Margin = new System.Windows.Forms.Padding(0);
			this.skinControl1.Name = "skinControl1";
			this.skinControl1.OmitCenterColor = System.Drawing.Color.Transparent;
			this.skinControl1.Opacity = 1;
			this.skinControl1.OpenSkinFolder = "";
			this.skinControl1.Size = new System.Drawing.Size(137, 86);
			this.skinControl1.Skin = "AniTile";
			this.skinControl1.SkinMargins = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.skinControl1.SkinOutterMargins = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.skinControl1.TabIndex = 3;
			this.skinControl1.Text = "skinControl1";
			this.skinControl1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.skinControl1.TransparentBackground = true;
			// 
			// skinControl5
			// 
			this.skinControl5.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
			this.skinControl5.BackColor = System.Drawing.Color.Transparent;
			this.skinControl5.FadeBetweenStates = true;
			this.skinControl5.Location = new System.Drawing.Point(294, 236);
			this.skinControl5.Margin = new System.Windows.Forms.Padding(0);
			this.skinControl5.Name = "skinControl5";
			this.skinControl5.OmitCenterColor = System.Drawing.Color.Transparent;
			this.skinControl5.Opacity = 1;
			this.skinControl5.OpenSkinFolder = "";
			this.skinControl5.Size = new System.Drawing.Size(80, 63);
			this.skinControl5.Skin = "GlassTile";
			this.skinControl5.SkinMargins = new System.Windows.Forms.Padding(22, 22, 30, 30);
			this.skinControl5.SkinOutterMargins = new System.Windows.Forms.Padding(13, 12, 18, 19);
			this.skinControl5.TabIndex = 7;
			this.skinControl5.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.skinControl5.TransparentBackground = true;
			// 
			// skinControl6
			// 
			this.skinControl6.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
			this.skinControl6.BackColor = System.Drawing.Color.Transparent;
			this.skinControl6.FadeBetweenStates = true;
			this.skinControl6.Location = new System.Drawing.Point(40, 101);
			this.skinControl6.Margin = new System.Windows.Forms.Padding(0);
			this.skinControl6.Name = "skinControl6";
			this.skinControl6.OmitCenterColor = System.Drawing.Color.Transparent;
			this.skinControl6.Opacity = 1;
			this.skinControl6.OpenSkinFolder = "";
			this.skinControl6.Size = new System.Drawing.Size(189, 92);
			this.skinControl6.Skin = "GlassTile";
			this.skinControl6.SkinMargins = new System.Windows.Forms.Padding(22, 22, 30, 30);
			this.skinControl6.SkinOutterMargins = new System.Windows.Forms.Padding(13, 12, 18, 19);
			this.skinControl6.TabIndex = 7;
			this.skinControl6.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.skinControl6.TransparentBackground = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(166, 327);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 17);
			this.label2.TabIndex = 8;
			this.label2.Text = "label2";
			// 
			// Tray
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(481, 408);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.skinControl6);
			this.Controls.Add(this.skinControl5);
			this.Controls.Add(this.skinControl2);
			this.Controls.Add(this.skinControl4);
			this.Controls.Add(this.skinControl3);
			this.Controls.Add(this.skinControl1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "Tray";
			this.Load += new System.EventHandler(this.Tray_Load);
			this.skinControl4.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Each timer tick adds one to both counters and wraps values above 255 to 0, so 255
		/// becomes 0 on the next tick.
		/// </summary>
		int i1 = 120;
		int i2 = 0;
		public OldTray()
		{
			InitializeComponent();
			var item = new ShortcutItem();
			item.Width = 100;
			item.Height = 200;
			item.Location = new Point(10, 10);
			item.Click += (object sender, EventArgs e) =>
				{
					MessageBox.Show("ok");
				};
			this.Controls.Add(item);

			Timer t= new Timer();
			t.Interval = 10;
			t.Tick += (object sender, EventArgs e) =>
				{
					i1 += 1;
					if (i1 > 255)
						i1 = 0;
					i2 += 1;
					if (i2 > 255)
						i2 = 0;
				};
			// Manual positioning makes the computed Left/Top take effect. For example, a 1920-wide
			// screen and a 481-wide form give Left = (1920 - 481) / 2 = 719.
			StartPosition= FormStartPosition.Manual;
			Left = (Screen.PrimaryScreen.Bounds.Width - Width)/2;
			Top = (Screen.PrimaryScreen.Bounds.Height - Height)/2;
			OpacityReal = 0;
			FadeIn();
		}

		private void Tray_Load(object sender, EventArgs e)
		{
			dwmThumbnail1.SetWindow((IntPtr)795142);
		}

		private void skinControl4_Load(object sender, EventArgs e)
		{

		}

		private void skinControl4_Click(object sender, EventArgs e)
		{
			// Hiding the tile also hides its child thumbnail and label.
			skinControl4.Visible = false;
		}

		private void skinControl4_DragEnter(object sender, DragEventArgs e)
		{

		}

		private void skinControl4_MouseEnter(object sender, EventArgs e)
		{
			// Aero Peek is on only while the pointer is inside the tile; MouseLeave switches it
			// off again.
			dwmThumbnail1.ActivateAeroPeek(true);
		}

		private void skinControl4_MouseLeave(object sender, EventArgs e)
		{
			dwmThumbnail1.ActivateAeroPeek(false);
		}

		private void skinControl4_MouseHover(object sender, EventArgs e)
		{
		}
	}
}
