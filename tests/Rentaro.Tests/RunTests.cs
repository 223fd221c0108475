/*
 * Drives Rentaro through the Machine helpers and checks what each run leaves behind. A full run
 * must write XML reports into the data folder, upload result.json and events-system.json, and keep
 * one results copy. A cancelled run must upload and write nothing. The splash screen must raise
 * its update event only once its bar is full. The tests share static state in Errors and in the
 * data and results folders, so each test resets the parts it asserts on before running.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Rentaro.Classes;
using TalriNia;
using Xunit;

namespace Rentaro.Tests
{
    /// <summary>The whole run as Rentaro's Main joins it, behind the registration check.</summary>
    public class RunTests
    {
        [Fact]
        public void WholeRunWritesReportsUploadsThemAndKeepsACopyOfTheResults()
        {
            Machine.UseSample();
            Errors.ClosingApplication = false;
            // Only this run's session folder is uploaded and only its copy of the results kept then.
            Machine.Clear("data", "results");
            // The listener collects uploads by file name only while this block is open, so upload
            // asserts stay inside it.
            using (UploadListener listener = new UploadListener())
            {
                // Pressing the header bar, as a user who moves the window does, leaves the run going.
                Machine.RunRentaro(form => typeof(MainForm).GetMethod("HeaderBar_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { form, new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) }));

                Assert.Contains("result.json", listener.Received.Keys);
                Assert.Contains("events-system.json", listener.Received.Keys);
                // The uploaded bytes must equal the result.json written into this session's folder
                // under data.
                Assert.Equal(File.ReadAllBytes(Errors.DirectoryList["data"] + Errors.SessionHash + "/result.json"), listener.Received["result.json"]);
            }
            string data = Errors.DirectoryList["data"];
            Assert.All(new[] { "events-application.xml", "events-security.xml", "events-system.xml", "result.xml" }, f => Assert.True(File.Exists(data + f), f));
            Assert.Contains("DESKTOP-RT42", File.ReadAllText(data + "result.xml"));
            string latest = Errors.DirectoryList["latest"];
            Assert.True(File.Exists(latest + "index.html"));
            Assert.True(File.Exists(latest + "result.json"));
            // Assert.Single demands exactly one folder here, which holds only because results was
            // cleared above.
            string copy = Assert.Single(Directory.GetDirectories(Errors.DirectoryList["results"]));
            Assert.StartsWith("result-date-time-", Path.GetFileName(copy));
            Assert.True(File.Exists(Path.Combine(copy, "index.html")));
        }

        [Fact]
        public void CancellingSkipsTheLaterStagesAndTheRunStillEnds()
        {
            Machine.UseSample();
            Machine.Clear("data", "results");
            bool covered = false;
            try
            {
                using (UploadListener listener = new UploadListener())
                {
                    // The callback gets the live form, so the cancel handler and the control check
                    // both run before the run ends.
                    Machine.RunRentaro(form =>
                    {
                        typeof(MainForm).GetMethod("CancelBtn_OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
                        // The check is recorded here because the form is gone once RunRentaro
                        // returns.
                        covered = form.Controls.OfType<MainUserControl>().Any();
                    });

                    Assert.Empty(listener.Received);
                }
                Assert.True(covered);
                // With the later stages skipped, no XML report reaches data and no HTML reaches
                // latest.
                Assert.Empty(Directory.GetFiles(Errors.DirectoryList["data"], "*.xml"));
                Assert.Empty(Directory.GetFiles(Errors.DirectoryList["latest"], "*.html"));
            }
            finally
            {
                // The finally resets the flag even when an assert fails, so later tests start with
                // it false.
                Errors.ClosingApplication = false;
            }
        }

        [Fact]
        public void SplashRaisesItsUpdateEventWhenTheBarIsFull()
        {
            int percent = 0;
            Machine.OnUiThread(() =>
            {
                SplashScreenForm splash = new SplashScreenForm();
                // The bar is a private field, so it is read through reflection.
                ProgressBar bar = (ProgressBar)typeof(SplashScreenForm).GetField("UpdateCheckerProgressBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(splash);
                splash.RaiseUpdateEvent += (sender, e) =>
                {
                    percent = bar.Value;
                    // BeginInvoke queues Close to run after this handler returns, which ends
                    // Application.Run.
                    splash.BeginInvoke(new MethodInvoker(splash.Close));
                };
                Application.Run(splash);
            }, 30);

            // percent stays 0 if the event never fired.
            Assert.Equal(100, percent);
        }
    }
}
