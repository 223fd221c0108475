/*
 * Runs the built updater while a process named XUpdater is alive. The test expects that process to
 * end, and the output to start with "Updater runs XUpdater" and report a Win32Exception for a
 * Windows-style XUpdater.exe path.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Updater.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void ClosesTheRunningXUpdaterThenPrintsTheFailedLaunchOfTheWindowsPath()
        {
            // A process named XUpdater: a copy of sleep under that name.
            string folder = Directory.CreateTempSubdirectory().FullName;
            string fake = Path.Combine(folder, "XUpdater");
            // Copying /bin/sleep means this test needs a Unix-like host.
            File.Copy("/bin/sleep", fake);
            using Process running = Process.Start(fake, "120");
            try
            {
                ProcessStartInfo start = new ProcessStartInfo(Path.Combine(System.AppContext.BaseDirectory, "updater")) { RedirectStandardOutput = true };
                using Process updater = Process.Start(start);
                // Output is read to the end before WaitForExit, so a full pipe cannot stall the
                // updater.
                string output = updater.StandardOutput.ReadToEnd();
                updater.WaitForExit();

                Assert.True(running.WaitForExit(10000));
                Assert.StartsWith("Updater runs XUpdater", output);
                Assert.Contains("System.ComponentModel.Win32Exception", output);
                Assert.Contains("\\updater\\XUpdater.exe", output);
            }
            finally
            {
                // A still-running fake is killed here, so a failed test leaves no sleep process
                // behind.
                if (!running.HasExited) running.Kill();
                Directory.Delete(folder, true);
            }
        }
    }
}
