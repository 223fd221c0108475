/*
 * Prepares the support folder tree beside the executable for a run, gathers external tool reports
 * into it, checks startup conditions, logs errors and finally hands off to a report viewer.
 * DispErrors drives the setup in a fixed order: it clears old results, creates the folders, copies
 * template assets, pulls external XML reports through a staging folder into the data folder, and
 * then runs the startup checks. All paths come from the static DirectoryList, and the session and
 * USB fields are static state filled in by ErrorList. GatherErrors appends to a versioned log file
 * and is the error sink for every step that catches failures. OpenResult removes empty data
 * subfolders and then either exits or starts UXReport.exe.
 */
using Rentaro.Classes;
using TalriNia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Rentaro
{
    class Errors
    {
        /// <summary>
        /// Folder of the running assembly; every DirectoryList path is built from it, and most end
        /// in a backslash so callers append file names by plain concatenation. For "outside",
        /// C:\App\bin combined with ..\ resolves to C:\App\, the folder searched for sibling tool
        /// folders.
        /// </summary>
        public static string supportDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Read by OpenResult to exit without launching the viewer, and by the splash screen to
        /// cancel its timer task.
        /// </summary>
        public static bool ClosingApplication = false;
        public static Dictionary<string, string> DirectoryList = new Dictionary<string, string>()
        {
            {"latest", $"{supportDir}\\support\\latest-result\\" },
            {"uxreport", $"{supportDir}\\support\\uxreport\\" },
            {"results", $"{supportDir}\\support\\results\\" },
            {"data", $"{supportDir}\\support\\data\\" },
            {"log", $"{supportDir}\\support\\log\\" },
            {"template", $"{supportDir}\\support\\template\\" },
            {"external", $"{supportDir}\\support\\external-xml-data-files\\" },
            {"outside", Path.GetFullPath(Path.Combine(supportDir, @"..\"))}
        };


        /// <summary>
        /// Filled by ErrorList from the drive's registration JSON; left unchanged if reading or
        /// parsing fails.
        /// </summary>
        public static string USB_ID;
        public static string USB_PNP_DEVICE_ID;
        public static string User_id;
        /// <summary>
        /// Replaced on every ErrorList call and used as the name of a new subfolder under the data
        /// folder.
        /// </summary>
        public static string SessionHash;

        /// <summary>
        /// Each of the length characters is drawn from 26 uppercase letters and 10 digits and then
        /// lowercased, so the result contains only a-z and 0-9. ErrorList asks for 40, and a length
        /// of 0 gives an empty string.
        /// </summary>
        public static string SessionHashGenerator(int length)
        {
            var builder = new StringBuilder();
            Random random = new Random();
            var randomizedCharArray = Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray();
            return new string(randomizedCharArray).ToLower();
        }

        /// <summary>
        /// The order matters: latest-result is deleted before CreateDirectories recreates it empty.
        /// Assets are cloned only afterwards, because CloneDirectory silently copies nothing when
        /// the destination's parent folder is missing.
        /// </summary>
        public List<string> DispErrors()
        {
            //cleaning files and folder if exist.
            if (Directory.Exists(DirectoryList["latest"]))
            {
                // A locked folder is only logged, and setup continues with whatever content
                // remains.
                try { Directory.Delete(DirectoryList["latest"], true); }
                catch { GatherErrors("Can not delete 'latest-result' folder. It's locked"); }
            }
            if (Directory.Exists(DirectoryList["data"]))
            {
                // Only top-level .xml files are removed, so moved-in reports cannot collide with
                // old ones; session subfolders stay until CleanUpFolders.
                Directory.EnumerateFiles(DirectoryList["data"], "*.xml").ToList().ForEach(x => System.IO.File.Delete(x));
            }

            this.CreateDirectories();
            //copy template assets to latest result folder
            CloneDirectory(DirectoryList["template"] + "assets", DirectoryList["latest"] + "assets");
            CopyExternalXMLResults();
            // Besides the error list, this sets SessionHash and the user and USB fields as a side
            // effect.
            List<string> errors = ErrorList();

            return errors;
        }

        /// <summary>
        /// Works in two stages: GatherExternalXML stages renamed reports in the external folder,
        /// then every file there is moved into data under the same name. On failure the error is
        /// logged and the external folder is recreated; files moved before the failure stay in
        /// data.
        /// </summary>
        public void CopyExternalXMLResults()
        {
            GatherExternalXML();

            try
            {
                string[] fileList = Directory.GetFiles(DirectoryList["external"]);
                foreach (string s in fileList)
                {
                    string fName = Path.GetFileName(s);
                    File.Move(s, DirectoryList["data"] + fName);
                }

            }
            catch (Exception e)
            {
                GatherErrors("Can not move external reports to the data folder", e);
                Directory.CreateDirectory(DirectoryList["external"]);
            }
        }

        public static void GatherExternalXML()
        {
            string[] l = new string[] { "QTW", "WSTPUSB", "UAV" };
            string xmlfilename = "";
            string filedir = "";
            foreach (string ext in l)
            {
                if (ext == "QTW")
                {
                    xmlfilename = "result.xml";
                    filedir = "\\support\\Reports";
                }
                if (ext == "WSTPUSB")
                {
                    xmlfilename = "wstpusb_rentaro.xml";
                    filedir = "\\BIN64";
                }
                if (ext == "UAV")
                {
                    xmlfilename = "UAVMalwareScanner.xml";
                    filedir = "\\BIN64";
                }

                try
                {

                    bool fileFound = false;
                    // The newest file is used only to learn whether the folder holds any files; an
                    // empty folder skips the name check, so nothing is moved.
                    FileInfo i = new DirectoryInfo(DirectoryList["outside"] + ext + filedir).GetFiles().OrderByDescending(d => d.LastWriteTimeUtc).FirstOrDefault();
                    if (i != null)
                    {
                        fileFound = FileChecker(xmlfilename, "xml", DirectoryList["outside"] + ext + filedir + "\\");
                    }


                    string fileDirectory = DirectoryList["outside"] + ext + filedir + "\\";

                    if (fileFound)
                    {
                        //move the file to external result folder and rename it
                        try
                        {
                            // File.Move does not overwrite, so an earlier staged copy is deleted
                            // first.
                            if (File.Exists(DirectoryList["external"] + ext.ToLower() + ".xml"))
                            {
                                File.Delete(DirectoryList["external"] + ext.ToLower() + ".xml");
                            }
                            File.Move(fileDirectory + xmlfilename, DirectoryList["external"] + ext.ToLower() + ".xml");

                        }
                        catch (Exception ex)
                        {
                            GatherErrors("Can not delete file", ex);
                        }

                    }
                }
                catch (Exception ex)
                {
                    GatherErrors("Can not move, rename or delete " + ext + " report file", ex);
                }
            }


        }

        /// <summary>
        /// Copies recursively: each subfolder is created if absent and then copied in turn, and
        /// files overwrite existing copies. The guards test only the parent folders of source and
        /// destination, and return without copying anything.
        /// </summary>
        public static void CloneDirectory(string source, string destination)
        {
            if (!Directory.Exists(Path.GetDirectoryName(source)))
            {
                return;
            }
            if (!Directory.Exists(Path.GetDirectoryName(destination)))
            {
                return;
            }

            foreach (string directory in Directory.GetDirectories(source))
            {
                var folder = Path.GetFileName(directory);
                if (!Directory.Exists(Path.Combine(destination, folder)))
                {
                    Directory.CreateDirectory(Path.Combine(destination, folder));
                }
                CloneDirectory(directory, Path.Combine(destination, folder));
            }
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
            }
        }

        /// <summary>
        /// CreateDirectory does nothing for folders that already exist and creates the missing
        /// parent support folder. The uxreport and template folders are not created here.
        /// </summary>
        private void CreateDirectories()
        {
            List<string> l = new List<string>();
            l.Add(DirectoryList["log"]);
            l.Add(DirectoryList["data"]);
            l.Add(DirectoryList["latest"]);
            l.Add(DirectoryList["results"]);
            l.Add(DirectoryList["external"]);
            foreach (string dir in l)
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// Each call makes a new session hash and folder, so calling it again through
        /// StringifyErrors creates a second session folder. Any exception while reading or parsing
        /// the drive JSON, such as missing usb_data, adds "Unregistered drive..." and leaves the
        /// remaining fields unread. An empty list means every check passed.
        /// </summary>
        public List<string> ErrorList()
        {
            SessionHash = SessionHashGenerator(40);
            Directory.CreateDirectory(DirectoryList["data"] + SessionHash);
            List<string> err = new List<string>();
            try
            {
                User_id = JsonConvert.DeserializeObject<dynamic>(UXProtection.ReadDrive())["user_id"];
                USB_ID = JsonConvert.DeserializeObject<dynamic>(UXProtection.ReadDrive())["usb_data"]["serial"];
                USB_PNP_DEVICE_ID = JsonConvert.DeserializeObject<dynamic>(UXProtection.ReadDrive())["usb_data"]["pnpdeviceid"];

                Console.WriteLine(User_id);
                Console.WriteLine(USB_ID);
                Console.WriteLine(USB_PNP_DEVICE_ID);


            }
            catch
            {
                err.Add("Unregistered drive...");
                Console.WriteLine("User ID is missing...");
            }

            if (IsRentaroRunning())
            {
                err.Add("Rentaro already running...");
            }
            return err;
        }
        public static bool IsUXDiscoveryRunning()
        {
            string processname = "UXDMenu";
            // True only when more than one process has this name, so a single running instance
            // returns false.
            if (Process.GetProcesses().Count(p => p.ProcessName == processname) > 1)
            {
                return true;
            }
            else
                return false;
        }

        private bool IsRentaroRunning()
        {
            string thisprocessname = Process.GetCurrentProcess().ProcessName;
            // The count includes this process itself, so a result above 1 means another copy is
            // running.
            if (Process.GetProcesses().Count(p => p.ProcessName == thisprocessname) > 1)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Each message is prefixed with a carriage return, so ["a","b"] gives "\ra\rb" and an
        /// empty list gives "".
        /// </summary>
        public string StringifyErrors()
        {
            List<string> l = ErrorList();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < l.Count; i++)
            {
                sb.Append("\r" + l[i]);
            }
            return sb.ToString();
        }
        public string StringifyArgs(string[] args)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < args.Length; i++)
            {
                sb.Append("\r" + args[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Lists the top-level files that have the extension and looks for an exact, case-sensitive
        /// name match with List.Contains. A missing directory throws instead of returning false.
        /// </summary>
        public static bool FileChecker(string FileName, string FileExtension, string directory)
        {
            DirectoryInfo d = new DirectoryInfo(directory);
            FileInfo[] fileinfo = d.GetFiles("*." + FileExtension);

            List<string> filelist = new List<string>();

            foreach (FileInfo file in fileinfo)
            {
                filelist.Add(file.Name);

            }
            if (filelist.Contains(FileName))
            {
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// The log file name carries the version, and the banner is written only when the file did
        /// not exist before appending. Entries with an exception are framed by separator lines, and
        /// plain messages take one timestamped line.
        /// </summary>
        public static void GatherErrors(string CustomMessage, Exception ex = null)
        {
            try
            {
                bool fileExists = FileChecker("Rentaro-v" + Program.SoftwareVersion + "-error-log.txt", "txt", Errors.DirectoryList["log"]);

                string LogFilePath = Errors.DirectoryList["log"] + "Rentaro-v" + Program.SoftwareVersion + "-error-log.txt";
                using (FileStream fs = new FileStream(LogFilePath, FileMode.Append))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        if (!fileExists)
                        {
                            sw.WriteLine("######################################################################");
                            sw.WriteLine("##########################[ Rentaro v" + Program.SoftwareVersion + " ]###########################");
                            sw.WriteLine("######################################################################");
                            sw.WriteLine(" ");
                        }

                        if (ex != null)
                        {
                            sw.WriteLine("");
                            sw.WriteLine("=====================================================================>");
                            sw.WriteLine(DateTime.Now.ToString() + " | " + CustomMessage);
                            sw.WriteLine("=====================================================================>");
                            sw.WriteLine(ex);
                            sw.WriteLine("=====================================================================>");
                            sw.WriteLine("");
                        }
                        else
                        {
                            sw.WriteLine(DateTime.Now.ToString() + " | " + CustomMessage);
                        }

                    }
                }
            }
            catch (IOException exc)
            {
                // IOException also covers a missing log folder, which FileChecker reports by
                // throwing. In silent mode the failure is dropped without notice.
                if (!Program.isSilent)
                {
                    System.Windows.Forms.MessageBox.Show(exc.Message);
                }
            }

        }

        /// <summary>
        /// Stops at the first entry found; a folder that holds only empty subfolders still counts
        /// as not empty.
        /// </summary>
        public static bool IsDirectoryEmpty(string path)
        {
            // Does any entry exist?
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Only top-level subfolders of data are checked, which removes session folders left empty
        /// by ErrorList.
        /// </summary>
        public static void CleanUpFolders()
        {
            if (Directory.Exists(DirectoryList["data"]))
            {
                string[] subDirs = Directory.GetDirectories(DirectoryList["data"], "*", SearchOption.TopDirectoryOnly);
                foreach (string xmldir in subDirs)
                {
                    if (IsDirectoryEmpty(xmldir))
                    {
                        try { Directory.Delete(xmldir, true); }
                        catch { GatherErrors("Can not delete " + xmldir + " folder"); }
                    }
                }
            }

        }

        public static void OpenResult()
        {
            // Cleanup runs before the closing check, so it happens on both paths.
            CleanUpFolders();
            // A closing application ends here, without launching the viewer.
            if (Errors.ClosingApplication)
            {
                System.Windows.Forms.Application.Exit();
                return;
            }
            // If the viewer is missing, only a console message is written and the application is
            // not exited.
            if (FileChecker("UXReport.exe", "exe", DirectoryList["uxreport"]))
            {
                string path = DirectoryList["uxreport"] + "UXReport.exe";
                Process.Start(path);
                System.Windows.Forms.Application.Exit();
            }
            else
                Console.WriteLine("file not found");
        }
    }
}
