/*
 * Runs the hardware-gathering code against the WMI and SMBIOS answers that each test sets up
 * through UseWmi and UseSmbios, then reads the XML the code saves into the data folder. Each
 * gathering test calls DispErrors first, because the output paths come from DirectoryList. The
 * first class covers event-log filtering, the full result.xml with its unit conversions, joins
 * across classes and text clean-up, and the main form's system panel. The second class checks the
 * helper conversions and lookups on their own.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Rentaro.Classes;
using Xunit;
using static Rentaro.Tests.Machine;

namespace Rentaro.Tests
{
    /// <summary>Event-log and system-information gathering, answered by a repository each test writes.</summary>
    public class HardwareInfoTests
    {
        /// <summary>
        /// Builds a Win32_NTLogEvent instance whose message, record number and source all derive
        /// from the event code, so each saved field can be traced back to its own event.
        /// </summary>
        private static XElement Event(string log, string type, string code) => Instance("Win32_NTLogEvent",
            "Logfile", log, "Type", type, "EventCode", code, "Category", "0", "ComputerName", "PC-1", "Message", "Message " + code,
            "RecordNumber", "7" + code, "SourceName", "Source " + code, "TimeWritten", "20261213120000.000000+000");

        /// <summary>
        /// Builds an SMBIOS property element with its type and unit as attributes and the value as
        /// its text.
        /// </summary>
        private static XElement Property(string name, string type, string unit, string value) =>
            new XElement("property", new XAttribute("name", name), new XAttribute("type", type), new XAttribute("unit", unit), value);

        [Fact]
        public async Task GetEventLogsSavesOnlyThatLogsErrorsAndAuditFailures()
        {
            // Four events cover both filters: two are kept in Application, one is dropped for its
            // Information type, and one error is dropped because it belongs to the System log.
            UseWmi(Event("Application", "Error", "1000"), Event("Application", "Audit Failure", "1001"),
                Event("Application", "Information", "1002"), Event("System", "Error", "1003"));
            new Errors().DispErrors();

            await new ProcessData().GetEventLogs("Application", "events-application");

            XElement[] events = XDocument.Load(Errors.DirectoryList["data"] + "events-application.xml").Root.Element("EVENTS").Elements("EVENT").ToArray();
            Assert.Equal(new[] { "1000", "1001" }, events.Select(e => e.Element("EVENT_CODE").Value));
            // The time is reduced to month/day/year, and the user, which the instance lacks,
            // becomes Unknown.
            Assert.Equal(new[] { "0", "PC-1", "1000", "Message 1000", "71000", "Source 1000", "12/13/2026", "Error", "Unknown" },
                events[0].Elements().Select(e => e.Value));
            Assert.Equal(new[] { "CATEGORY", "COMPUTER_NAME", "EVENT_CODE", "MESSAGE", "RECORD_NUMBER", "SOURCE_NAME", "TIME_WRITTEN", "TYPE", "USER" },
                events[0].Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public async Task GetSaveDataXmlWritesTheRepositoryIntoResultXml()
        {
            // The BIOS instance is built first so that a BIOSVersion array property with two item
            // elements can be added to it.
            XElement bios = Instance("Win32_BIOS", "Name", "1601", "Caption", "1601", "Description", "1601", "InstallableLanguages", "1",
                    "Manufacturer", "AMI", "PrimaryBIOS", "True", "ReleaseDate", "20250512000000.000000+000", "SerialNumber", "123",
                    "SMBIOSBIOSVersion", "1601", "SMBIOSMajorVersion", "3", "SMBIOSMinorVersion", "2", "SMBIOSPresent", "True",
                    "SoftwareElementID", "1601", "SoftwareElementState", "3", "Status", "OK", "TargetOperatingSystem", "0", "Version", "ALASKA");
            // The items are joined with a space before each one, which gives the leading space in
            // the expected BIOS_VERSION.
            bios.Add(new XElement("property", new XAttribute("name", "BIOSVersion"), new XElement("item", "ALASKA"), new XElement("item", "1601")));
            // Memory capacities are in bytes: 8589934592 is 8 GiB and 4294967296 is 4 GiB, which
            // sum to the 12884901888 total under MEMORY_STATUS. The disk drive reaches its
            // partition and C: only through the two association instances, whose Antecedent and
            // Dependent quote DeviceIDs, and MSFT_PhysicalDisk is tied to that drive by the shared
            // serial number. One service has no description and one device reports Error, so the
            // service filter and the enabled/disabled split are both exercised.
            UseWmi(
                Instance("Win32_Processor", "Name", "Intel(R) Core(TM) i5-9600K CPU", "Caption", "Intel64 Family 6", "SocketDesignation", "LGA1151",
                    "ProcessorID", "BFEBFBFF000906EC", "MaxClockSpeed", "3600", "Status", "OK"),
                Instance("Win32_PhysicalMemory", "Capacity", "8589934592", "SMBIOSMemoryType", "26", "Speed", "3200", "Manufacturer", "Kingston",
                    "DeviceLocator", "DIMM1", "PartNumber", "KF432", "SerialNumber", "S1"),
                Instance("Win32_PhysicalMemory", "Capacity", "4294967296", "SMBIOSMemoryType", "24", "Speed", "1600", "Manufacturer", "Hynix",
                    "DeviceLocator", "DIMM2", "PartNumber", "HMT", "SerialNumber", "S2"),
                Instance("Win32_PnPSignedDriver", "DeviceName", "Audio", "DriverDate", "20250815000000.000000-000", "Description", "Audio",
                    "Manufacturer", "Realtek", "DriverVersion", "6.0.1", "InfName", "oem1.inf", "DriverProviderName", "Realtek Semiconductor Corp."),
                Instance("Win32_Service", "Name", "AudioSrv", "Caption", "Windows Audio", "Description", "Manages audio."),
                Instance("Win32_Service", "Name", "Bare", "Caption", "No description"),
                Instance("Win32_PnPEntity", "DeviceID", @"USB\VID_1", "PNPDeviceID", @"USB\VID_1", "Description", "Keyboard", "Status", "OK"),
                Instance("Win32_PnPEntity", "DeviceID", @"PCI\VEN_2", "PNPDeviceID", @"PCI\VEN_2", "Description", "Network", "Status", "Error"),
                Instance("Win32_DiskDrive", "DeviceID", @"\\.\PHYSICALDRIVE0", "SerialNumber", "S4_1"),
                Instance("Win32_DiskPartition", "DeviceID", "Disk #0, Partition #0"),
                Instance("Win32_LogicalDisk", "DeviceID", "C:"),
                Instance("Win32_DiskDriveToDiskPartition", "Antecedent", @"Win32_DiskDrive.DeviceID='\\.\PHYSICALDRIVE0'", "Dependent", "Win32_DiskPartition.DeviceID='Disk #0, Partition #0'"),
                Instance("Win32_LogicalDiskToPartition", "Antecedent", "Win32_DiskPartition.DeviceID='Disk #0, Partition #0'", "Dependent", "Win32_LogicalDisk.DeviceID='C:'"),
                Instance("MSFT_PhysicalDisk", "FriendlyName", "NVMe SSD", "SerialNumber", "S4_1", "FirmwareVersion", "2B2Q", "Size", "1000204886016",
                    "BusType", "17", "HealthStatus", "0"),
                Instance("Win32_USBHub", "Caption", "USB Root Hub", "Description", "USB Root Hub", "DeviceID", @"USB\ROOT_HUB30", "PNPDeviceID", @"USB\ROOT_HUB30"),
                bios, Instance("Win32_OperatingSystem", "Caption", "Microsoft Windows 10 Pro", "InstallDate", "20250101000000.000000+000",
                    "LastBootUpTime", "20261213080000.000000+000", "Version", "10.0.19045", "FreePhysicalMemory", "2097152"),
                new XElement("instance", new XAttribute("class", "WmiMonitorBasicDisplayParams"),
                    Property("MaxHorizontalImageSize", "byte", "NotSpecified", "53"), Property("MaxVerticalImageSize", "byte", "NotSpecified", "30")));
            // There is one Memory Device structure, so one SMBIOSRam entry is expected; the BIOS
            // and System Information structures feed SYSTEM_SMBIOS.
            UseSmbios(
                new XElement("structure", new XAttribute("class", "BIOS"), new XElement("element",
                    Property("BiosRomSize", "ushort", "NotSpecified", "16"), Property("BiosRomSizeUnit", "string", "NotSpecified", "MB"))),
                new XElement("structure", new XAttribute("class", "System Information"), new XElement("element",
                    Property("Manufacturer", "string", "NotSpecified", "Dell Inc."), Property("UUID", "string", "NotSpecified", "{4C4C4544}"),
                    Property("SkuNumber", "string", "NotSpecified", "SKU"))),
                new XElement("structure", new XAttribute("class", "Memory Device"), new XElement("element",
                    Property("DeviceLocator", "string", "NotSpecified", "DIMM1"), Property("Speed", "ushort", "MegatransfersPerSecond", "3200"),
                    Property("ConfiguredMemoryClockSpeed", "ushort", "NotSpecified", "2666"), Property("Rank", "byte", "NotSpecified", "2"))));
            new Errors().DispErrors();

            await new ProcessData().GetSaveDataXML();

            XElement root = XDocument.Load(Errors.DirectoryList["data"] + "result.xml").Root;
            XElement inventory = root.Element("HARDWARE_INVENTORY");
            // The (R) and (TM) marks in the WMI name are replaced by their symbols.
            Assert.Equal("Intel® Core™ i5-9600K CPU", root.Element("NEW_SYSTEM_OVERVIEW").Element("PROCESSOR").Element("NAME").Value);
            // MaxClockSpeed is in MHz: 3600 / 1000 gives 3.6 GHz.
            Assert.Equal("3.6 GHz", root.Element("NEW_SYSTEM_OVERVIEW").Element("PROCESSOR").Element("MAX_CLOCK_SPEED").Value);
            // Each module reads size, slot, maker, memory type, part number, serial number and
            // speed; type code 26 comes out as DDR4 and 24 as DDR3.
            Assert.Equal(new[] { "8.0 GB|DIMM1|Kingston|DDR4|KF432|S1|3200", "4.0 GB|DIMM2|Hynix|DDR3|HMT|S2|1600" },
                inventory.Elements("PHYSICAL_MEMORY").Select(m => string.Join("|", m.Elements().Select(e => e.Value))));
            XElement smbiosRam = Assert.Single(inventory.Elements("SMBIOSRam"));
            // SMBIOS values are written as value, a space and the unit, and for numbers a space
            // and the hex value in brackets: 3200 is 0C80h, 2666 is 0A6Ah, and Rank, with no unit
            // text, gives two spaces before [02h].
            Assert.Equal("DIMM1 ", smbiosRam.Element("DEVICE_LOCATOR").Value);
            Assert.Equal("3200 MegatransfersPerSecond [0C80h]", smbiosRam.Element("SPEED").Value);
            Assert.Equal("2666 MegatransfersPerSecond [0A6Ah]", smbiosRam.Element("CONFIGURED_MEMORY_CLOCK_SPEED").Value);
            Assert.Equal("2  [02h]", smbiosRam.Element("RANK").Value);
            XElement smbios = inventory.Element("SYSTEM_SMBIOS");
            // The UUID loses its braces, the SkuNumber SKU is expected as Unknown, and the ROM
            // size and its unit are joined without a space.
            Assert.Equal(new[] { "Dell Inc.", "4C4C4544", "Unknown", "16MB" },
                new[] { "SYSTEM_MANUFACTURER", "UUID", "SKU", "ROM_SIZE" }.Select(n => smbios.Element(n).Value));
            // The driver date keeps only the month/day/year of the WMI timestamp.
            Assert.Equal("Audio|Realtek Semiconductor Corp.|Realtek|6.0.1|oem1.inf|08/15/2025",
                string.Join("|", Assert.Single(root.Element("DEVICE_DRIVERS").Elements()).Elements().Select(e => e.Value)));
            // The service without a description is left out.
            Assert.Equal("AudioSrv", Assert.Single(root.Element("SYSTEM_SERVICES").Elements()).Element("NAME").Value);
            // Devices are split by Status, OK to enabled and Error to disabled, and grouped under
            // the bus prefix of their DeviceID.
            Assert.Equal("Keyboard", Assert.Single(root.Element("ENABLED_DEVICES").Elements("USB")).Element("DESCRIPTION").Value);
            Assert.Equal("Network", Assert.Single(root.Element("DISABLED_DEVICES").Elements("PCI")).Element("DESCRIPTION").Value);
            // The serial's underscore becomes a hyphen, 1000204886016 bytes / 1073741824 gives
            // 931.5 GB, bus type 17 reads NVMe, and health status 0 reads Healthy.
            Assert.Equal("NVMe SSD|S4-1|2B2Q|931.5 GB|NVMe|Healthy",
                string.Join("|", inventory.Element("PHYSICAL_DRIVE").Elements().Select(e => e.Value)));
            // The correlation entry names the physical drive and holds one PARTITION per
            // partition, each with its logical drive letter.
            XElement correlation = inventory.Element("LOGICAL_DRIVE_CORRELATION");
            Assert.Equal(@"\\.\PHYSICALDRIVE0", correlation.Element("DEVICE_ID").Value);
            Assert.Equal("Disk #0, Partition #0|C:", string.Join("|", Assert.Single(correlation.Elements("PARTITION")).Elements().Select(e => e.Value)));
            Assert.Equal(" ALASKA 1601", root.Element("BIOS").Element("BIOS_VERSION").Value);
            // The release date is also reduced to month/day/year.
            Assert.Equal("05/12/2025", root.Element("BIOS").Element("RELEASE_DATE").Value);
            // FreePhysicalMemory is in kilobytes: 2097152 KB free of the modules' 12 GB.
            Assert.Equal("12884901888 (2.0 GB Free)", root.Element("OPERATING_SYSTEM").Element("MEMORY_STATUS").Value);
            // USBDevices is called directly and returns each hub's caption, description, device ID
            // and PnP device ID, in that order.
            Assert.Equal(@"USB Root Hub|USB Root Hub|USB\ROOT_HUB30|USB\ROOT_HUB30", string.Join("|", Assert.Single(HardwareInfo.USBDevices())));
            XElement monitor = inventory.Element("MONITOR");
            // The 53 by 30 cm image size gives a diagonal of sqrt(53² + 30²), about 60.9 cm, which
            // is about 24 inches. The resolution is taken from the real primary screen, so that
            // part follows the machine the test runs on.
            Assert.Equal("24|" + Screen.PrimaryScreen.Bounds.Width + "x" + Screen.PrimaryScreen.Bounds.Height + "|Primary",
                string.Join("|", new[] { "DIAGONAL", "RESOLUTION", "IS_PRIMARY" }.Select(n => monitor.Element(n).Value)));
        }

        [Fact]
        public void MainFormShowsTheMachinesSystemInformation()
        {
            // The three event-log readers run at once and would all log a missing Model or local time;
            // the one that finds the log file in use shows a message box, which nobody closes here.
            UseWmi(Instance("Win32_ComputerSystem", "Name", "PC-1", "Model", "Z490 PC"), Instance("Win32_UserAccount", "Name", "alex"),
                Instance("Win32_BaseBoard", "Manufacturer", "ASUS", "Product", "Z490"), Instance("Win32_ComputerSystemProduct", "UUID", "4C4C-1"),
                Instance("Win32_OperatingSystem", "Caption", "Windows 10 Pro ", "Version", "10.0.19045", "OSArchitecture", "64-bit",
                    "LocalDateTime", "20261214101500.000000+000"),
                Instance("Win32_Processor", "Name", "Intel(R) Core(TM)  i7", "Caption", "Intel64", "SocketDesignation", "LGA1200"));
            string panel = null;
            // The run goes on to its end: a window closed early leaves its run's later stages
            // queued for the next window of the tests.
            RunRentaro(form => panel = ((Label)typeof(TalriNia.MainForm).GetField("PanelSysInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text);

            // Lines are separated by carriage returns. The caption's trailing space is trimmed,
            // and the double space in the processor name collapses to one.
            Assert.Equal("PC Name: PC-1\rAccount Name: alex\rMotherBoard: ASUS - Z490\rSystem UUID: 4C4C-1\r" +
                "Operating System Information: Windows 10 Pro, 10.0.19045, 64-bit\rProcessor Information: Intel® Core™ i7, Intel64, LGA1200\r", panel);
        }
    }

    /// <summary>The rules that gathering rests on, through HardwareInfo's and Errors' own methods.</summary>
    public class HardwareRulesTests
    {
        [Fact]
        public void SizeSuffixPicksTheUnitAndMovesUpWhenRoundingReachesAThousand()
        {
            new Errors().DispErrors();
            // SizeSuffix divides by 1024 for each unit. 1536 gives 1.5 KB. 1047552 bytes gives
            // 1023.0 KB, which reaches a thousand and so moves up to 0.999 MB, printed as 1.0 MB.
            Assert.Equal("0.0 bytes", HardwareInfo.SizeSuffix(0));
            Assert.Equal("1.5 KB", HardwareInfo.SizeSuffix(1536));
            Assert.Equal("1.0 MB", HardwareInfo.SizeSuffix(1023 * 1024));
            // The sign is kept for negative sizes, and a negative number of decimal places gives
            // null.
            Assert.Equal("-1.5 KB", HardwareInfo.SizeSuffix(-1536));
            Assert.Null(HardwareInfo.SizeSuffix(1536, -1));
        }

        [Fact]
        public void NamesAndNumbersAreCleanedUp()
        {
            Assert.Equal("3.6 GHz", HardwareInfo.ToGhz("3600"));
            Assert.Equal("Unknown", HardwareInfo.CondStr(null));
            // OEM placeholder text is treated like null, and surrounding braces are removed.
            Assert.Equal("Unknown", HardwareInfo.CondStr("To be filled by O.E.M."));
            Assert.Equal("ABC", HardwareInfo.CondStr("{ABC}"));
            // Each of #, %, _ and ! becomes a hyphen, while letters and digits stay.
            Assert.Equal("AB-12--x-", HardwareInfo.ReplaceBadChars("AB#12%_x!"));
            Assert.Equal("Unknown", HardwareInfo.CheckManufacturer(null));
            Assert.Equal("Kingston", HardwareInfo.CheckManufacturer("Kingston"));
            // A code of the form number [hex] is not returned unchanged; its result equals the one
            // for the first two hex digits inside the brackets.
            Assert.NotEqual("40450 [9E02h]", HardwareInfo.CheckManufacturer("40450 [9E02h]"));
            Assert.Equal(HardwareInfo.CheckManufacturer("9E"), HardwareInfo.CheckManufacturer("40450 [9E02h]"));
        }

        [Fact]
        public void DriveCodesOutsideTheirTablesGiveNull()
        {
            new Errors().DispErrors();
            // Codes are looked up in fixed tables; a number missing from its table, or text that
            // is not a number, gives null instead of throwing.
            Assert.Equal("NVMe", HardwareInfo.DriveTypeName("17"));
            Assert.Null(HardwareInfo.DriveTypeName("19"));
            Assert.Null(HardwareInfo.DriveTypeName("SATA"));
            Assert.Equal("Unhealthy", HardwareInfo.DriveHealthStatusName("2"));
            Assert.Null(HardwareInfo.DriveHealthStatusName("6"));
        }

        [Fact]
        public void FileCheckerMatchesTheExactNameAmongFilesOfThatExtension()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName + "/";
            File.WriteAllText(folder + "result.xml", "");
            File.WriteAllText(folder + "notes.txt", "");

            // The match is case-sensitive, and only files with the given extension are searched,
            // so a .txt file is not found under xml.
            Assert.True(Errors.FileChecker("result.xml", "xml", folder));
            Assert.False(Errors.FileChecker("Result.xml", "xml", folder));
            Assert.False(Errors.FileChecker("notes.txt", "xml", folder));
        }
    }
}
