using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TalriNia;
using Xunit;

// Rentaro's folders, settings and flags are static and shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rentaro.Tests
{
    internal static class Machine
    {
        /// <summary>Writes a WMI repository of the given instances and points the stand-in at it.</summary>
        public static void UseWmi(params XElement[] instances)
        {
            Environment.SetEnvironmentVariable("WMI_DATA", Write("wmi", new XElement("wmi", instances)));
        }

        public static XElement Instance(string className, params string[] namesAndValues)
        {
            return new XElement("instance", new XAttribute("class", className),
                Enumerable.Range(0, namesAndValues.Length / 2).Select(i => new XElement("property", new XAttribute("name", namesAndValues[2 * i]), namesAndValues[2 * i + 1])));
        }

        /// <summary>Writes an SMBIOS description of the given structures and points the DMI stand-in at it.</summary>
        public static void UseSmbios(params XElement[] structures)
        {
            Environment.SetEnvironmentVariable("SMBIOS_DATA", Write("smbios", new XElement("smbios", new XAttribute("version", "320"), structures)));
        }

        /// <summary>Back to the sample machine shipped beside Rentaro.exe.</summary>
        public static void UseSample()
        {
            Environment.SetEnvironmentVariable("WMI_DATA", null);
            Environment.SetEnvironmentVariable("SMBIOS_DATA", null);
        }

        private static string Write(string name, XElement root)
        {
            string path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N") + ".xml");
            root.Save(path);
            return path;
        }

        /// <summary>Deletes the given support folders left by earlier tests.</summary>
        public static void Clear(params string[] folders)
        {
            foreach (string folder in folders.Select(f => Errors.DirectoryList[f]).Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Runs Rentaro behind its registration check, as the tests begin: DispErrors, then
        /// MainForm to its end, which starts the result viewer.
        /// </summary>
        public static void RunRentaro(Action<MainForm> onShown = null)
        {
            OnUiThread(() =>
            {
                new Errors().DispErrors();
                MainForm form = new MainForm();
                form.Shown += (sender, e) => onShown?.Invoke(form);
                Application.Run(form);
            });
            // The next test's DispErrors lists the processes and fails on one that ends meanwhile,
            // so the result viewer that the run started (mono running UXReport.exe) is let end.
            for (int wait = 0; wait < 100 && Directory.GetDirectories("/proc").Any(IsViewer); wait++)
            {
                Thread.Sleep(100);
            }
        }

        private static bool IsViewer(string process)
        {
            try { return File.ReadAllText(process + "/cmdline").Contains("UXReport.exe"); }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>
        /// Mono's Windows Forms hands awaited work back to the first thread that ran a window, so
        /// every window of the tests runs on this one thread, as in the program itself.
        /// </summary>
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        private static readonly Thread uiThread = StartUiThread();

        private static Thread StartUiThread()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action work in uiWork.GetConsumingEnumerable())
                {
                    work();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => uiWork.CompleteAdding();
            return thread;
        }

        /// <summary>Runs the action on the tests' window thread and waits for it.</summary>
        public static void OnUiThread(Action action, int seconds = 120)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                uiWork.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                Assert.True(done.Wait(TimeSpan.FromSeconds(seconds)), "The window did not end in time.");
            }
            if (error != null) throw new Exception("On the UI thread", error);
        }
    }

    /// <summary>A loopback listener at the ApiUrl of the tests' App.config that keeps what is posted.</summary>
    internal sealed class UploadListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly int status;

        public UploadListener(int status = 200)
        {
            this.status = status;
            listener.Prefixes.Add("http://127.0.0.1:5081/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
            }
            catch (Exception)
            {
                return; // The listener was stopped.
            }
            listener.BeginGetContext(OnRequest, null);
            using (MemoryStream body = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(body);
                string header = context.Request.Headers["Content-Disposition"] ?? "";
                Received[header.Substring(header.IndexOf("filename=", StringComparison.Ordinal) + 9).Trim('"')] = body.ToArray();
            }
            context.Response.StatusCode = status;
            context.Response.Close();
        }

        public ConcurrentDictionary<string, byte[]> Received { get; } = new ConcurrentDictionary<string, byte[]>();

        public void Dispose()
        {
            listener.Close();
        }
    }
}
