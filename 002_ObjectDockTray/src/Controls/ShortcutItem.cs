/*
 * Builds an item control with fixed layout: a skinned "GlassTile" tile at the top-left and an
 * empty panel to its right. The control is anchored to the right and bottom of its container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels;

namespace ObjectDockTray.Controls
{
    public class ShortcutItem : Item
    {
        private Jalmetro.Common.RenderPanels.SkinControl skinControl6;
        private System.Windows.Forms.Panel panel1;
        private System.ComponentModel.IContainer components = null;

        public ShortcutItem()
        {
            InitializeComponent();
            // The anchor is set after InitializeComponent, so it replaces any anchor the designer
            // code sets.
            this.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
        }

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
            this.skinControl6 = new Jalmetro.Common.RenderPanels.SkinControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // skinControl6
            // 
            this.skinControl6.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
            this.skinControl6.BackColor = System.Drawing.Color.Transparent;
            this.skinControl6.FadeBetweenStates = true;
            this.skinControl6.Location = new System.Drawing.Point(0, 0);
            this.skinControl6.Margin = new System.Windows.Forms.Padding(0);
            this.skinControl6.Name = "skinControl6";
            this.skinControl6.OmitCenterColor = System.Drawing.Color.Transparent;
            this.skinControl6.Opacity = 1D;
            this.skinControl6.OpenSkinFolder = "";
            this.skinControl6.Size = new System.Drawing.Size(113, 95);
            this.skinControl6.Skin = "GlassTile";
            this.skinControl6.SkinMargins = new System.Windows.Forms.Padding(22, 22, 30, 30);
            this.skinControl6.SkinOutterMargins = new System.Windows.Forms.Padding(13, 12, 18, 19);
            this.skinControl6.TabIndex = 8;
            this.skinControl6.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.skinControl6.TransparentBackground = true;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(147, 49);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(112, 36);
            this.panel1.TabIndex = 9;
            // 
            // ShortcutItem
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.skinControl6);
            this.Name = "ShortcutItem";
            this.Size = new System.Drawing.Size(313, 114);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
