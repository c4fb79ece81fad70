/*
 * Shows and edits dock settings in a pane of checkboxes, buttons and two clickable labels. The
 * constructor builds the controls and copies stored values into them while the Initalized flag is
 * false. The CheckedChanged handlers ignore those changes, so only user edits are written back to
 * Settings. The buttons call Settings dialog methods with this pane's handle. The font link opens
 * a font dialog, and the effect link opens a drop-down menu built from the effect-name table that
 * LoadSettings fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ODUI.Panels
{
    public class PaneSettings : BasePane
    {
        private System.ComponentModel.IContainer components = null;
        private ODUI.Controls.CustomLabel customLabel1;
        private ODUI.Controls.CheckBox2 checkBox1;
        private ODUI.Controls.CheckBox2 checkBox2;
        private ODUI.Controls.CustomLabel customLabel2;
        private ODUI.Controls.CustomLabel customLabel3;
        private ODUI.Controls.Button2 button2;
        private ODUI.Controls.Button2 button3;
        private ODUI.Controls.CustomLabel customLabel4;
        private ODUI.Controls.CustomLabel customLabel5;
        private ODUI.Controls.Button2 button4;
        private ODUI.Controls.CustomPanel Background;
        private ODUI.Controls.CheckBox2 AeroPeekEnabled;
        private ODUI.Controls.CheckBox2 EnableIndicators;
        private ODUI.Controls.CustomLabel LabelFontLink;
        private ODUI.Controls.CustomLabel AttnEffectLink;

        /// <summary>
        /// Guards the CheckedChanged handlers: while false they return at once, so setting a
        /// checkbox from stored settings does not write the same value back.
        /// </summary>
        bool Initalized = false;
        /// <summary>
        /// Maps each attention effect id to its menu text; filled by LoadSettings and read when the
        /// effect link is clicked.
        /// </summary>
        Dictionary<int, string> AtttentionAnimations = new Dictionary<int, string>();

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, not from a finalizer, then
        /// lets the base class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every control is placed inside Background, which fills the pane, and the click and
        /// CheckedChanged handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.customLabel1 = new ODUI.Controls.CustomLabel();
            this.checkBox1 = new ODUI.Controls.CheckBox2();
            this.checkBox2 = new ODUI.Controls.CheckBox2();
            this.customLabel2 = new ODUI.Controls.CustomLabel();
            this.customLabel3 = new ODUI.Controls.CustomLabel();
            this.button2 = new ODUI.Controls.Button2();
            this.button3 = new ODUI.Controls.Button2();
            this.customLabel4 = new ODUI.Controls.CustomLabel();
            this.customLabel5 = new ODUI.Controls.CustomLabel();
            this.button4 = new ODUI.Controls.Button2();
            this.Background = new ODUI.Controls.CustomPanel();
            this.AttnEffectLink = new ODUI.Controls.CustomLabel();
            this.LabelFontLink = new ODUI.Controls.CustomLabel();
            this.EnableIndicators = new ODUI.Controls.CheckBox2();
            this.AeroPeekEnabled = new ODUI.Controls.CheckBox2();
            this.Background.SuspendLayout();
            this.SuspendLayout();
            // 
            // customLabel1
            // 
            this.customLabel1.BackColor = System.Drawing.Color.Transparent;
            this.customLabel1.DrawDouble = false;
            this.customLabel1.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.customLabel1.DrawDoubleOpacity = 1D;
            this.customLabel1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.customLabel1.FontMouseover = null;
            this.customLabel1.FontSelected = null;
            this.customLabel1.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.customLabel1.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.customLabel1.ForeColorSelected = System.Drawing.Color.Transparent;
            this.customLabel1.Location = new System.Drawing.Point(12, 7);
            this.customLabel1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.customLabel1.Name = "customLabel1";
            this.customLabel1.Opacity = 1D;
            this.customLabel1.PassThroughMouseMessages = false;
            this.customLabel1.Selected = false;
            this.customLabel1.Size = new System.Drawing.Size(68, 20);
            this.customLabel1.TabIndex = 0;
            this.customLabel1.Text = "Settings";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(234)))), ((int)(((byte)(235)))));
            this.checkBox1.Location = new System.Drawing.Point(31, 28);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(106, 19);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Load at Startup";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(234)))), ((int)(((byte)(235)))));
            this.checkBox2.Location = new System.Drawing.Point(31, 50);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(167, 19);
            this.checkBox2.TabIndex = 1;
            this.checkBox2.Text = "Hide the Windows Taskbar";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // customLabel2
            // 
            this.customLabel2.BackColor = System.Drawing.Color.Transparent;
            this.customLabel2.DrawDouble = false;
            this.customLabel2.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.customLabel2.DrawDoubleOpacity = 1D;
            this.customLabel2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.customLabel2.FontMouseover = null;
            this.customLabel2.FontSelected = null;
            this.customLabel2.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.customLabel2.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.customLabel2.ForeColorSelected = System.Drawing.Color.Transparent;
            this.customLabel2.Location = new System.Drawing.Point(13, 115);
            this.customLabel2.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.customLabel2.Name = "customLabel2";
            this.customLabel2.Opacity = 1D;
            this.customLabel2.PassThroughMouseMessages = false;
            this.customLabel2.Selected = false;
            this.customLabel2.Size = new System.Drawing.Size(217, 20);
            this.customLabel2.TabIndex = 0;
            this.customLabel2.Text = "Performance & Troubleshooting";
            // 
            // customLabel3
            // 
            this.customLabel3.BackColor = System.Drawing.Color.Transparent;
            this.customLabel3.DrawDouble = false;
            this.customLabel3.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.customLabel3.DrawDoubleOpacity = 1D;
            this.customLabel3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.customLabel3.FontMouseover = null;
            this.customLabel3.FontSelected = null;
            this.customLabel3.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.customLabel3.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.customLabel3.ForeColorSelected = System.Drawing.Color.Transparent;
            this.customLabel3.Location = new System.Drawing.Point(13, 217);
            this.customLabel3.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.customLabel3.Name = "customLabel3";
            this.customLabel3.Opacity = 1D;
            this.customLabel3.PassThroughMouseMessages = false;
            this.customLabel3.Selected = false;
            this.customLabel3.Size = new System.Drawing.Size(154, 15);
            this.customLabel3.TabIndex = 0;
            this.customLabel3.Text = "Miscellaneous Tweaks";
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Transparent;
            this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.button2.Location = new System.Drawing.Point(30, 135);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(167, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Performance Options";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.Transparent;
            this.button3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.button3.Location = new System.Drawing.Point(30, 164);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(167, 23);
            this.button3.TabIndex = 3;
            this.button3.Text = "Troubleshooting Options";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // customLabel4
            // 
            this.customLabel4.AutoSize = true;
            this.customLabel4.BackColor = System.Drawing.Color.Transparent;
            this.customLabel4.DrawDouble = false;
            this.customLabel4.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.customLabel4.DrawDoubleOpacity = 1D;
            this.customLabel4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.customLabel4.FontMouseover = null;
            this.customLabel4.FontSelected = null;
            this.customLabel4.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.customLabel4.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.customLabel4.ForeColorSelected = System.Drawing.Color.Transparent;
            this.customLabel4.Location = new System.Drawing.Point(29, 262);
            this.customLabel4.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.customLabel4.Name = "customLabel4";
            this.customLabel4.Opacity = 1D;
            this.customLabel4.PassThroughMouseMessages = false;
            this.customLabel4.Selected = false;
            this.customLabel4.Size = new System.Drawing.Size(63, 15);
            this.customLabel4.TabIndex = 0;
            this.customLabel4.Text = "Label font:";
            // 
            // customLabel5
            // 
            this.customLabel5.AutoSize = true;
            this.customLabel5.BackColor = System.Drawing.Color.Transparent;
            this.customLabel5.DrawDouble = false;
            this.customLabel5.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.customLabel5.DrawDoubleOpacity = 1D;
            this.customLabel5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.customLabel5.FontMouseover = null;
            this.customLabel5.FontSelected = null;
            this.customLabel5.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.customLabel5.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.customLabel5.ForeColorSelected = System.Drawing.Color.Transparent;
            this.customLabel5.Location = new System.Drawing.Point(29, 287);
            this.customLabel5.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.customLabel5.Name = "customLabel5";
            this.customLabel5.Opacity = 1D;
            this.customLabel5.PassThroughMouseMessages = false;
            this.customLabel5.Selected = false;
            this.customLabel5.Size = new System.Drawing.Size(93, 15);
            this.customLabel5.TabIndex = 0;
            this.customLabel5.Text = "Attention effect:";
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.Transparent;
            this.button4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.button4.Location = new System.Drawing.Point(30, 312);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(126, 23);
            this.button4.TabIndex = 6;
            this.button4.Text = "Advanced Tweaks";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // Background
            // 
            this.Background.BackColor = System.Drawing.Color.Transparent;
            this.Background.Controls.Add(this.button4);
            this.Background.Controls.Add(this.AttnEffectLink);
            this.Background.Controls.Add(this.LabelFontLink);
            this.Background.Controls.Add(this.button3);
            this.Background.Controls.Add(this.EnableIndicators);
            this.Background.Controls.Add(this.AeroPeekEnabled);
            this.Background.Controls.Add(this.checkBox2);
            this.Background.Controls.Add(this.button2);
            this.Background.Controls.Add(this.customLabel3);
            this.Background.Controls.Add(this.customLabel5);
            this.Background.Controls.Add(this.customLabel2);
            this.Background.Controls.Add(this.customLabel4);
            this.Background.Controls.Add(this.customLabel1);
            this.Background.Controls.Add(this.checkBox1);
            this.Background.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Background.Location = new System.Drawing.Point(0, 0);
            this.Background.Margin = new System.Windows.Forms.Padding(0);
            this.Background.Name = "Background";
            this.Background.Size = new System.Drawing.Size(606, 391);
            this.Background.TabIndex = 0;
            // 
            // AttnEffectLink
            // 
            this.AttnEffectLink.BackColor = System.Drawing.Color.Transparent;
            this.AttnEffectLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.AttnEffectLink.DrawDouble = false;
            this.AttnEffectLink.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.AttnEffectLink.DrawDoubleOpacity = 1D;
            this.AttnEffectLink.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AttnEffectLink.FontMouseover = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AttnEffectLink.FontSelected = null;
            this.AttnEffectLink.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(188)))));
            this.AttnEffectLink.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.AttnEffectLink.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.AttnEffectLink.ForeColorSelected = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(239)))));
            this.AttnEffectLink.Location = new System.Drawing.Point(124, 287);
            this.AttnEffectLink.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.AttnEffectLink.Name = "AttnEffectLink";
            this.AttnEffectLink.Opacity = 1D;
            this.AttnEffectLink.PassThroughMouseMessages = false;
            this.AttnEffectLink.Selected = false;
            this.AttnEffectLink.Size = new System.Drawing.Size(90, 16);
            this.AttnEffectLink.TabIndex = 17;
            this.AttnEffectLink.Text = "Glow";
            this.AttnEffectLink.Click += new System.EventHandler(this.AttnEffectLink_Click);
            // 
            // LabelFontLink
            // 
            this.LabelFontLink.BackColor = System.Drawing.Color.Transparent;
            this.LabelFontLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LabelFontLink.DrawDouble = false;
            this.LabelFontLink.DrawDoubleOffset = new System.Drawing.Point(0, 0);
            this.LabelFontLink.DrawDoubleOpacity = 1D;
            this.LabelFontLink.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelFontLink.FontMouseover = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelFontLink.FontSelected = null;
            this.LabelFontLink.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(188)))));
            this.LabelFontLink.ForeColorDisabled = System.Drawing.Color.Transparent;
            this.LabelFontLink.ForeColorMouseover = System.Drawing.Color.Transparent;
            this.LabelFontLink.ForeColorSelected = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(174)))), ((int)(((byte)(239)))));
            this.LabelFontLink.Location = new System.Drawing.Point(93, 262);
            this.LabelFontLink.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.LabelFontLink.Name = "LabelFontLink";
            this.LabelFontLink.Opacity = 1D;
            this.LabelFontLink.PassThroughMouseMessages = false;
            this.LabelFontLink.Selected = false;
            this.LabelFontLink.Size = new System.Drawing.Size(203, 16);
            this.LabelFontLink.TabIndex = 17;
            this.LabelFontLink.Text = "Arial, 16";
            this.LabelFontLink.Click += new System.EventHandler(this.LabelFontLink_Click);
            // 
            // EnableIndicators
            // 
            this.EnableIndicators.AutoSize = true;
            this.EnableIndicators.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(234)))), ((int)(((byte)(235)))));
            this.EnableIndicators.Location = new System.Drawing.Point(32, 237);
            this.EnableIndicators.Name = "EnableIndicators";
            this.EnableIndicators.Size = new System.Drawing.Size(246, 19);
            this.EnableIndicators.TabIndex = 1;
            this.EnableIndicators.Text = "Show indicator under running programs";
            this.EnableIndicators.UseVisualStyleBackColor = true;
            this.EnableIndicators.CheckedChanged += new System.EventHandler(this.EnableIndicators_CheckedChanged);
            // 
            // AeroPeekEnabled
            // 
            this.AeroPeekEnabled.AutoSize = true;
            this.AeroPeekEnabled.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(234)))), ((int)(((byte)(235)))));
            this.AeroPeekEnabled.Location = new System.Drawing.Point(31, 72);
            this.AeroPeekEnabled.Name = "AeroPeekEnabled";
            this.AeroPeekEnabled.Size = new System.Drawing.Size(210, 19);
            this.AeroPeekEnabled.TabIndex = 1;
            this.AeroPeekEnabled.Text = "Enable Aero Peek on running tasks";
            this.AeroPeekEnabled.UseVisualStyleBackColor = true;
            this.AeroPeekEnabled.CheckedChanged += new System.EventHandler(this.AeroPeekEnabled_CheckedChanged);
            // 
            // PaneSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.Background);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "PaneSettings";
            this.Size = new System.Drawing.Size(606, 391);
            this.Background.ResumeLayout(false);
            this.Background.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// InitializeComponent must run first so the controls exist before LoadSettings fills them.
        /// Initalized is set true last, so only later user changes are saved. Each time the pane
        /// becomes visible, the indicator checkbox is read again from settings.
        /// </summary>
        public PaneSettings()
        {
            InitializeComponent();
            LoadSettings();
            UpdateEnabled();

            VisibleChanged += delegate { if (Visible) UpdateEnabled(); };

            Initalized = true;
        }

        private void UpdateFontLabel()
        {
            // A 16-point bold Arial font gives "Arial, 16px, Bold": the size is printed followed
            // by "px", then Bold and Italic are appended when set.
            Font f = Settings.Current.FontTranslated;
            string txt = f.FontFamily.Name + ", " + f.Size + "px";
            if (f.Bold)
                txt += ", Bold";
            if (f.Italic)
                txt += ", Italic";

            LabelFontLink.Text = txt;
            // The link's background is transparent, so its parent is asked to repaint as well.
            ODUI.Controls.SeeThroughPanel.Invalidate2(LabelFontLink.Parent);
        }

        /// <summary>
        /// Clears Initalized while setting the checkbox so its handler does not store the value
        /// just read, then sets the flag back.
        /// </summary>
        public void UpdateEnabled()
        {
            Initalized = false;

            AeroPeekEnabled.Visible = true;

            EnableIndicators.Checked = Settings.RunningIndicatorsEnabled;

            Initalized = true;
        }

        /// <summary>
        /// Must run only once: Dictionary.Add throws on a key already present, so a second call
        /// would fail at the first effect entry.
        /// </summary>
        void LoadSettings()
        {
            Initalized = false;

            checkBox1.Checked = Settings.Current.LoadAtStart;
            checkBox2.Checked = Settings.Current.HideTaskbar;

            AeroPeekEnabled.Checked = Settings.Current.AeroPeekEnabled;
            EnableIndicators.Checked = Settings.RunningIndicatorsEnabled;
            UpdateFontLabel();

            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_GLOW, "Glow");
            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_ROCK, "Rock");
            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_SIDETOSIDE, "Side-to-Side");
            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_SGNG, "Shrink 'n Grow");
            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_SGNG_CENTERED, "Shrink 'n Grow Centered");
            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_HOP, "Bounce");
            AtttentionAnimations.Add((int)Animation.AttentionEffect.ANI_SPIN, "Spin");
            // Falls back to "Glow" when the stored effect id is not a key in the table.
            AttnEffectLink.Text = "Glow";
            if ( AtttentionAnimations.ContainsKey(Settings.ActiveAnim) )
                AttnEffectLink.Text = AtttentionAnimations[Settings.ActiveAnim];          
            
            Initalized = true;
        }


        /// <summary>
        /// Each button hands this pane's window handle to a Settings dialog method.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            Settings.MiscOptionsDlg(this.Handle);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Settings.PerfOptionsDlg(this.Handle);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Settings.TroubleshootingDlg(this.Handle);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (!Initalized) return;
            Settings.Current.LoadAtStart = checkBox1.Checked;
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (!Initalized) return;
            Settings.Current.HideTaskbar = checkBox2.Checked;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            FontDialog fd = new FontDialog();
            fd.Font = Settings.Current.FontTranslated;
            fd.FontMustExist = true;
            fd.AllowVectorFonts = false;
            fd.AllowVerticalFonts = false;
            fd.ShowEffects = false;
            fd.ShowColor = false;
            try
            {
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Current.FontTranslated = fd.Font;
                    UpdateFontLabel();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ObjectDock", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            fd.Dispose();
        }

        private void AeroPeekEnabled_CheckedChanged(object sender, EventArgs e)
        {
            if (!Initalized) return;
            // A user without Pro who unchecks the box returns here without saving. If the upsell
            // prompt returns true, the code clears the box and this handler runs again; a non-Pro
            // user then returns at this line, so the prompt is not shown twice.
            if (!AeroPeekEnabled.Checked && !Program.IsProVersion) return;
            if (Program.Upsell("This feature is only available with ObjectDock Plus"))
            {
                AeroPeekEnabled.Checked = false;
                return;
            }
            // Reached only when the upsell call returns false, so the box's new state is stored.
            Settings.Current.AeroPeekEnabled = AeroPeekEnabled.Checked;
        }

        private void EnableIndicators_CheckedChanged(object sender, EventArgs e)
        {
            if (!Initalized) return;
            Settings.RunningIndicatorsEnabled = EnableIndicators.Checked;
        }

        /// <summary>
        /// Opens a font dialog seeded with the current label font; only an OK result saves the font
        /// and refreshes the link text. A font the dialog rejects is shown to the user.
        /// </summary>
        private void LabelFontLink_Click(object sender, EventArgs e)
        {
            FontDialog fd = new FontDialog();
            fd.Font = Settings.Current.FontTranslated;
            fd.FontMustExist = true;
            fd.AllowVectorFonts = false;
            fd.AllowVerticalFonts = false;
            fd.ShowEffects = false;
            fd.ShowColor = false;
            try
            {
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Current.FontTranslated = fd.Font;
                    UpdateFontLabel();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ObjectDock", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The catch does not rethrow, so the dialog is disposed whether or not an exception
            // occurred.
            fd.Dispose();
        }

        /// <summary>
        /// Pairs an effect name with its id. ToString returns the name so a list shows it, and
        /// Equals compares ids only, ignoring the name.
        /// </summary>
        class AttentionEffectType
        {
            string Name = "";
            public int id;
            public AttentionEffectType(string Name, int id)
            {
                this.Name = Name;
                this.id = id;
            }
            public override string ToString()
            {
                return Name;
            }
            public override bool Equals(object obj)
            {
                if (obj == null || !(obj is AttentionEffectType))
                    return false;
                if (((AttentionEffectType)obj).id != id)
                    return false;
                return true;
            }
        }

        private void AttnEffectLink_Click(object sender, EventArgs e)
        {
            ToolStripDropDownMenu menu = new ToolStripDropDownMenu();
            // Released once closed, after the click that closed it has been handled.
            menu.Closed += (a, b) => BeginInvoke(new MethodInvoker(menu.Dispose));
            foreach (KeyValuePair<int, string> item in AtttentionAnimations)
            {
                // Copied into locals so each menu item's lambda keeps its own id and name.
                int ThisAnim = item.Key;
                string ThisAnimName = item.Value;

                menu.Items.Add(new ToolStripMenuItem(ThisAnimName, null, (a,b) =>
                {
                    // Choosing an item stores its id and shows its name on the link at once.
                    Settings.ActiveAnim = ThisAnim;
                    AttnEffectLink.Text = ThisAnimName;
                }));

                // Marks the item that matches the stored effect; the index points at the item just
                // added.
                if (item.Key == Settings.ActiveAnim)
                    ((ToolStripMenuItem)menu.Items[menu.Items.Count - 1]).Checked = true;
            }
            // Opens the menu just under the link, at its bottom-left corner.
            menu.Show((Control)sender, new Point(0, ((Control)sender).Height));
        }
    }
}
