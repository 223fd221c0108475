using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using Rentaro;
using Rentaro.Classes;
using Microsoft.VisualBasic.Devices;
using System.Management;
using Console = System.Console;

namespace TalriNia
{
    /// <summary>
    /// Mainform Processing
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class MainForm : Form
    {
        /// <summary>
        /// The current progress stage
        /// </summary>
        public float CurrentProgressStage;

        /// <summary>
        /// The next progress stage
        /// </summary>
        public float NextProgressStage;

        /// <summary>
        /// The wm nclbuttondown
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;

        /// <summary>
        /// The ht caption
        /// </summary>
        public const int HT_CAPTION = 0x2;

        /// <summary>
        /// The timer
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="Msg">The MSG.</param>
        /// <param name="wParam">The w parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <returns>System.Int32.</returns>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Releases the capture.
        /// </summary>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Headers the bar mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void HeaderBar_MouseDown(object sender, MouseEventArgs e)
        {
            // The form has no border or caption, so a left-button press here is passed to Windows
            // as a caption press to let the user drag the window.
            if (e.Button == MouseButtons.Left)
            {
                // Capture is released first so Windows, not this control, handles the mouse during
                // the drag.
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Programs the name label mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void ProgramNameLabel_MouseDown(object sender, MouseEventArgs e)
        {
            // Same drag behaviour as the header bar.
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs" /> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws a one-pixel white border around the borderless form; base.OnPaint is not
            // called, so Paint handlers on the form are not raised.
            System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, System.Drawing.Color.White, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Versions the mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void Version_MouseDown(object sender, MouseEventArgs e)
        {
            // Same drag behaviour as the header bar.
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Sets the width and height of the form.
        /// </summary>
        /// <param name="x">The requested width of the client area of the form.</param>
        /// <param name="y">The requested height of the client area of the form.</param>
        protected override void SetClientSizeCore(int x, int y)
        {
            // Ignores the requested size: the client area is always 773 x 560, including the
            // designer's 790 x 560.
            base.SetClientSizeCore(773, 560);
        }

        /// <summary>
        ///  Constructor MainForm
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            
            // Runs after InitializeComponent so the form and its controls already exist.
            new Core.DropShadow().ApplyShadows(this);
            
            // If either font file is missing or cannot load, the exception is written to the
            // console and the designer fonts stay in place.
            try
            {
                System.Drawing.Text.PrivateFontCollection boldFonts = new System.Drawing.Text.PrivateFontCollection();
                System.Drawing.Text.PrivateFontCollection regularFonts = new System.Drawing.Text.PrivateFontCollection();
                boldFonts.AddFontFile(Errors.DirectoryList["template"] + @"assets\fonts\Oxygen-Bold.ttf");
                regularFonts.AddFontFile(Errors.DirectoryList["template"] + @"assets\fonts\Oxygen-Regular.ttf");
                version.Text = "Rentaro v" + Program.SoftwareVersion;
                version.Font = new System.Drawing.Font(regularFonts.Families[0], 10, System.Drawing.FontStyle.Regular);
                ProgramNameLabel.Font = new System.Drawing.Font(regularFonts.Families[0], 10, System.Drawing.FontStyle.Regular);
                // Only the overall percentage uses the bold font; every other label uses the
                // regular one.
                OverallProgress.Font = new System.Drawing.Font(boldFonts.Families[0], 12, System.Drawing.FontStyle.Bold);
                LogsProgressLabel.Font = new System.Drawing.Font(regularFonts.Families[0], 10, System.Drawing.FontStyle.Regular);
                LblUploadProgress.Font = new System.Drawing.Font(regularFonts.Families[0], 10, System.Drawing.FontStyle.Regular);
                progressLabel.Font = new System.Drawing.Font(regularFonts.Families[0], 10, System.Drawing.FontStyle.Regular);
                CancelBtn.Font = new System.Drawing.Font(regularFonts.Families[0], 10, System.Drawing.FontStyle.Regular);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            SystemInformationPanel();
            UploadProgressBar.Hide();
            LblUploadProgress.Hide();
            LogsProgressLabel.Hide();
            // Fire-and-forget: the async method runs synchronously up to its first await, and the
            // constructor then returns.
            RunProgram();
        }

        /// <summary>
        /// Does the uploading.
        /// </summary>
        private async void RunProgram()
        {
            // The token is cancelled only if closing was already requested when this method
            // starts; a later Cancel click does not cancel it.
            var tokenSource = new System.Threading.CancellationTokenSource();
            var token = tokenSource.Token;

            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            if (!Errors.ClosingApplication)
            {
                // The logo width in pixels, from 1 to 359, is the overall progress. Each stage
                // sets the width to its start and names the next stage's start, which
                // ChangeInterval uses to slow the animation.
                CurrentProgressStage = 1;
                logo.Width = Convert.ToInt32(CurrentProgressStage);
                NextProgressStage = 200;
            }
            progressLabel.Text = "Starting...";
            // Starts the timer that widens the logo by one pixel per tick.
            AnimateProgress();
            await Task.Delay(2000);
            ProcessData ProcData = new ProcessData();
            progressLabel.Text = "Gathering Application, System and Security Event Logs";
            LogsProgressLabel.Show();
            ProcData.RaiseLogsProgressEvent_Continue += ProcData_RaiseLogsProgressEvent_Continue;
            // All three log reads start before any is awaited, so they run concurrently.
            var securityTask = ProcData.GetEventLogs("Security", "events-security");
            var applicationTask = ProcData.GetEventLogs("Application", "events-application");
            var systemTask = ProcData.GetEventLogs("System", "events-system");
            await securityTask;
            await applicationTask;
            await systemTask;
            LogsProgressLabel.Hide();
            // Already on the UI thread after await, so Invoke here runs inline.
            this.Invoke(new MethodInvoker(() =>
            {
                if (!Errors.ClosingApplication)
                {
                    CurrentProgressStage = 201;
                    logo.Width = Convert.ToInt32(CurrentProgressStage);
                    NextProgressStage = 280;
                }
                progressLabel.Text = "Gathering Machine and System Information";
            }));
            try
            {
                // Any failure is logged, and the later stages and the upload still run.
                await Task.Run(() => ProcData.GetSaveDataXML(), token);
            }
            catch (Exception e) { if (!Errors.ClosingApplication) Errors.GatherErrors("Error happened when gathering system information", e); }
            this.Invoke(new MethodInvoker(() =>
            {
                if (!Errors.ClosingApplication)
                {
                    CurrentProgressStage = 281;
                    logo.Width = Convert.ToInt32(CurrentProgressStage);
                    NextProgressStage = 300;
                }
                progressLabel.Text = "Exporting created XML to JSON";
            }));
            this.Invoke(new MethodInvoker(() =>
            {
                if (!Errors.ClosingApplication)
                {
                    CurrentProgressStage = 301;
                    logo.Width = Convert.ToInt32(CurrentProgressStage);
                    NextProgressStage = 320;
                }
                progressLabel.Text = "Combining Files to Create HTML";
            }));
            try
            {
                // HTML is built before JSON, although the labels announce JSON first.
                await Task.Run(() => ProcData.ToHTML(), token);
                await Task.Run(() => ProcData.ExportXMLtoJSON(), token);
            }
            catch (Exception e) { if (!Errors.ClosingApplication) Errors.GatherErrors("Error happened when creating HTML and JSON", e); }
            this.Invoke(new MethodInvoker(() =>
            {
                UploadProgressBar.Show();
                LblUploadProgress.Show();
                progressLabel.Text = "Uploading!";
                if (!Errors.ClosingApplication)
                {
                    CurrentProgressStage = 321;
                    logo.Width = Convert.ToInt32(CurrentProgressStage);
                    NextProgressStage = 359;
                }
            }));
            // Only *.json files in the top-level subfolders of the data folder are uploaded, one
            // at a time, each only if FileChecker accepts it. A missing data folder skips the
            // upload.
            if (System.IO.Directory.Exists(Errors.DirectoryList["data"]))
            {
                string[] dirs = System.IO.Directory.GetDirectories(Errors.DirectoryList["data"], "*", System.IO.SearchOption.TopDirectoryOnly);
                foreach (string dir in dirs)
                {
                    string[] UploadFiles = System.IO.Directory.GetFiles(dir, "*.json");
                    foreach (string FileName in UploadFiles)
                    {
                        string fileOnlyName = Path.GetFileName(FileName);
                        bool fileExists = Errors.FileChecker(fileOnlyName, "json", dir);
                        if (fileExists)
                        {
                            await UploadData(dir + @"\" + fileOnlyName);
                        }
                    }
                }
            }
            //Wait one second for uploading
            await Task.Delay(1000);
            this.Invoke(new MethodInvoker(() =>
            {
                UploadProgressBar.Hide();
                LblUploadProgress.Hide();
                GearsImage.Hide();
            }));
            this.Invoke(new MethodInvoker(() =>
            {
                if (!Errors.ClosingApplication)
                {
                    // Next equals Current here, so the slow-down calculation gets no usable range;
                    // the timer stops once the width reaches 359.
                    CurrentProgressStage = 359;
                    logo.Width = Convert.ToInt32(CurrentProgressStage);
                    NextProgressStage = 359;
                }
                LogsProgressLabel.Text = "Results are being processed...";
                LogsProgressLabel.Show();
                progressLabel.Text = "Finished! Please Wait for Results...";
            }));
            //Copy latest folder
            Errors.CloneDirectory(Errors.DirectoryList["latest"], Errors.DirectoryList["results"] + "result-date-time-" + DateTime.Now.ToString("MM-dd-yyyy") + "-" + DateTime.Now.ToString("HH-mm"));
            // Gives the user time to read the finished message before the results are opened.
            await Task.Delay(3000);
            Errors.OpenResult();
        }
        /// <summary>
        /// Animates the progress.
        /// </summary>
        public void AnimateProgress()
        {
            // Ticks start at 100 ms; ChangeInterval changes the interval after every tick.
            timer.Interval = 100;
            timer.Tick += AnimateProgressTick_Tick;
            timer.Start();
        }

        /// <summary>
        /// Changes the interval.
        /// </summary>
        private void ChangeInterval()
        {
            // Percentage of the way from the current stage start to the next, truncated. For
            // example, with Current 201, Next 280 and width 240: 39 / 79 * 100 = 49.4, giving 49.
            int stagePercent = (int)Math.Floor((logo.Width - CurrentProgressStage) / (NextProgressStage - CurrentProgressStage) * 100);
            if (logo.Width >= 359)
            {
                timer.Stop();
            }
            int result = 1;
            // Above 70%, the interval grows roughly with the square to slow the bar as it nears
            // the next stage. For example, 80 gives 80 * 20 = 1600 ms; integer division makes 81
            // give 81 * 20.
            if (stagePercent > 70)
            {
                result = stagePercent * (stagePercent / 4);
            }
            else
            {
                result += stagePercent;
            }
            // A width below the stage start gives a zero or negative result, which becomes a 10 ms
            // interval.
            timer.Interval = result <= 0 ? 10 : result;
        }

        /// <summary>
        /// Interval changer handler. Changes the timer interval on UI thread.
        /// </summary>
        private delegate void intervalChanger();
        /// <summary>
        /// Invokes interval handler delegate on UI thread and waits for method
        /// to complete before making 
        /// the thread handling this method to continue
        /// </summary>
        private void IntervalChange()
        {
            // Invoke needs a window handle, so this worker thread polls until one exists.
            while (!this.IsHandleCreated)
            {
                System.Threading.Thread.Sleep(100);
            }
            // Blocks the worker thread until ChangeInterval has finished on the UI thread.
            this.Invoke(new intervalChanger(ChangeInterval));
        }

        /// <summary>
        /// Changes the timer interval wrapper.
        /// </summary>
        private void ChangeTimerInterval()
        {
            IntervalChange();
        }

        /// <summary>
        /// Animates the progress tick tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void AnimateProgressTick_Tick(object sender, EventArgs e)
        {
                // A Forms timer ticks on the UI thread, so this Invoke runs inline.
                this.Invoke(new MethodInvoker(() =>
                {
                    // For example, a width of 180 gives 180 / 359 * 100 = 50.14%. Values of 101 or
                    // more are not shown.
                    var ProgressPercent = decimal.Round((decimal)logo.Width / 359 * 100, 2);
                    if (ProgressPercent < 101)
                    {
                        OverallProgress.Text = ProgressPercent.ToString() + "%";
                    }
                    logo.Width += 1;
                    // Each tick starts a new thread whose only job is to marshal the interval
                    // change back to the UI thread.
                    new Thread(ChangeTimerInterval).Start();
            }));
        }

        /// <summary>
        /// Uploads the data.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task UploadData(string FilePathName)
        {
            try
            {
                // Api runs on a pool thread, so its progress events arrive off the UI thread.
                await Task.Run(()=> { 
                    Api API = new Api();
                    API.RaiseProgressEvent += Progress_RaiseProgressEvent;
                    API.ProcessBigPost(FilePathName);
                });
            }
            catch
            {
                // The failure is only logged, so RunProgram continues with the next file.
                Console.WriteLine("api failed");
            }
        }

        /// <summary>
        /// handles <see cref="Api.RaiseProgressEvent"/>
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">contains occurred value of progress</param>
        private void Progress_RaiseProgressEvent(object sender, decimal e)
        {
            //Progress Bar
            this.Invoke(new Action(()=> UploadProgressBar.Value = (int)e));  
            // The progress value is truncated to int for the bar, which accepts only values within
            // its Minimum and Maximum (0 to 100 by default). The label shows the full decimal
            // value.
            this.Invoke(new Action(() => LblUploadProgress.Text = "Uploading Results: "+ e.ToString() + "%"));
        }

        /// <summary>
        /// Processes the data raise logs progress event continue.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ProcData_RaiseLogsProgressEvent_Continue(object sender, string e)
        {
            // Raised from the log-reading work, so the update is marshalled to the UI thread.
            this.Invoke(new Action(() => LogsProgressLabel.Text = e));
        }

        /// <summary>
        /// Systems the information panel.
        /// </summary>
        public void SystemInformationPanel()
        {
            string[] systemInformation = { "PC Name: " + HardwareInfo.GetComputerName(), "Account Name: " + HardwareInfo.GetAccountName(), "MotherBoard: " + HardwareInfo.GetBoardMaker() + " - " + HardwareInfo.GetBoardProductId(), "System UUID: " + HardwareInfo.Uuid(), "Operating System Information: " + HardwareInfo.GetOSInformation(), "Processor Information: " + HardwareInfo.GetProcessorInformation(), string.Empty };
            // Lines are separated by "\r"; the trailing empty entry leaves a final separator.
            PanelSysInfo.Text = string.Join("\r", systemInformation);
        }

        /// <summary>
        /// Cancel on mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void CancelBtn_OnMouseEnter(object sender, EventArgs e)
        {
            CancelBtn.Image = Rentaro.Properties.Resources.cancel_btn_hover;
        }

        /// <summary>
        /// Cancel on mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void CancelBtn_OnMouseLeave(object sender, EventArgs e)
        {
            CancelBtn.Image = Rentaro.Properties.Resources.cancel_btn;
        }

        /// <summary>
        /// Cancel on mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void CancelBtn_OnMouseDown(object sender, EventArgs e)
        {
            CancelBtn.Image = Rentaro.Properties.Resources.cancel_btn_active;
        }

        /// <summary>
        /// Cancel on mouse up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void CancelBtn_OnMouseUp(object sender, EventArgs e)
        {
            // RunProgram checks this flag before each stage, so the logo is no longer reset to
            // stage widths after a cancel.
            Errors.ClosingApplication = true;
            CancelBtn.Image = Rentaro.Properties.Resources.cancel_btn;
            CancelLabel.Text = "Please Wait";
            // Show makes the control visible despite Visible = false. It is placed over the cancel
            // area before being brought to the front.
            MainUserControl uc = new MainUserControl
            {
                Top = 386,
                Left = 19,
                Visible = false
            };

            uc.Show();
            this.Controls.Add(uc);
            uc.BringToFront();
            this.Invoke(new MethodInvoker(() =>
            {
                // Fills the logo to full width to show 100%. The same handler is wired to
                // CancelLabel, which has no MouseLeave handler.
                logo.Width = 359;
            }));
            timer.Stop();
        }
    }
}
