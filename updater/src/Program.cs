/*
 * Kills a running XUpdater process, then launches XUpdater.exe from the updater subfolder beside
 * this executable, printing any exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace updater
{
    class Program
    {

        /// <summary>
        /// Taken from the running executable, so the launch path ignores the working directory.
        /// </summary>
        private static readonly string baseDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

        static void Main(string[] args)
        {
            Console.WriteLine("Updater runs XUpdater");

            
            try
            {
                Process[] processes = Process.GetProcesses();
                // Only the first matching process per name is killed.
                foreach (var closeable in new[] { "XUpdater" })
                    processes.FirstOrDefault((Process p) => p.ProcessName == closeable)?.Kill();

                //Launch
                Process.Start(baseDir + "\\updater\\XUpdater.exe");
            }
            catch (Exception exp) { Console.WriteLine(exp); }
        }
    }
}
