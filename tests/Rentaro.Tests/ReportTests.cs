/*
 * Checks the report stage. After DispErrors has set up the session, the tests write minimal
 * UXD-rooted XML into the data folder, run one ProcessData step, and read what it leaves in the
 * data and latest folders. ToHTML is expected to render every template plus a page for each tool
 * report, and ExportXMLtoJSON to turn result.xml into two JSON copies.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Rentaro.Classes;
using Xunit;

namespace Rentaro.Tests
{
    /// <summary>The report pages and the JSON export.</summary>
    public class ReportTests
    {
        [Fact]
        public async Task ToHtmlWritesAPagePerTemplateAndToolPagesOnlyForToolReports()
        {
            new Errors().DispErrors();
            string data = Errors.DirectoryList["data"], latest = Errors.DirectoryList["latest"];
            // Only one driver and one event per log are written, yet every template still gets a
            // page, including those with no data.
            new XElement("UXD", new XElement("DEVICE_DRIVERS", new XElement("DEVICE_DRIVER", new XElement("NAME_DESCRIPTION", "Audio driver")))).Save(data + "result.xml");
            foreach (string log in new[] { "application", "security", "system" })
            {
                new XElement("UXD", new XElement("EVENTS", new XElement("EVENT", new XElement("MESSAGE", "Error in " + log)))).Save(data + "events-" + log + ".xml");
            }
            // qtw.xml is in the tool's own lower-case layout, which ToHTML rewrites.
            File.WriteAllText(data + "qtw.xml", "<report><globalresult>PASS</globalresult><check>memory</check></report>");

            await new ProcessData().ToHTML();

            string[] pages = Directory.GetFiles(latest, "*.html").Select(Path.GetFileName).OrderBy(p => p).ToArray();
            Assert.Equal(new[] { "device-drivers.html", "disabled-devices.html", "enabled-devices.html", "environmental-variables.html",
                "events-application.html", "events-security.html", "events-system.html", "hardware-inventory.html", "index.html",
                "installed-applications.html", "installed-hotfixes.html", "network-adapters.html", "qtw.html", "running-processes.html",
                "system-services.html" }, pages);
            Assert.Contains("Audio driver", File.ReadAllText(latest + "device-drivers.html"));
            Assert.Contains("Error in system", File.ReadAllText(latest + "events-system.html"));
            // ToHTML rewrites the tool report in place: the root becomes UXD and its own children
            // stay. The program name taken from the file name, the global result and the session
            // hash are added.
            XElement tool = XDocument.Load(data + "qtw.xml").Root;
            Assert.Equal("UXD", tool.Name.LocalName);
            Assert.Equal("memory", tool.Element("check").Value);
            Assert.Equal("qtw", tool.Element("PROGRAM_NAME").Value);
            Assert.Equal("PASS", tool.Element("GLOBAL_RESULT").Value);
            Assert.Equal(Errors.SessionHash, tool.Element("SESSION_HASH").Value);
            Assert.Contains(Errors.SessionHash, File.ReadAllText(latest + "qtw.html"));
        }

        [Fact]
        public async Task ExportXmlToJsonWritesTheSessionAndLatestCopies()
        {
            new Errors().DispErrors();
            new XElement("UXD", new XElement("FILE_NAME", "result")).Save(Errors.DirectoryList["data"] + "result.xml");

            await new ProcessData().ExportXMLtoJSON();

            // The JSON keeps the root element as its top key, and the same content is written both
            // to the session folder and to latest.
            foreach (string json in new[] { Errors.DirectoryList["data"] + Errors.SessionHash + "/result.json", Errors.DirectoryList["latest"] + "result.json" })
            {
                Assert.Equal("result", (string)JObject.Parse(File.ReadAllText(json))["UXD"]["FILE_NAME"]);
            }
        }
    }
}
