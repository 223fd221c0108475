/*
 * Finds and clears files with the Windows Restart Manager. WhoIsLocking opens a session keyed by a
 * new GUID and registers one path. It then asks for the list of processes holding that path and
 * turns their IDs into Process objects. IterateToDelete walks the files directly inside the parent
 * of the executable's folder. For each file it kills whatever holds it, waits for that process to
 * exit, deletes the file and prints a line. LocalProcessKill ends every process with a given name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace XUpdater
{
    public class FileUtil
    {
        /// <summary>
        /// Folder of the running executable, with a trailing backslash, computed once;
        /// IterateToDelete appends "..\" to reach its parent.
        /// </summary>
        private static readonly string baseDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\";

        // See Win32 ... Restart Manager ... Ending a Restart Manager Session
        private const int RmRebootReasonNone = 0;
        /// <summary>
        /// Name lengths without the terminator; RM_PROCESS_INFO adds one for it, giving buffers of
        /// 256 and 64 characters.
        /// </summary>
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        private enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// Sequential layout keeps the fields in the order the native call writes them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames, uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// The Unicode charset makes the ByValTStr fields fixed-length wide-character buffers, so
        /// each array element has the size the native list expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// Find out what process(es) have a lock on the specified file.
        /// </summary>
        /// <param name="path">Path of the file.</param>
        /// <returns>Processes locking the file</returns>
        /// <remarks>See also:
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa373661(v=vs.85).aspx
        /// </remarks>
        public static List<System.Diagnostics.Process> WhoIsLocking(string path)
        {
            uint handle;
            // A fresh GUID string as the key gives each call its own session.
            string key = Guid.NewGuid().ToString();
            List<System.Diagnostics.Process> processes = new List<System.Diagnostics.Process>();

            int res = RmStartSession(out handle, 0, key);
            // The session never started, so the exception is thrown before the try and
            // RmEndSession is not called.
            if (res != 0) throw new Exception("Could not begin restart session.  Unable to determine file locker.");

            try
            {
                uint pnProcInfoNeeded = 0,
                  pnProcInfo = 0,
                  lpdwRebootReasons = RmRebootReasonNone;

                string[] resources = new string[] { path }; // Just checking on one resource.

                // Only the one file is registered; no applications or services, hence the zero
                // counts and nulls.
                res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

                if (res != 0) throw new Exception("Could not register resource.");

                //Note: there's a race condition here -- the first call to RmGetList() returns
                //      the total number of process. However, when we call RmGetList() again to get
                //      the actual processes this number may have increased.
                res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

                // The first call passed a null array with size zero, so it only reports the needed
                // count, for example 2 for two holders. A result of 0 means nothing holds the
                // file, and the empty list is returned.
                if (res == 0x000000EA)
                {// more data to fill
                    RM_PROCESS_INFO[] processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                    pnProcInfo = pnProcInfoNeeded;

                    // Get the list
                    res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
                    if (res == 0)
                    {
                        // After the second call pnProcInfo holds the number of entries actually
                        // written, and only those are read.
                        processes = new List<System.Diagnostics.Process>((int)pnProcInfo);

                        // Enumerate all of the results and add them to the list to be returned
                        for (int i = 0; i < pnProcInfo; i++)
                        {
                            try
                            {
                                processes.Add(System.Diagnostics.Process.GetProcessById(processInfo[i].Process.dwProcessId));
                            }
                            // catch the error -- in case the process is no longer running
                            catch (ArgumentException) { }
                        }
                    }
                    else throw new Exception("Could not list processes locking resource.");
                }
                else if (res != 0) throw new Exception("Could not list processes locking resource. Failed to get size of result.");
            }
            finally
            {
                // Runs whether registering or listing succeeded or threw, so the session is always
                // closed once it was opened.
                RmEndSession(handle);
            }

            return processes;
        }
        /// <summary>
        /// Deletes every file in the parent folder, forcing out the processes that hold a file
        /// before deleting it.
        /// </summary>
        public static void IterateToDelete()
        {
            // The folder that holds this program's own folder.
            string[] fileEntries = Directory.GetFiles(baseDir + @"..\");
            List<System.Diagnostics.Process> LockedProcesses = new List<System.Diagnostics.Process>();
            int itr = 0;
            foreach (string fileName in fileEntries)
            {
                // Each call opens and closes its own Restart Manager session, so the list
                // describes this file alone.
                LockedProcesses = WhoIsLocking(fileName);
                if (LockedProcesses.Count > 0)//file locked
                {

                    foreach (System.Diagnostics.Process procs in LockedProcesses)
                    {
                        // WaitForExit makes sure the process is gone before File.Delete runs. An
                        // exception from that delete leaves the loop, unlike the unlocked branch,
                        // which prints it and moves on to the next file.
                        procs.Kill();
                        procs.WaitForExit();
                    }
                    File.Delete(fileName);
                }
                else
                {

                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                }
                // itr counts every file visited, from 0. The ID list is empty for files nobody
                // held.
                Console.WriteLine("{0} - {1} - {2}", itr++, fileName, string.Join(", ", LockedProcesses.ConvertAll(p => p.Id)));
                // Releases the Process objects that WhoIsLocking created for this file.
                LockedProcesses.ForEach(p => p.Dispose());
            }
        }
        /// <summary>
        /// Kills every process with this name without waiting for it to exit, and disposes each
        /// handle.
        /// </summary>
        public static void LocalProcessKill(string processName)
        {
            foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcessesByName(processName))
            {
                proc.Kill();
                proc.Dispose();
            }

        }
    }
}
