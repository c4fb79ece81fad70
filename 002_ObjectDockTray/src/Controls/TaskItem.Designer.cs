namespace ObjectDockTray.Controls
{
    partial class TaskItem
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanel_MouseSeethrough1 = new Jalmetro.Common.RenderPanels.TableLayoutPanel_MouseSeethrough();
            this.panel_MouseSeethrough2 = new Jalmetro.Common.RenderPanels.Panel_MouseSeethrough();
            this.CloseWindowButton = new Jalmetro.Common.RenderPanels.SkinControl();
            this.panel_MouseSeethrough3 = new Jalmetro.Common.RenderPanels.Panel_MouseSeethrough();
            this.WindowTitle = new Jalmetro.Common.RenderPanels.Label_MouseSeethrough();
            this.ThumbnailContainer = new Jalmetro.Common.RenderPanels.Panel_MouseSeethrough();
            this.Thumbnail = new ObjectDockTray.Helpers.DWMThumbnail();
            this.ThumbnailButtonInnerBorder = new Jalmetro.Common.RenderPanels.SkinControl();
            this.panel_MouseSeethrough1 = new Jalmetro.Common.RenderPanels.Panel_MouseSeethrough();
            this.ThumbnailButton = new Jalmetro.Common.RenderPanels.SkinControl();
            this.tableLayoutPanel_MouseSeethrough1.SuspendLayout();
            this.panel_MouseSeethrough2.SuspendLayout();
            this.panel_MouseSeethrough3.SuspendLayout();
            this.ThumbnailContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Thumbnail)).BeginInit();
            this.Thumbnail.SuspendLayout();
            this.panel_MouseSeethrough1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel_MouseSeethrough1
            // 
            this.tableLayoutPanel_MouseSeethrough1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel_MouseSeethrough1.ColumnCount = 1;
            this.tableLayoutPanel_MouseSeethrough1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_MouseSeethrough1.Controls.Add(this.panel_MouseSeethrough2, 0, 0);
            this.tableLayoutPanel_MouseSeethrough1.Controls.Add(this.ThumbnailContainer, 0, 1);
            this.tableLayoutPanel_MouseSeethrough1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_MouseSeethrough1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_MouseSeethrough1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_MouseSeethrough1.Name = "tableLayoutPanel_MouseSeethrough1";
            this.tableLayoutPanel_MouseSeethrough1.RowCount = 2;
            this.tableLayoutPanel_MouseSeethrough1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel_MouseSeethrough1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_MouseSeethrough1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_MouseSeethrough1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_MouseSeethrough1.Size = new System.Drawing.Size(211, 150);
            this.tableLayoutPanel_MouseSeethrough1.TabIndex = 13;
            // 
            // panel_MouseSeethrough2
            // 
            this.panel_MouseSeethrough2.Controls.Add(this.CloseWindowButton);
            this.panel_MouseSeethrough2.Controls.Add(this.panel_MouseSeethrough3);
            this.panel_MouseSeethrough2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_MouseSeethrough2.Location = new System.Drawing.Point(0, 0);
            this.panel_MouseSeethrough2.Margin = new System.Windows.Forms.Padding(0);
            this.panel_MouseSeethrough2.Name = "panel_MouseSeethrough2";
            this.panel_MouseSeethrough2.Size = new System.Drawing.Size(211, 19);
            this.panel_MouseSeethrough2.TabIndex = 0;
            // 
            // CloseWindowButton
            // 
            this.CloseWindowButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseWindowButton.AutoSizeToSkin = true;
            this.CloseWindowButton.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
            this.CloseWindowButton.Location = new System.Drawing.Point(188, 4);
            this.CloseWindowButton.Margin = new System.Windows.Forms.Padding(0);
            this.CloseWindowButton.Name = "CloseWindowButton";
            this.CloseWindowButton.OmitCenterColor = System.Drawing.Color.Transparent;
            this.CloseWindowButton.Opacity = 1D;
            this.CloseWindowButton.OpenSkinFolder = "";
            this.CloseWindowButton.PassThroughMouseMessages = true;
            this.CloseWindowButton.Size = new System.Drawing.Size(14, 14);
            this.CloseWindowButton.Skin = "CloseButton";
            this.CloseWindowButton.SkinMargins = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.CloseWindowButton.SkinOutterMargins = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.CloseWindowButton.TabIndex = 0;
            this.CloseWindowButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.CloseWindowButton.Visible = false;
            this.CloseWindowButton.Click += new System.EventHandler(this.CloseWindowButton_Click);
            // 
            // panel_MouseSeethrough3
            // 
            this.panel_MouseSeethrough3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_MouseSeethrough3.Controls.Add(this.WindowTitle);
            this.panel_MouseSeethrough3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_MouseSeethrough3.Location = new System.Drawing.Point(0, 0);
            this.panel_MouseSeethrough3.Margin = new System.Windows.Forms.Padding(20, 2, 20, 0);
            this.panel_MouseSeethrough3.Name = "panel_MouseSeethrough3";
            this.panel_MouseSeethrough3.Padding = new System.Windows.Forms.Padding(12, 2, 12, 0);
            this.panel_MouseSeethrough3.Size = new System.Drawing.Size(211, 19);
            this.panel_MouseSeethrough3.TabIndex = 13;
            // 
            // WindowTitle
            // 
            this.WindowTitle.AutoEllipsis = true;
            this.WindowTitle.BackColor = System.Drawing.Color.Transparent;
            this.WindowTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WindowTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WindowTitle.ForeColor = System.Drawing.Color.White;
            this.WindowTitle.Location = new System.Drawing.Point(12, 2);
            this.WindowTitle.Margin = new System.Windows.Forms.Padding(0);
            this.WindowTitle.Name = "WindowTitle";
            this.WindowTitle.Size = new System.Drawing.Size(187, 17);
            this.WindowTitle.TabIndex = 12;
            this.WindowTitle.Text = "label2";
            this.WindowTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ThumbnailContainer
            // 
            this.ThumbnailContainer.Controls.Add(this.Thumbnail);
            this.ThumbnailContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ThumbnailContainer.Location = new System.Drawing.Point(4, 19);
            this.ThumbnailContainer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 4);
            this.ThumbnailContainer.Name = "ThumbnailContainer";
            this.ThumbnailContainer.Padding = new System.Windows.Forms.Padding(5, 8, 5, 8);
            this.ThumbnailContainer.Size = new System.Drawing.Size(203, 127);
            this.ThumbnailContainer.TabIndex = 11;
            // 
            // Thumbnail
            // 
            this.Thumbnail.Controls.Add(this.ThumbnailButtonInnerBorder);
            this.Thumbnail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Thumbnail.Location = new System.Drawing.Point(5, 8);
            this.Thumbnail.Margin = new System.Windows.Forms.Padding(7);
            this.Thumbnail.Name = "Thumbnail";
            this.Thumbnail.Size = new System.Drawing.Size(193, 111);
            this.Thumbnail.TabIndex = 12;
            this.Thumbnail.TabStop = false;
            this.Thumbnail.ThumbnailBoundsChanged += new System.EventHandler(this.Thumbnail_ThumbnailBoundsChanged);
            // 
            // ThumbnailButtonInnerBorder
            // 
            this.ThumbnailButtonInnerBorder.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
            this.ThumbnailButtonInnerBorder.BackColor = System.Drawing.Color.Transparent;
            this.ThumbnailButtonInnerBorder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ThumbnailButtonInnerBorder.FadeBetweenStates = true;
            this.ThumbnailButtonInnerBorder.Location = new System.Drawing.Point(0, 0);
            this.ThumbnailButtonInnerBorder.Margin = new System.Windows.Forms.Padding(0);
            this.ThumbnailButtonInnerBorder.Name = "ThumbnailButtonInnerBorder";
            this.ThumbnailButtonInnerBorder.OmitCenterColor = System.Drawing.Color.Transparent;
            this.ThumbnailButtonInnerBorder.Opacity = 1D;
            this.ThumbnailButtonInnerBorder.OpenSkinFolder = "";
            this.ThumbnailButtonInnerBorder.PassThroughMouseMessages = true;
            this.ThumbnailButtonInnerBorder.Size = new System.Drawing.Size(193, 111);
            this.ThumbnailButtonInnerBorder.Skin = "ThumbnailBorder";
            this.ThumbnailButtonInnerBorder.SkinMargins = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.ThumbnailButtonInnerBorder.SkinOutterMargins = new System.Windows.Forms.Padding(1, 1, 5, 6);
            this.ThumbnailButtonInnerBorder.TabIndex = 11;
            this.ThumbnailButtonInnerBorder.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ThumbnailButtonInnerBorder.TransparentBackground = true;
            // 
            // panel_MouseSeethrough1
            // 
            this.panel_MouseSeethrough1.Controls.Add(this.ThumbnailButton);
            this.panel_MouseSeethrough1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_MouseSeethrough1.Location = new System.Drawing.Point(0, 0);
            this.panel_MouseSeethrough1.Margin = new System.Windows.Forms.Padding(0);
            this.panel_MouseSeethrough1.Name = "panel_MouseSeethrough1";
            this.panel_MouseSeethrough1.Padding = new System.Windows.Forms.Padding(1, 0, 1, 2);
            this.panel_MouseSeethrough1.Size = new System.Drawing.Size(211, 150);
            this.panel_MouseSeethrough1.TabIndex = 0;
            // 
            // ThumbnailButton
            // 
            this.ThumbnailButton.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
            this.ThumbnailButton.BackColor = System.Drawing.Color.Transparent;
            this.ThumbnailButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ThumbnailButton.FadeBetweenStates = true;
            this.ThumbnailButton.Location = new System.Drawing.Point(1, 0);
            this.ThumbnailButton.Margin = new System.Windows.Forms.Padding(0);
            this.ThumbnailButton.Name = "ThumbnailButton";
            this.ThumbnailButton.OmitCenterColor = System.Drawing.Color.Transparent;
            this.ThumbnailButton.Opacity = 1D;
            this.ThumbnailButton.OpenSkinFolder = "";
            this.ThumbnailButton.Size = new System.Drawing.Size(209, 148);
            this.ThumbnailButton.Skin = "GlassTile";
            this.ThumbnailButton.SkinMargins = new System.Windows.Forms.Padding(22, 22, 30, 30);
            this.ThumbnailButton.SkinOutterMargins = new System.Windows.Forms.Padding(13, 12, 18, 19);
            this.ThumbnailButton.TabIndex = 10;
            this.ThumbnailButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.ThumbnailButton.TransparentBackground = true;
            this.ThumbnailButton.MouseLeave += new System.EventHandler(this.ThumbnailButton_MouseLeave);
            this.ThumbnailButton.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ThumbnailButton_MouseMove);
            this.ThumbnailButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ThumbnailButton_MouseClick);
            this.ThumbnailButton.MouseEnter += new System.EventHandler(this.ThumbnailButton_MouseEnter);
            // 
            // TaskItem
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel_MouseSeethrough1);
            this.Controls.Add(this.panel_MouseSeethrough1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TaskItem";
            this.tableLayoutPanel_MouseSeethrough1.ResumeLayout(false);
            this.panel_MouseSeethrough2.ResumeLayout(false);
            this.panel_MouseSeethrough2.PerformLayout();
            this.panel_MouseSeethrough3.ResumeLayout(false);
            this.ThumbnailContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Thumbnail)).EndInit();
            this.Thumbnail.ResumeLayout(false);
            this.Thumbnail.PerformLayout();
            this.panel_MouseSeethrough1.ResumeLayout(false);
            this.panel_MouseSeethrough1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Jalmetro.Common.RenderPanels.SkinControl ThumbnailButton;
        private ObjectDockTray.Helpers.DWMThumbnail Thumbnail;
        private Jalmetro.Common.RenderPanels.TableLayoutPanel_MouseSeethrough tableLayoutPanel_MouseSeethrough1;
        private Jalmetro.Common.RenderPanels.SkinControl ThumbnailButtonInnerBorder;
        private Jalmetro.Common.RenderPanels.Panel_MouseSeethrough ThumbnailContainer;
        private Jalmetro.Common.RenderPanels.Label_MouseSeethrough WindowTitle;
        private Jalmetro.Common.RenderPanels.Panel_MouseSeethrough panel_MouseSeethrough1;
        private Jalmetro.Common.RenderPanels.Panel_MouseSeethrough panel_MouseSeethrough2;
        private Jalmetro.Common.RenderPanels.SkinControl CloseWindowButton;
        private Jalmetro.Common.RenderPanels.Panel_MouseSeethrough panel_MouseSeethrough3;
    }
}
