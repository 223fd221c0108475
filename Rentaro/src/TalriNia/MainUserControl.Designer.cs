namespace TalriNia
{
    partial class MainUserControl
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
            this.CancellingLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // CancellingLabel
            // 
            this.CancellingLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CancellingLabel.Font = new System.Drawing.Font("Oxygen", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancellingLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.CancellingLabel.Location = new System.Drawing.Point(0, 0);
            this.CancellingLabel.Name = "CancellingLabel";
            this.CancellingLabel.Size = new System.Drawing.Size(752, 160);
            this.CancellingLabel.TabIndex = 0;
            this.CancellingLabel.Text = "Cancelling, please wait...";
            this.CancellingLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainUserControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.CancellingLabel);
            this.Name = "MainUserControl";
            this.Size = new System.Drawing.Size(752, 160);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label CancellingLabel;
    }
}
