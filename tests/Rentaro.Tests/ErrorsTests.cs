/*
 * Exercises the start-up preparation in Errors against the real folders named in DirectoryList.
 * Each test calls DispErrors first, because it creates those folders, the session hash and the log
 * location that the other calls write into. The tests then check the error log header, the removal
 * of empty session folders, the text form of the error list and the recursive folder copy.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Rentaro.Tests
{
    /// <summary>The start's preparation and the rules it rests on.</summary>
    public class ErrorsTests
    {
        [Fact]
        public void DispErrorsPreparesTheFoldersCollectsToolReportsAndRefusesTheDrive()
        {
            // A tool report placed under the outside folder must be picked up by DispErrors, moved
            // into the data folder as qtw.xml and removed from where it was.
            string reports = Directory.CreateDirectory(Errors.DirectoryList["outside"] + "QTW/support/Reports").FullName;
            File.WriteAllText(Path.Combine(reports, "result.xml"), "<report><globalresult>PASS</globalresult></report>");

            // DispErrors is expected to return the unregistered-drive error and nothing else.
            Assert.Equal(new[] { "Unregistered drive..." }, new Errors().DispErrors());

            Assert.All(new[] { "log", "data", "latest", "results", "external" }, f => Assert.True(Directory.Exists(Errors.DirectoryList[f]), f));
            // The report stylesheet must be copied into latest along with the folders.
            Assert.True(File.Exists(Errors.DirectoryList["latest"] + "assets/css/report.css"));
            Assert.Contains("PASS", File.ReadAllText(Errors.DirectoryList["data"] + "qtw.xml"));
            Assert.False(File.Exists(Path.Combine(reports, "result.xml")));
            // The session hash is 40 characters long, and a data subfolder named after it holds
            // the session's output.
            Assert.Equal(40, Errors.SessionHash.Length);
            Assert.True(Directory.Exists(Errors.DirectoryList["data"] + Errors.SessionHash));
        }

        [Fact]
        public void GatherErrorsWritesTheHeaderOncePerLogFile()
        {
            new Errors().DispErrors();
            string log = Errors.DirectoryList["log"] + "Rentaro-v" + Program.SoftwareVersion + "-error-log.txt";
            // Deleting the log first lets the header count see only this test's writes.
            File.Delete(log);

            Errors.GatherErrors("first");
            Errors.GatherErrors("second", new InvalidOperationException("broken"));

            string[] lines = File.ReadAllLines(log);
            Assert.Single(lines, l => l.Contains("[ Rentaro v4.2 ]"));
            Assert.Contains(lines, l => l.EndsWith(" | first"));
            Assert.Contains(lines, l => l.EndsWith(" | second"));
            // The exception follows the message line in its ToString form, which starts with the
            // type name and the message.
            Assert.Contains(lines, l => l.StartsWith("System.InvalidOperationException: broken"));
        }

        [Fact]
        public void CleanUpFoldersRemovesOnlyEmptySessionFolders()
        {
            new Errors().DispErrors();
            string empty = Directory.CreateDirectory(Errors.DirectoryList["data"] + "empty-session").FullName;
            string kept = Directory.CreateDirectory(Errors.DirectoryList["data"] + "kept-session").FullName;
            // A single file is enough to keep a session folder.
            File.WriteAllText(Path.Combine(kept, "result.json"), "{}");

            Errors.CleanUpFolders();

            Assert.False(Directory.Exists(empty));
            Assert.True(Directory.Exists(kept));
        }

        [Fact]
        public void StringifyErrorsStartsEachErrorOnItsOwnLine()
        {
            new Errors().DispErrors();
            // Each error is prefixed with a carriage return, so even the first one starts on a
            // fresh line.
            Assert.StartsWith("\rUnregistered drive...", new Errors().StringifyErrors());
        }

        [Fact]
        public void CloneDirectoryCopiesTheTreeAndSkipsAMissingParent()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "source", "css"));
            File.WriteAllText(Path.Combine(root, "source", "index.html"), "page");
            File.WriteAllText(Path.Combine(root, "source", "css", "report.css"), "style");

            Errors.CloneDirectory(Path.Combine(root, "source"), Path.Combine(root, "copy"));
            // A source whose parent folder does not exist is skipped, without throwing and without
            // creating the target.
            Errors.CloneDirectory(Path.Combine(root, "missing", "source"), Path.Combine(root, "other"));

            Assert.Equal("page", File.ReadAllText(Path.Combine(root, "copy", "index.html")));
            Assert.Equal("style", File.ReadAllText(Path.Combine(root, "copy", "css", "report.css")));
            Assert.False(Directory.Exists(Path.Combine(root, "other")));
        }
    }
}
