using Rentaro.Properties;
using TalriNia;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace Rentaro
{
    public class SplashScreenForm : Form
    {
        private PictureBox SplashLogo;
        private Label version;
        private Label BgYear;
        private Label CopyRight;
        private ProgressBar UpdateCheckerProgressBar;
        public static Timer ProgressTimer = new Timer();

        public event EventHandler<int> RaiseUpdateEvent;

        /// Required designer variable.
        private System.ComponentModel.IContainer components = null;

        public SplashScreenForm()
        {
            try
            {
                this.InitializeComponent();

                PrivateFontCollection serpentine = new PrivateFontCollection();
                Console.WriteLine(Errors.DirectoryList["template"] + @"assets\fonts\SerpentineDEEBol_Italic.ttf");
                serpentine.AddFontFile(Errors.DirectoryList["template"] + @"assets\fonts\SerpentineDEEBol_Italic.ttf");


                PrivateFontCollection oxygen = new PrivateFontCollection();
                oxygen.AddFontFile(Errors.DirectoryList["template"] + @"assets\fonts\Oxygen-Regular.ttf");



                BgYear.Font = new System.Drawing.Font(serpentine.Families[0], 120);
                version.Font = new System.Drawing.Font(oxygen.Families[0], 10);
                CopyRight.Font = new System.Drawing.Font(oxygen.Families[0], 10);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            SplashLogo.Parent = BgYear;
            SplashLogo.BackColor = Color.Transparent;

            version.Text = "Rentaro v" + Program.SoftwareVersion;

            string year = DateTime.Now.Year.ToString();
            BgYear.Text = year;
            CopyRight.Text = "Copyright © 1987-" + year + " Sample Diagnostics Inc. - https://www.vendor.example";

            RunUpdater();
        }


        public async void RunUpdater()
        {
            await DoTimer();
        }

        public async Task DoTimer()
        {
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            CancellationToken token = tokenSource.Token;
            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            await System.Threading.Tasks.Task.Run(() =>
            {
                /////update progress bar every 20 ms
                ProgressTimer.Interval = 20;

                /////Capture the  Progress timer event
                ProgressTimer.Elapsed += (o, e) => UpdateAvailableProgress();

                /////Start updating progress bar
                ProgressTimer.Start();
            }, token);
        }

        /////Progress Update Event - executes from ProgressTimer
        /////
        public void UpdateAvailableProgress()
        {

            if (UpdateCheckerProgressBar.Value == 100)
            {
                // Ticks can overlap, so only the one that stops the timer raises the event.
                lock (ProgressTimer)
                {
                    if (!ProgressTimer.Enabled) return;
                    ProgressTimer.Stop();
                }

                ///////raise event
                RaiseUpdateEvent?.Invoke(this, 1);
            }
            else
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        //////increment progress bar
                        UpdateCheckerProgressBar.Value += 5;
                    }));
                }
                catch
                {
                    // A closed splash stops the timer; before its window exists the tick is missed.
                    if (IsDisposed) ProgressTimer.Stop();
                }
            }

        }



        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreenForm));
            this.SplashLogo = new System.Windows.Forms.PictureBox();
            this.version = new System.Windows.Forms.Label();
            this.BgYear = new System.Windows.Forms.Label();
            this.CopyRight = new System.Windows.Forms.Label();
            this.UpdateCheckerProgressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.SplashLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // SplashLogo
            // 
            this.SplashLogo.BackColor = System.Drawing.Color.Transparent;
            this.SplashLogo.Image = global::Rentaro.Properties.Resources.Logo;
            this.SplashLogo.Location = new System.Drawing.Point(115, 82);
            this.SplashLogo.Name = "SplashLogo";
            this.SplashLogo.Size = new System.Drawing.Size(359, 113);
            this.SplashLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.SplashLogo.TabIndex = 0;
            this.SplashLogo.TabStop = false;
            this.SplashLogo.UseWaitCursor = true;
            // 
            // version
            // 
            this.version.BackColor = System.Drawing.Color.Transparent;
            this.version.Font = new System.Drawing.Font("Oxygen", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.version.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.version.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.version.Location = new System.Drawing.Point(413, 2);
            this.version.Name = "version";
            this.version.Size = new System.Drawing.Size(204, 26);
            this.version.TabIndex = 17;
            this.version.Text = "Version";
            this.version.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.version.UseWaitCursor = true;
            // 
            // BgYear
            // 
            this.BgYear.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.BgYear.BackColor = System.Drawing.Color.Transparent;
            this.BgYear.Font = new System.Drawing.Font("SerpentineDEEBol", 120F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BgYear.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.BgYear.Location = new System.Drawing.Point(13, 35);
            this.BgYear.Name = "BgYear";
            this.BgYear.Size = new System.Drawing.Size(601, 319);
            this.BgYear.TabIndex = 18;
            this.BgYear.Text = "YEAR";
            this.BgYear.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.BgYear.UseWaitCursor = true;
            // 
            // CopyRight
            // 
            this.CopyRight.BackColor = System.Drawing.Color.Transparent;
            this.CopyRight.Font = new System.Drawing.Font("Oxygen", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CopyRight.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.CopyRight.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.CopyRight.Location = new System.Drawing.Point(12, 336);
            this.CopyRight.Name = "CopyRight";
            this.CopyRight.Size = new System.Drawing.Size(586, 26);
            this.CopyRight.TabIndex = 19;
            this.CopyRight.Text = "CopyRight";
            this.CopyRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CopyRight.UseWaitCursor = true;
            // 
            // UpdateCheckerProgressBar
            // 
            this.UpdateCheckerProgressBar.Location = new System.Drawing.Point(197, 268);
            this.UpdateCheckerProgressBar.Name = "UpdateCheckerProgressBar";
            this.UpdateCheckerProgressBar.Size = new System.Drawing.Size(215, 2);
            this.UpdateCheckerProgressBar.TabIndex = 20;
            this.UpdateCheckerProgressBar.UseWaitCursor = true;
            // 
            // SplashScreenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Rentaro.Properties.Resources.Discovery_Splash_Screen;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(626, 368);
            this.Controls.Add(this.UpdateCheckerProgressBar);
            this.Controls.Add(this.CopyRight);
            this.Controls.Add(this.version);
            this.Controls.Add(this.SplashLogo);
            this.Controls.Add(this.BgYear);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SplashScreenForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UXDiscovery";
            this.UseWaitCursor = true;
            ((System.ComponentModel.ISupportInitialize)(this.SplashLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
