namespace ObjectDockTray
{
    partial class TaskTrayItem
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.taskItem1 = new ObjectDockTray.Controls.TaskItem();
            this.SuspendLayout();
            // 
            // taskItem1
            // 
            this.taskItem1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.taskItem1.Location = new System.Drawing.Point(0, 0);
            this.taskItem1.Margin = new System.Windows.Forms.Padding(0);
            this.taskItem1.Name = "taskItem1";
            this.taskItem1.Size = new System.Drawing.Size(503, 83);
            this.taskItem1.TabIndex = 0;
            // 
            // TaskTrayItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(276, 47);
            this.Controls.Add(this.taskItem1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TaskTrayItem";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ObjectDockTray.Controls.TaskItem taskItem1;
    }
}
