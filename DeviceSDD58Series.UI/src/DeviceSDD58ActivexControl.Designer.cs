namespace DeviceSDD58Series.UI
{
    partial class DeviceSDD58ActivexControl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Size = new System.Drawing.Size(750, 600);
            panel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel
            // 
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.Location = new System.Drawing.Point(0, 0);
            panel.Name = "panel";
            panel.Size = new System.Drawing.Size(750, 600);
            panel.TabIndex = 0;
            // 
            // DeviceSDD58ActivexControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DeviceSDD58ActivexControl";
            this.Controls.Add(panel);
            this.ResumeLayout(false);
        }
        #endregion
        private System.Windows.Forms.Panel panel;

    }
}
