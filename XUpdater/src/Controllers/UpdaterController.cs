/*
 * Runs a self-update driven by HTTP. A POST with a version and a URL opens a small progress window
 * on a background thread and downloads that version's zip into the program's folder. It then
 * checks and unpacks the zip, kills a fixed list of processes, copies the unpacked tree two
 * folders up, deletes the folder and the archive, and starts corsair.exe. Progress lives in static
 * fields, which GET returns as JSON and ProgressUpdaterAsync also pushes into the window. Each
 * step after the download needs the one before it, and most wrap their file work in Retry.Do with
 * a 10-second interval and 15 as the last argument.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Downloader;
using Ionic.Zip;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Forms = System.Windows.Forms;

namespace XUpdater.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class UpdaterController : ControllerBase
    {
        /// <summary>
        /// Folder of the running executable with a trailing backslash, so later code can append
        /// names directly: "C:\app\" + "2.1" + ".zip" gives C:\app\2.1.zip.
        /// </summary>
        private static readonly string baseDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\";
        /// <summary>
        /// Set to true only at the end of AfterDownloadAsync and reported by Get as "done".
        /// </summary>
        public static bool updateDone = false;
        /// <summary>
        /// The controls are static so the static ProgressUpdaterAsync can reach them from any
        /// request, and one window per process shows them.
        /// </summary>
        public static Label messageLabel = new Label
        {
            Left = 0,
            Width = 290,
            Height = 15,
            Top = 55,
            Text = ""
        };
        public static Label progressLabel = new Label
        {
            Left = 0,
            Width = 290,
            Height = 15,
            Top = 75,
            Text = ""
        };

        public static Button CloseButton = new Button()
        {
            Location = new System.Drawing.Point(90, 120),
            Cursor = Forms.Cursors.Hand,

            ForeColor = System.Drawing.Color.Black,
            Size = new System.Drawing.Size(106, 30),
            TabIndex = 26,
            Text = "Cancel / Close",
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
            Name = "CloseButton"
        };
        /// <summary>
        /// Set under formLock in PostAsync so the window is started at most once; nothing resets
        /// it.
        /// </summary>
        public static bool IsTaskRunning { get; set; }
        /// <summary>
        /// Filled by DownloadProgressChanged in the 0 to 40 range, then raised by
        /// AfterDownloadAsync up to 100.
        /// </summary>
        public static int ProgressPercentage { get; set; }
        public static string ProgressMessage { get; set; }
        public static ProgressBar ProgressBar = new ProgressBar();
        /// <summary>
        /// The zip and the extracted folder both sit in baseDir, and the copy goes two folders
        /// above it, where corsair.exe is started.
        /// </summary>
        private string zipPath = baseDir;
        private string extractPath = baseDir;
        private string cloneSource = baseDir;
        private string cloneDestination = baseDir + @"..\..\";
        private string exePath = baseDir + @"..\..\corsair.exe";
        /// <summary>
        /// Each request gets its own value, so the step methods take it as a parameter instead of
        /// reading shared state.
        /// </summary>
        private JObject PostedJSON;
        private static readonly object formLock = new object();

        /// <summary>
        /// Builds the window and blocks in ShowDialog until it closes; PostAsync runs it through
        /// Task.Run so the request is not held up.
        /// </summary>
        [STAThread]
        public static void MainForm()
        {
            // A second copy of this program ends at once with exit code 1.
            if (IsXUpdaterRunning()) Environment.Exit(1);
            try
            {
                Application.EnableVisualStyles();
                System.Windows.Forms.Form MainForm = new System.Windows.Forms.Form()
                {
                    FormBorderStyle = FormBorderStyle.FixedSingle,
                    Text = "Updating Software",
                    StartPosition = FormStartPosition.CenterScreen,
                    Height = 200,
                    Width = 300,
                    Icon = new System.Drawing.Icon(baseDir + @"corsair-icon.ico")
                };
                // Added once per process, since MainForm only runs while IsTaskRunning was still
                // false.
                CloseButton.MouseClick += new MouseEventHandler(CloseButton_MouseClick);
                messageLabel.AutoSize = false;
                messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                progressLabel.AutoSize = false;
                progressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                ProgressBar.Location = new System.Drawing.Point(40, 100);
                ProgressBar.Name = "progressBar";
                ProgressBar.Size = new System.Drawing.Size(200, 2);
                ProgressBar.TabIndex = 20;
                ProgressBar.UseWaitCursor = true;

                PictureBox picture = new PictureBox()
                {
                    ImageLocation = baseDir + @"corsair-logo.png",
                    SizeMode = PictureBoxSizeMode.AutoSize,
                    Location = new System.Drawing.Point(20, 10)
                };
                MainForm.Controls.Add(picture);
                MainForm.Controls.Add(CloseButton);
                MainForm.Controls.Add(messageLabel);
                MainForm.Controls.Add(progressLabel);
                MainForm.Controls.Add(ProgressBar);
                // ShowDialog runs the message loop on this thread, and the controls' handles exist
                // only from here on, which the IsHandleCreated checks in ProgressUpdaterAsync
                // depend on.
                MainForm.ShowDialog();
            }
            catch (Exception e)
            {
                // A failure such as a missing icon file is only printed; the window is not shown,
                // but the update in PostAsync goes on.
                Console.WriteLine(e);
            }
        }
        private static bool IsXUpdaterRunning()
        {
            String thisprocessname = Process.GetCurrentProcess().ProcessName;
            // The current process counts itself, so a count of 1 means no other copy and gives
            // false.
            if (Process.GetProcesses().Count(p => p.ProcessName == thisprocessname) > 1) return true;
            return false;
        }
        [HttpGet]
        public string Get()
        {
            // For example {"percent":40,"message":"Downloading...","done":false}; before any step
            // has run, message is null.
            return JsonConvert.SerializeObject(new { percent = ProgressPercentage, message = ProgressMessage, done = updateDone });
        }
        [HttpPost]
        public async Task<string> PostAsync([FromBody] JsonElement body)
        {
            // The check and the set happen under one lock, so two simultaneous POSTs start only
            // one window.
            lock (formLock)
            {
                if (!IsTaskRunning) Task.Run(() => MainForm());
                IsTaskRunning = true;
            }
            Console.WriteLine("Is task running? {0}", IsTaskRunning);
            // The body is turned back into text and parsed again with Newtonsoft so the steps can
            // read it as a JObject.
            PostedJSON = (JObject)JsonConvert.DeserializeObject(body.ToString());
            // This verification value ends the updater with exit code 1 instead of starting an
            // update.
            if (PostedJSON?.Value<string>("verification") == "front-done")
            {
                Console.WriteLine(PostedJSON.Value<string>("verification"));
                Environment.Exit(1);
                return ProgressMessage;
            }
            Console.WriteLine(PostedJSON);
            try
            {
                // With baseDir C:\app\ and version "2.1" this is C:\app\2.1.zip, the same path
                // AfterDownloadAsync validates and CleanUpZipArchive deletes.
                string file = zipPath + PostedJSON?.Value<string>("version") + ".zip";
                // The version names the archive and its folder, which stay inside this program's folder.
                string folder = Path.GetFullPath(extractPath + PostedJSON?.Value<string>("version"));
                // GetFullPath resolves "..", so a version of "..\x" leaves the folder and throws.
                // An empty version gives extractPath itself and throws too. Either exception ends
                // in the catch below.
                if (!folder.StartsWith(extractPath) || folder == extractPath) throw new ArgumentException("The version leaves " + extractPath);
                // A missing or relative URL makes the Uri constructor throw, which leads to the
                // catch below.
                string url = new Uri(PostedJSON?.Value<string>("url")).ToString();
                IDownload download = DownloadBuilder.New()
                                  .WithUrl(url)
                                  .WithDirectory(@"C:\temp")
                                  .WithFileName(file)
                                  .WithConfiguration(new DownloadConfiguration())
                                  .Build();
                download.DownloadProgressChanged += DownloadProgressChanged;
                download.DownloadFileCompleted += DownloadFileCompleted;
                download.DownloadStarted += DownloadStarted;
                download.ChunkDownloadProgressChanged += ChunkDownloadProgressChanged;
                // The steps start only after the download task finishes; a download error surfaces
                // here as an exception.
                await download.StartAsync();
                Console.WriteLine("Download finished starting other processes");
                await AfterDownloadAsync();
                return PostedJSON?.ToString();
            }
            catch (Exception ex)
            {

                // Any failure in the download or in a step that throws ends the process with code
                // 1, so the caller gets no response body.
                Console.WriteLine("Unable to apply updates... {0}", ex);
                Environment.Exit(1);
                return "oops";
            }
        }

        private static void CloseButton_MouseClick(object sender, MouseEventArgs e)
        {
            Environment.Exit(1);
        }

        private void ChunkDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }
        private void DownloadStarted(object sender, DownloadStartedEventArgs e)
        {
            ProgressMessage = "Downloading!..";
            Console.WriteLine("Downloading!..");
        }
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ProgressMessage = "Download Finished!..";
            Console.WriteLine("Download Finished!..");
        }

        /// <summary>
        /// Raised for each block received. It scales the download to 0 to 40 percent, so 50 percent
        /// downloaded shows as 20. Being async void, its awaited update is not awaited by the
        /// downloader.
        /// </summary>
        private async void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // 1% - 40% progress allocation
            Console.Write("\r{0}%   ", ProgressPercentage);
            ProgressPercentage = (int)Math.Round(e.ProgressPercentage * .40);
            await ProgressUpdaterAsync((int)Math.Round(e.ProgressPercentage * .40), "Downloading...");
        }
        /// <summary>
        /// Each step raises the percentage by a random 1 to 4 or 5 to 9, since Next excludes its
        /// upper bound. From 40 the six steps reach between 62 and 84 before the final 100, so the
        /// value stays within 100. When the download reached 40, each of the seven updates also
        /// waits 3 seconds.
        /// </summary>
        public async Task AfterDownloadAsync()
        {
            Random rnd = new Random();
            Console.WriteLine("Validating Zip Archive...");
            await ProgressUpdaterAsync(ProgressPercentage + rnd.Next(1, 5), "Validating Zip Archive...");
            // A corrupt archive restarts the application and exits with code 0. A missing archive
            // makes IsZipValid throw instead, which ends in PostAsync's catch.
            if (!IsZipValid(zipPath + PostedJSON?.Value<string>("version") + ".zip"))
            {
                Forms.Application.Restart();
                Environment.Exit(0);
            }
            Console.WriteLine("Unzipping...");
            await ProgressUpdaterAsync(ProgressPercentage + rnd.Next(1, 5), "Unzipping...");
            UnzipArchive(zipPath, extractPath, PostedJSON);

            Console.WriteLine("Closing Processes...");
            await ProgressUpdaterAsync(ProgressPercentage + rnd.Next(5, 10), "Closing Processes...");
            // The listed programs are killed before their files are overwritten by ApplyUpdates.
            CloseProcesses();

            Console.WriteLine("Applying updates...");
            await ProgressUpdaterAsync(ProgressPercentage + rnd.Next(5, 10), "Applying updates...");
            ApplyUpdates(cloneSource, cloneDestination, PostedJSON);

            Console.WriteLine("Cleaning Up folders...");
            await ProgressUpdaterAsync(ProgressPercentage + rnd.Next(5, 10), "Cleaning Up folders...");
            // Cleanup runs only after the copy, since ApplyUpdates reads from the extracted
            // folder.
            CleanUpFolder(extractPath, PostedJSON);

            Console.WriteLine("Cleaning Up archives...");
            await ProgressUpdaterAsync(ProgressPercentage + rnd.Next(5, 10), "Cleaning Up archives...");
            CleanUpZipArchive(zipPath, PostedJSON);

            Console.WriteLine("Update finished, Please wait...");
            await ProgressUpdaterAsync(100, "Update finished, Please wait...");
            updateDone = true;
            // Started only after updateDone is set, so a GET can already report done.
            Process.Start(exePath);
            Console.WriteLine("Done! Waiting for front end verification...");
        }
        /// <summary>
        /// Percent must stay in 0 to 100, the bar's default range, or setting Value throws. Each
        /// control is updated through Invoke on the window's thread and skipped while its handle
        /// does not exist, so updates before the window appears only change the static fields.
        /// </summary>
        public static async Task ProgressUpdaterAsync(int percent, string message)
        {
            if (percent >= 40) { await Task.Delay(3000); }
            ProgressPercentage = percent;// this line will break the progress bar update checker in the front end if it exceeds 100
            ProgressMessage = message;
            if (ProgressBar.IsHandleCreated) { ProgressBar.Invoke((MethodInvoker)delegate { ProgressBar.Value = percent; }); }
            if (messageLabel.IsHandleCreated) { messageLabel.Invoke((MethodInvoker)delegate { messageLabel.Text = message; }); }
            if (progressLabel.IsHandleCreated) { progressLabel.Invoke((MethodInvoker)delegate { progressLabel.Text = percent.ToString() + "%"; }); }
        }
        /// <summary>
        /// Unpacks version.zip into a folder named after the version. If the retries still fail,
        /// the process ends with code 1.
        /// </summary>
        public static void UnzipArchive(string zipPath, string extractPath, JObject PostedJSON)
        {
            try
            {
                Retry.Do(
                action: () => Zipper("unzip",
                zipPath + PostedJSON?.Value<string>("version") + ".zip",
                extractPath + PostedJSON?.Value<string>("version")
                ),
                retryInterval: TimeSpan.FromSeconds(10),
                15);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Unable to unzip archive... {0}", ex);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Only the "unzip" action does anything; any other value returns without work. The rethrow
        /// lets Retry.Do see the failure and try again.
        /// </summary>
        public static void Zipper(string Action, string source, string destination)
        {

            if (Action == "unzip")
            {
                try
                {
                    using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(source))
                    {
                        zip.ExtractAll(destination);
                    }
                }
                catch (Exception ex)
                {

                    Console.WriteLine(ex);
                    throw;
                }

            }
        }
        public static void CloseProcesses()
        {
            // Taken once, so a retry goes over the same snapshot and never sees processes started
            // after it.
            Process[] processlist = Process.GetProcesses();
            string[] closeables = new[] { "Corsair Diagnostics", "Corsair64", "Browser" };
            try
            {
                foreach (string closeable in closeables)
                {
                    Retry.Do(
                    action: () =>
                    {
                        foreach (Process process in processlist.Where(p => p.ProcessName == closeable))
                        {
                            process.Kill();
                            process.WaitForExit();
                        }
                    },
                    retryInterval: TimeSpan.FromSeconds(10),
                    15);
                }
            }
            catch (Exception ex)
            {

                // Unlike the other steps, a failure here is only logged and the update continues.
                Console.WriteLine("Unable to close application... {0}", ex);
            }

        }
        /// <summary>
        /// Copies baseDir\version over the folder two levels up; if the retries fail, the process
        /// ends with code 1.
        /// </summary>
        public static void ApplyUpdates(string cloneSource, string cloneDestination, JObject PostedJSON)
        {
            try
            {
                Retry.Do(
                action: () => CloneDirectory(cloneSource + PostedJSON?.Value<string>("version"), cloneDestination),
                retryInterval: TimeSpan.FromSeconds(10),
                15);
            }
            catch (Exception ex)
            {

                Console.WriteLine("Unable to apply updates... {0}", ex);
                Environment.Exit(1);
            }
        }
        /// <summary>
        /// Recurses into subfolders first, creating each missing one, so C:\app\2.1\bin\x.dll lands
        /// in destination\bin\x.dll. A file that cannot be overwritten keeps its old copy and the
        /// rest goes on. A missing source folder throws from GetDirectories.
        /// </summary>
        public static void CloneDirectory(string source, string destination)
        {
            foreach (var directory in Directory.GetDirectories(source))
            {
                var destinationDirectory = Path.GetFileName(directory);
                if (!Directory.Exists(Path.Combine(destination, destinationDirectory)))
                {
                    Directory.CreateDirectory(Path.Combine(destination, destinationDirectory));
                }

                CloneDirectory(directory, Path.Combine(destination, destinationDirectory));
            }

            foreach (var file in Directory.GetFiles(source))
            {
                try
                {
                    System.IO.File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), overwrite: true);
                }
                catch
                {
                    Console.WriteLine("SKIPPING {0} FILE, CANNOT OVERWRITE", file);
                }

            }
        }
        /// <summary>
        /// Deletes the extracted folder recursively; if it stays locked after the retries, that is
        /// only logged.
        /// </summary>
        public static void CleanUpFolder(string extractPath, JObject PostedJSON)
        {
            if (Directory.Exists(extractPath + PostedJSON?.Value<string>("version")))
            {
                try
                {
                    Retry.Do(
                    action: () => Directory.Delete(extractPath + PostedJSON?.Value<string>("version"), true),
                    retryInterval: TimeSpan.FromSeconds(10),
                    15);
                }
                catch (Exception ex)
                {

                    Console.WriteLine("Can not delete unzipped folder. It's locked {0}", ex);

                }

            }
        }
        /// <summary>
        /// Deletes the downloaded archive; a failure after the retries is only logged.
        /// </summary>
        public static void CleanUpZipArchive(string zipPath, JObject PostedJSON)
        {
            if (System.IO.File.Exists(zipPath + PostedJSON?.Value<string>("version") + ".zip"))
            {

                try
                {
                    Retry.Do(
                    action: () => System.IO.File.Delete(zipPath + PostedJSON?.Value<string>("version") + ".zip"),
                    retryInterval: TimeSpan.FromSeconds(10),
                    15);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Can not delete zip archive. It's locked {0}", ex);
                }
            }
        }
        /// <summary>
        /// Returns its second argument unchanged when the path exists as a file or a folder, else
        /// "not found"; for example ("C:\app", "dir") gives "dir".
        /// </summary>
        public static string FileFolderExists(string PathFileDirectoryName, string FileOrDirectory)
        {
            if (System.IO.File.Exists(PathFileDirectoryName))
            {
                return FileOrDirectory;
            }
            else if (Directory.Exists(PathFileDirectoryName))
            {
                return FileOrDirectory;
            }
            return "not found";
        }
        /// <summary>
        /// Tries an exclusive read; any IOException, including FileNotFoundException for a missing
        /// file, gives true. Other exceptions such as UnauthorizedAccessException propagate.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            try
            {
                using FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
                stream.Close();
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// OpenRead parses the archive's directory, and a file that is not a valid zip throws
        /// InvalidDataException, giving false. Other errors, such as a missing file, reach the
        /// caller.
        /// </summary>
        public static bool IsZipValid(string path)
        {
            try
            {

                using (var archive = System.IO.Compression.ZipFile.OpenRead(path))
                {
                    var entries = archive.Entries;
                    return true;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }
        /// <summary>
        /// Waits at most one second for the process with that id. An id with no process throws
        /// ArgumentException and skips the wait, and the application is started either way.
        /// </summary>
        private static void RestartApp(int pid, string applicationName)
        {
            // Wait for the process to terminate
            Process process = null;
            try
            {
                process = Process.GetProcessById(pid);
                process.WaitForExit(1000);
            }
            catch (ArgumentException)
            {
                // the process is no longer running
            }
            Process.Start(applicationName, "");
        }
    }
}
