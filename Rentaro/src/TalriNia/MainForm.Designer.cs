namespace TalriNia
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.progressLabel = new System.Windows.Forms.Label();
            this.UploadProgressBar = new System.Windows.Forms.ProgressBar();
            this.LblUploadProgress = new System.Windows.Forms.Label();
            this.PanelSysInfo = new System.Windows.Forms.Label();
            this.BasicSystemInfoLabel = new System.Windows.Forms.Label();
            this.LogsProgressLabel = new System.Windows.Forms.Label();
            this.version = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.OverallProgress = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.ProgramNameLabel = new System.Windows.Forms.Label();
            this.HeaderBar = new System.Windows.Forms.PictureBox();
            this.logo = new System.Windows.Forms.PictureBox();
            this.shade = new System.Windows.Forms.PictureBox();
            this.GearsImage = new System.Windows.Forms.PictureBox();
            this.CancelBtn = new System.Windows.Forms.PictureBox();
            this.CancelLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.HeaderBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shade)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GearsImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CancelBtn)).BeginInit();
            this.SuspendLayout();
            // 
            // progressLabel
            // 
            this.progressLabel.Font = new System.Drawing.Font("Oxygen", 9.8F);
            this.progressLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.progressLabel.Location = new System.Drawing.Point(1, 515);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(788, 23);
            this.progressLabel.TabIndex = 3;
            this.progressLabel.Text = "Progress Information...";
            this.progressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // UploadProgressBar
            // 
            this.UploadProgressBar.Location = new System.Drawing.Point(259, 504);
            this.UploadProgressBar.Name = "UploadProgressBar";
            this.UploadProgressBar.Size = new System.Drawing.Size(265, 2);
            this.UploadProgressBar.TabIndex = 7;
            // 
            // LblUploadProgress
            // 
            this.LblUploadProgress.Font = new System.Drawing.Font("Oxygen", 9.8F);
            this.LblUploadProgress.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.LblUploadProgress.Location = new System.Drawing.Point(1, 518);
            this.LblUploadProgress.Name = "LblUploadProgress";
            this.LblUploadProgress.Size = new System.Drawing.Size(787, 20);
            this.LblUploadProgress.TabIndex = 8;
            this.LblUploadProgress.Text = "Upload Percentage";
            this.LblUploadProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PanelSysInfo
            // 
            this.PanelSysInfo.Font = new System.Drawing.Font("Oxygen", 9.8F);
            this.PanelSysInfo.ForeColor = System.Drawing.Color.DimGray;
            this.PanelSysInfo.Location = new System.Drawing.Point(24, 254);
            this.PanelSysInfo.Name = "PanelSysInfo";
            this.PanelSysInfo.Size = new System.Drawing.Size(721, 125);
            this.PanelSysInfo.TabIndex = 11;
            this.PanelSysInfo.Text = "Basic System Information";
            // 
            // BasicSystemInfoLabel
            // 
            this.BasicSystemInfoLabel.AutoSize = true;
            this.BasicSystemInfoLabel.Font = new System.Drawing.Font("Oxygen", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BasicSystemInfoLabel.ForeColor = System.Drawing.Color.DimGray;
            this.BasicSystemInfoLabel.Location = new System.Drawing.Point(22, 220);
            this.BasicSystemInfoLabel.Name = "BasicSystemInfoLabel";
            this.BasicSystemInfoLabel.Size = new System.Drawing.Size(269, 27);
            this.BasicSystemInfoLabel.TabIndex = 13;
            this.BasicSystemInfoLabel.Text = "Basic System Information";
            // 
            // LogsProgressLabel
            // 
            this.LogsProgressLabel.Font = new System.Drawing.Font("Oxygen", 9.8F);
            this.LogsProgressLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.LogsProgressLabel.Location = new System.Drawing.Point(1, 495);
            this.LogsProgressLabel.Name = "LogsProgressLabel";
            this.LogsProgressLabel.Size = new System.Drawing.Size(787, 20);
            this.LogsProgressLabel.TabIndex = 15;
            this.LogsProgressLabel.Text = "Please Wait";
            this.LogsProgressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // version
            // 
            this.version.BackColor = System.Drawing.Color.Gainsboro;
            this.version.Cursor = System.Windows.Forms.Cursors.Hand;
            this.version.Font = new System.Drawing.Font("Oxygen", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.version.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.version.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.version.Location = new System.Drawing.Point(697, 7);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(91, 24);
            this.version.TabIndex = 16;
            this.version.Text = "Version";
            this.version.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.version.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Version_MouseDown);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(1, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(788, 1);
            this.panel1.TabIndex = 17;
            // 
            // OverallProgress
            // 
            this.OverallProgress.Font = new System.Drawing.Font("Oxygen", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OverallProgress.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.OverallProgress.Location = new System.Drawing.Point(1, 469);
            this.OverallProgress.Name = "OverallProgress";
            this.OverallProgress.Size = new System.Drawing.Size(787, 26);
            this.OverallProgress.TabIndex = 20;
            this.OverallProgress.Text = "0%";
            this.OverallProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 25;
            // 
            // ProgramNameLabel
            // 
            this.ProgramNameLabel.BackColor = System.Drawing.Color.Gainsboro;
            this.ProgramNameLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ProgramNameLabel.Font = new System.Drawing.Font("Oxygen", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProgramNameLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ProgramNameLabel.Location = new System.Drawing.Point(17, 6);
            this.ProgramNameLabel.Name = "ProgramNameLabel";
            this.ProgramNameLabel.Size = new System.Drawing.Size(247, 25);
            this.ProgramNameLabel.TabIndex = 23;
            this.ProgramNameLabel.Text = "UX Discovery - Data Management";
            this.ProgramNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ProgramNameLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ProgramNameLabel_MouseDown);
            // 
            // HeaderBar
            // 
            this.HeaderBar.BackColor = System.Drawing.Color.Gainsboro;
            this.HeaderBar.Cursor = System.Windows.Forms.Cursors.Hand;
            this.HeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeaderBar.Location = new System.Drawing.Point(1, 1);
            this.HeaderBar.Name = "HeaderBar";
            this.HeaderBar.Size = new System.Drawing.Size(788, 35);
            this.HeaderBar.TabIndex = 22;
            this.HeaderBar.TabStop = false;
            this.HeaderBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.HeaderBar_MouseDown);
            // 
            // logo
            // 
            this.logo.Image = global::Rentaro.Properties.Resources.Logo;
            this.logo.Location = new System.Drawing.Point(29, 74);
            this.logo.Name = "logo";
            this.logo.Size = new System.Drawing.Size(378, 119);
            this.logo.TabIndex = 19;
            this.logo.TabStop = false;
            // 
            // shade
            // 
            this.shade.Image = global::Rentaro.Properties.Resources.logo_shade;
            this.shade.Location = new System.Drawing.Point(29, 74);
            this.shade.Name = "shade";
            this.shade.Size = new System.Drawing.Size(378, 119);
            this.shade.TabIndex = 18;
            this.shade.TabStop = false;
            // 
            // GearsImage
            // 
            this.GearsImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.GearsImage.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.GearsImage.Image = ((System.Drawing.Image)(resources.GetObject("GearsImage.Image")));
            this.GearsImage.Location = new System.Drawing.Point(368, 430);
            this.GearsImage.Name = "GearsImage";
            this.GearsImage.Size = new System.Drawing.Size(46, 36);
            this.GearsImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.GearsImage.TabIndex = 12;
            this.GearsImage.TabStop = false;
            // 
            // CancelBtn
            // 
            this.CancelBtn.BackColor = System.Drawing.Color.Transparent;
            this.CancelBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CancelBtn.ErrorImage = null;
            this.CancelBtn.Image = global::Rentaro.Properties.Resources.cancel_btn;
            this.CancelBtn.InitialImage = null;
            this.CancelBtn.Location = new System.Drawing.Point(574, 98);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(135, 74);
            this.CancelBtn.TabIndex = 24;
            this.CancelBtn.TabStop = false;
            this.CancelBtn.WaitOnLoad = true;
            this.CancelBtn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CancelBtn_OnMouseDown);
            this.CancelBtn.MouseEnter += new System.EventHandler(this.CancelBtn_OnMouseEnter);
            this.CancelBtn.MouseLeave += new System.EventHandler(this.CancelBtn_OnMouseLeave);
            this.CancelBtn.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CancelBtn_OnMouseUp);
            // 
            // CancelLabel
            // 
            this.CancelLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CancelLabel.Font = new System.Drawing.Font("Oxygen", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelLabel.ForeColor = System.Drawing.Color.Gray;
            this.CancelLabel.Location = new System.Drawing.Point(589, 126);
            this.CancelLabel.Name = "CancelLabel";
            this.CancelLabel.Size = new System.Drawing.Size(106, 18);
            this.CancelLabel.TabIndex = 26;
            this.CancelLabel.Text = "Cancel";
            this.CancelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CancelLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CancelBtn_OnMouseDown);
            this.CancelLabel.MouseEnter += new System.EventHandler(this.CancelBtn_OnMouseEnter);
            this.CancelLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CancelBtn_OnMouseUp);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::Rentaro.Properties.Resources.rentaro_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(790, 560);
            this.Controls.Add(this.CancelLabel);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.ProgramNameLabel);
            this.Controls.Add(this.version);
            this.Controls.Add(this.HeaderBar);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.OverallProgress);
            this.Controls.Add(this.logo);
            this.Controls.Add(this.shade);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.BasicSystemInfoLabel);
            this.Controls.Add(this.GearsImage);
            this.Controls.Add(this.PanelSysInfo);
            this.Controls.Add(this.LblUploadProgress);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.LogsProgressLabel);
            this.Controls.Add(this.UploadProgressBar);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Oxygen Light", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UXDiscovery";
            ((System.ComponentModel.ISupportInitialize)(this.HeaderBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shade)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GearsImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CancelBtn)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.ProgressBar UploadProgressBar;
        private System.Windows.Forms.Label LblUploadProgress;
        private System.Windows.Forms.Label PanelSysInfo;
        private System.Windows.Forms.Label BasicSystemInfoLabel;
        public System.Windows.Forms.Label LogsProgressLabel;
        private System.Windows.Forms.Label version;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox GearsImage;
        private System.Windows.Forms.PictureBox shade;
        private System.Windows.Forms.PictureBox logo;
        private System.Windows.Forms.Label OverallProgress;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.PictureBox HeaderBar;
        private System.Windows.Forms.Label ProgramNameLabel;
        private System.Windows.Forms.PictureBox CancelBtn;
        private System.Windows.Forms.Label CancelLabel;
    }
}
