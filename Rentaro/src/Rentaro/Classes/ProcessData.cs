/*
 * Collects system inventory and Windows event-log data through HardwareInfo and builds XML
 * documents under a "UXD" root. It saves them to the data directory, converts every saved XML file
 * to JSON, and renders HTML reports from them with XSLT stylesheets. All paths, identity fields,
 * the ClosingApplication flag and error logging come from the static Errors class, so that state
 * must be set up before any method runs. The XML files have to exist before ExportXMLtoJSON or
 * ToHTML is called: ToHTML reads result.xml, the events-*.xml files and three optional files. Each
 * async method runs its work in Task.Run with a token that is cancelled up front when the
 * application is closing.
 */
namespace Rentaro.Classes
{
    using Rentaro;
    using TalriNia;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Management;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Xsl;

    internal class ProcessData
    {
        /// <summary>
        /// Carries progress messages raised by HardwareInfo while it reads event logs. Subscribers
        /// receive this ProcessData as the sender, not the HardwareInfo instance. It is wired up
        /// only inside GetEventLogs.
        /// </summary>
        public event EventHandler<string> RaiseLogsProgressEvent_Continue;
        void HardwareInfo_RaiseLogsProgressEvent(object sender, string e)
        {

            // Forwards the message unchanged. When nobody has subscribed, the null-conditional
            // call drops it.
            RaiseLogsProgressEvent_Continue?.Invoke(this, e);
        }

        /// <summary>
        /// Saves the data logs.
        /// </summary>
        /// <param name="logfilename">Name of the logfilename.</param>
        /// <param name="xmlfilename">Name of the xmlfilename.</param>
        /// <returns></returns>
        public async Task<XElement> GetEventLogs(string logfilename, string xmlfilename)
        {
            //event "xml" save funct
            XElement EventLogs = new XElement("result_data");

            // The token is only ever cancelled here, before the work starts. It can stop the
            // delegate from starting, but it never interrupts a run that is already under way.
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            try
            {
                // Task.Run with a cancelled token faults the awaited task with
                // TaskCanceledException, and the catch below logs nothing while the application
                // closes, so a cancelled run returns quietly.
                await Task.Run(() =>
                {

                    // A fresh HardwareInfo is created on each call. Subscribing here relays every
                    // progress message that Logs raises below through
                    // RaiseLogsProgressEvent_Continue.
                    HardwareInfo logs = new HardwareInfo();
                    logs.RaiseLogsProgressEvent += HardwareInfo_RaiseLogsProgressEvent;
                    // Replaces the "result_data" placeholder, so the placeholder is returned only
                    // when the delegate never got this far. The header values are fetched
                    // synchronously while the tree is built.
                    EventLogs = new XElement("UXD");
                    EventLogs.Add(
                        new XElement("PROGRAM_NAME", "RENTARO"),
                        new XElement("USER_ID", Errors.User_id),
                        new XElement("USB_ID", Errors.USB_ID),
                        new XElement("USB_PNP_DEVICE_ID",Errors.USB_PNP_DEVICE_ID),
                        new XElement("SESSION_HASH", Errors.SessionHash),
                        new XElement("FILE_NAME", "events-" + logfilename),
                        new XElement("GLOBAL_RESULT", "none"),
                        new XElement("CREATE_DATE", HardwareInfo.DateTime_OS()),
                         new XElement("SYSTEM_OVERVIEW",
                            new XElement("DEVICE_TYPE", HardwareInfo.DeviceType()),
                            new XElement("SYSTEM_MANUFACTURER", HardwareInfo.ComputerSystem())
                        ),
                        new XElement("EVENTS")
                    );

                    // Out is a live reference to the EVENTS child, so adding to it fills EventLogs
                    // directly.
                    XElement Out = EventLogs.Element("EVENTS");
                    // Logs is called outside the inner try. If it fails, the outer catch is
                    // reached and no file is saved. Each row is read by fixed position, with 0 as
                    // the category through 8 as the user.
                    string[][] arrCat = logs.Logs(logfilename);
                    int getlength = arrCat.Length;

                    // A row with fewer than nine entries throws while its EVENT is being built.
                    // Rows added earlier stay, the rest are dropped, the error is logged and the
                    // file is still saved. For example, with three rows where the second has only
                    // five entries, only the first EVENT is written.
                    try
                    {
                        if (arrCat != null || arrCat.Length != 0)
                        {
                            for (int i = 0; i < getlength; i++)
                            {
                                Out.Add(
                                    new XElement
                                    ("EVENT",
                                        new XElement("CATEGORY", arrCat[i][0]),
                                        new XElement("COMPUTER_NAME", arrCat[i][1]),
                                        new XElement("EVENT_CODE", arrCat[i][2]),
                                        new XElement("MESSAGE", arrCat[i][3]),
                                        new XElement("RECORD_NUMBER", arrCat[i][4]),
                                        new XElement("SOURCE_NAME", arrCat[i][5]),
                                        new XElement("TIME_WRITTEN", arrCat[i][6]),
                                        new XElement("TYPE", arrCat[i][7]),
                                        new XElement("USER", arrCat[i][8])
                                    )
                                );
                            }
                        }
                    }
                    catch
                    {
                        Errors.GatherErrors("Error happened when transforming logs from array to XML");
                    }
                    // The path is built by plain concatenation, so the "data" entry must end with
                    // a separator. An xmlfilename of "events-system" gives events-system.xml,
                    // which is the name ToHTML reads for its events-system template.
                    EventLogs.Save(Errors.DirectoryList["data"] + xmlfilename + ".xml");
                    
                }, token);
            }
            catch (Exception e)
            {
                // While the application is closing, nothing is logged. That includes the
                // TaskCanceledException from the pre-cancelled token.
                if (!Errors.ClosingApplication) Errors.GatherErrors("Error happened when saving '" + xmlfilename + "'", e);
            }
            // Returns the built tree even when saving failed, as long as the delegate reached the
            // reassignment.
            return EventLogs;
        }

        /// <summary>
        /// Generates XML Main result, which is to show System Information.
        /// </summary>
        /// <returns></returns>
        public async Task<XElement> GetSaveDataXML()
        {
            //saves "xml" funct
            XElement MainResults = new XElement("result_data");

            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            // A cancellation here surfaces as TaskCanceledException. The catch at the end handles
            // only ManagementException, so the cancellation reaches the caller.
            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            try
            {
                await Task.Run(() =>
                {
                    // The skeleton creates every section element empty, with a few header and
                    // overview values filled in directly. Those values are fetched while the tree
                    // is built, outside any try block, so a failure in any of them ends the whole
                    // collection.
                    MainResults = new XElement("UXD");
                    MainResults.Add(
                        new XElement("PROGRAM_NAME", "RENTARO"),
                        new XElement("USER_ID", Errors.User_id),
                        new XElement("USB_ID", Errors.USB_ID),
                        new XElement("USB_PNP_DEVICE_ID",Errors.USB_PNP_DEVICE_ID),
                        new XElement("SESSION_HASH", Errors.SessionHash),
                        new XElement("FILE_NAME", "result"),
                        new XElement("GLOBAL_RESULT", "none"),
                        new XElement("CREATE_DATE", HardwareInfo.DateTime_OS()),
                        new XElement("SYSTEM_OVERVIEW",
                            new XElement("SYSTEM_MANUFACTURER", HardwareInfo.ComputerSystem()),
                            new XElement("ACCOUNT_NAME", HardwareInfo.GetAccountName()),
                            new XElement("MOTHERBOARD", HardwareInfo.GetBoardMaker() + " - " + HardwareInfo.GetBoardProductId()),
                            new XElement("CPU_INFO", HardwareInfo.GetProcessorInformation()),
                            new XElement("MEMORY_SIZE", HardwareInfo.GetPhysicalMemory() + " - " + HardwareInfo.GetNoRamSlots() + " Slot(s)"),
                            new XElement("SYSTEM_UUID", HardwareInfo.Uuid()),
                            new XElement("DEVICE_TYPE", HardwareInfo.DeviceType())
                        ),
                        new XElement("OPERATING_SYSTEM",
                            new XElement("PC_NAME", HardwareInfo.GetComputerName()),
                            new XElement("ACCOUNT_NAME", HardwareInfo.User() + HardwareInfo.GetAccountName()),
                            new XElement("OS_INFO", HardwareInfo.GetOSInformation())
                        ),
                        new XElement("TIME_ZONE",
                            new XElement("LOCAL_DATETIME", HardwareInfo.DateTime_OS()),
                            new XElement("CURRENT_TIME_ZONE", HardwareInfo.CurrentTimeZone())
                        ),
                        new XElement("INSTALLED_APPLICATIONS"),
                        new XElement("INSTALLED_HOTFIXES"),
                        new XElement("DEVICE_DRIVERS"),
                        new XElement("SYSTEM_SERVICES"),
                        new XElement("NETWORK_ADAPTERS"),
                        new XElement("RUNNING_PROCESSES"),
                        new XElement("ENVIRONMENTAL_VARIABLES"),
                        new XElement("HARDWARE_INVENTORY"),
                        new XElement("ENABLED_DEVICES"),
                        new XElement("DISABLED_DEVICES"),
                        new XElement("BIOS"),
                        new XElement("NEW_SYSTEM_OVERVIEW",
                            new XElement("PROCESSOR"),
                            new XElement("OPERATING_SYSTEM")
                        )
                    );

                    //XML New
                    XElement MultiOverview = MainResults.Element("OPERATING_SYSTEM");
                    XElement MultiBios = MainResults.Element("BIOS");
                    XElement MultiInstaller = MainResults.Element("INSTALLED_APPLICATIONS");
                    XElement MultiHotfix = MainResults.Element("INSTALLED_HOTFIXES");
                    XElement MultiDrivers = MainResults.Element("DEVICE_DRIVERS");
                    XElement MultiServices = MainResults.Element("SYSTEM_SERVICES");
                    XElement MultiInterface = MainResults.Element("NETWORK_ADAPTERS");
                    XElement MultiProcess = MainResults.Element("RUNNING_PROCESSES");
                    XElement MultiEnvironmental = MainResults.Element("ENVIRONMENTAL_VARIABLES");
                    XElement MultiHardware = MainResults.Element("HARDWARE_INVENTORY");
                    XElement MultiEnableD = MainResults.Element("ENABLED_DEVICES");
                    XElement MultiDisableD = MainResults.Element("DISABLED_DEVICES");
                    // Element returns the first direct child with the given name. MultiOverview is
                    // therefore the top-level OPERATING_SYSTEM, while the OPERATING_SYSTEM nested
                    // under NEW_SYSTEM_OVERVIEW is reached only through New_MultiOverview.
                    XElement New_MultiOverview = MainResults.Element("NEW_SYSTEM_OVERVIEW");

                    // The console lines only mark progress. The two NEW_SYSTEM_OVERVIEW loops and
                    // the processor loop have no try block, so an exception there ends the
                    // collection.
                    Console.WriteLine("PROCESSOR");
                    XElement NewCPU = New_MultiOverview.Element("PROCESSOR");
                    foreach (KeyValuePair<string, string> entry in HardwareInfo.NewSysOverview_CPU())
                    {
                        // Dictionary keys become element names. Each key must be a valid XML name,
                        // or the XElement constructor throws.
                        NewCPU.Add(new XElement(entry.Key, entry.Value));
                    }


                    Console.WriteLine("OPERATING_SYSTEM");
                    var os = New_MultiOverview.Element("OPERATING_SYSTEM");
                    foreach (KeyValuePair<string, string> entry in HardwareInfo.GetOSInformationArray())
                    {
                        os.Add(new XElement(entry.Key, entry.Value));
                    }

                    Console.WriteLine("MULTI_PROCESSOR");
                    // Unlike the overview loops, processor details are stored as PROCESSOR
                    // elements with KEY and VALUE children. Keys are kept as text here and never
                    // become element names.
                    foreach (KeyValuePair<string, string> entry in HardwareInfo.AllAboutProcessor())
                    {
                        MultiHardware.Add(new XElement("PROCESSOR", new XElement("KEY", entry.Key), new XElement("VALUE", entry.Value)));
                    }

                    // Fetched before the memory-stick section and outside its try block, so an
                    // exception from SMBIOSRam escapes the delegate.
                    List<HardwareInfo.MemoryDevice> RAM = HardwareInfo.SMBIOSRam();

                    Console.WriteLine("PHYSICAL_MEMORY");
                    try
                    {
                        // The count comes from the first MemorySticks call and the rows from the
                        // second. The loop therefore relies on both calls returning the same
                        // number of sticks.
                        int cLength = HardwareInfo.MemorySticks().Length;
                        string[][][] physicalMemory = HardwareInfo.MemorySticks();
                        if (physicalMemory != null || physicalMemory.Length != 0)
                        {

                            for (int i = 0; i < cLength; i++)
                            {
                                if (physicalMemory[i] != null)
                                {
                                    // A stick is written only when all of its first seven entries
                                    // are non-null. Any other stick is skipped without a log
                                    // entry.
                                    if (physicalMemory[i][0] != null && physicalMemory[i][1] != null && physicalMemory[i][2] != null && physicalMemory[i][3] != null && physicalMemory[i][4] != null && physicalMemory[i][5] != null && physicalMemory[i][6] != null)
                                    {
                                        // The columns are not written in index order. Index 5 goes
                                        // to MEMORY_TYPE ahead of PART_NUMBER (3) and
                                        // SERIAL_NUMBER (4), and index 6 goes to SPEED.
                                        MultiHardware.Add
                                        (
                                            new XElement("PHYSICAL_MEMORY",
                                                new XElement("CAPACITY", physicalMemory[i][0]),
                                                new XElement("DEVICE_LOCATOR", physicalMemory[i][1]),
                                                new XElement("MANUFACTURER", physicalMemory[i][2]),
                                                new XElement("MEMORY_TYPE", physicalMemory[i][5]),
                                                new XElement("PART_NUMBER", physicalMemory[i][3]),
                                                new XElement("SERIAL_NUMBER", physicalMemory[i][4]),
                                                new XElement("SPEED", physicalMemory[i][6])
                                            )
                                        );
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("MEMORY RAM FROM SMBIOS");
                    try
                    {
                        foreach (HardwareInfo.MemoryDevice memory in RAM)
                        {
                            // Writes one SMBIOSRam element per module. MANUFACTURER and
                            // MODULE_MANUFACTURER both come from CheckManufacturer on the same
                            // ModuleManufacturerId, so they hold the same value. If a module
                            // throws, the modules already added stay.
                            MultiHardware.Add(
                            new XElement("SMBIOSRam",
                                new XElement("PHYSICAL_MEMORY_ARRAY_HANDLE", memory.PhysicalMemoryArrayHandle),
                                new XElement("TOTAL_WIDTH", memory.TotalWidth),
                                new XElement("DATA_WIDTH", memory.DataWidth),
                                new XElement("FORM_FACTOR", memory.FormFactor),
                                new XElement("DEVICE_LOCATOR", memory.DeviceLocator),
                                new XElement("BANK_LOCATOR", memory.BankLocator),
                                new XElement("MEMORY_TYPE", memory.MemoryType),
                                new XElement("TYPE_DETAILS", memory.TypeDetail),
                                new XElement("SPEED", memory.Speed),
                                new XElement("MANUFACTURER", HardwareInfo.CheckManufacturer(memory.ModuleManufacturerId)),
                                new XElement("SERIAL_NUMBER", memory.SerialNumber),
                                new XElement("ASSET_TAG", memory.AssetTag),
                                new XElement("PART_NUMBER", memory.PartNumber),
                                new XElement("RANK", memory.Rank),
                                new XElement("CONFIGURED_MEMORY_CLOCK_SPEED", memory.ConfiguredMemoryClockSpeed),
                                new XElement("MINIMUM_VOLTAGE", memory.MinimumVoltage),
                                new XElement("MAXIMUM_VOLTAGE", memory.MaximumVoltage),
                                new XElement("CONFIGURED_VOLTAGE", memory.ConfiguredVoltage),
                                new XElement("MEMORY_TECHNOLOGY", memory.MemoryTechnology),
                                new XElement("FIRMWARE_VERSION", memory.FirmwareVersion),
                                new XElement("MODULE_MANUFACTURER", HardwareInfo.CheckManufacturer(memory.ModuleManufacturerId))
                                )
                            );
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }


                    Console.WriteLine("MEMORY_USAGE");
                    try
                    {

                        // Usage figures are stored as KEY/VALUE pairs, one MEMORY_USAGE element
                        // each.
                        foreach (KeyValuePair<string, string> entry in HardwareInfo.MemoryUsage())
                        {
                            MultiHardware.Add(new XElement("MEMORY_USAGE", new XElement("KEY", entry.Key), new XElement("VALUE", entry.Value)));

                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    Console.WriteLine("PHYSICAL DISK DRIVES");
                    try
                    {
                        // The inner try covers one drive at a time. A drive with fewer than six
                        // entries is printed and skipped while the loop continues, and a failure
                        // of GetDiskPI itself lands in the outer catch.
                        string[][] sinf = HardwareInfo.GetDiskPI();
                        int length = sinf.Length;
                        for (int i = 0; i < length; i++)
                        {
                            try
                            {
                                MultiHardware.Add(
                                    new XElement
                                    ("PHYSICAL_DRIVE",
                                        new XElement("NAME", sinf[i][0]),
                                        new XElement("SERIAL_NUMBER", sinf[i][1]),
                                        new XElement("FIRMWARE_REVISION", sinf[i][2]),
                                        new XElement("SIZE", sinf[i][3]),
                                        new XElement("INTERFACE_TYPE", sinf[i][4]),
                                        new XElement("HEALTH_STATUS", sinf[i][5])
                                    )
                                );
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    Console.WriteLine("LOGICAL_DRIVES");
                    try
                    {
                        // Each logical drive has seven columns. There is no per-row try here, so a
                        // short row ends the section, while drives added before it stay.
                        string[][] winf = HardwareInfo.GetLogicalDrives();
                        int length = winf.Length;
                        if (winf != null || winf.Length != 0)
                        {
                            for (int i = 0; i < length; i++)
                            {
                                MultiHardware.Add(
                                    new XElement
                                    ("LOGICAL_DRIVE", 
                                        new XElement("LOGICAL_DRIVE_NAME", winf[i][0]),
                                        new XElement("LOGICAL_DRIVE_TYPE", winf[i][1]),
                                        new XElement("VOLUME_LABEL", winf[i][2]),
                                        new XElement("DRIVE_FORMAT", winf[i][3]),
                                        new XElement("AVAILABLE_FREE_SPACE", winf[i][4]),
                                        new XElement("TOTAL_FREE_SPACE", winf[i][5]),
                                        new XElement("TOTAL_SIZE", winf[i][6]) 
                                    )
                                );

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("LOGICAL_DRIVES_WITH_DRIVE_CORRELATION");
                    try
                    {
                        //This is good for comparision between partitions and physical disk drives
                        List<Device> disks = HardwareInfo.LogicalDrives();
                        // Writes one LOGICAL_DRIVE_CORRELATION per disk. The Select yields one
                        // PARTITION child per partition, with its name and letter, and XElement
                        // expands the sequence as content.
                        foreach (var disk in disks)
                        {
                            MultiHardware.Add(
                                new XElement
                                ("LOGICAL_DRIVE_CORRELATION",
                                    new XElement("DEVICE_ID", disk.DeviceId),
                                    new XElement("SERIAL_NUMBER", disk.SerialNumber),
                                    disk.Partitions.Select((x, y) => new XElement(
                                        "PARTITION", new XElement("PARTITION_NAME", x.PartitionName), new XElement("PARTITION_LETTER", x.Letter)))
                                )
                            );
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("GPU ");
                    try
                    {
                      // Each GPU row is read by fixed position, with ten columns from NAME to
                      // VIDEO_MEMORY_TYPE.
                      string[][] vinf = HardwareInfo.VideoController();
                      int length = vinf.Length;
                      if (vinf != null || vinf.Length != 0)
                      {
                        for (int i = 0; i < length; i++)
                        {
                            MultiHardware.Add(
                                new XElement("GPU",
                                    new XElement("NAME", vinf[i][0]),
                                    new XElement("DEVICE_ID", vinf[i][1]),
                                    new XElement("ADAPTER_RAM", vinf[i][2]),
                                    new XElement("ADAPTER_DUC_TYPE", vinf[i][3]),
                                    new XElement("MONOCHROME", vinf[i][4]),
                                    new XElement("INSTALL_DISPLAY_DRIVERS", vinf[i][5]),
                                    new XElement("DRIVER_VERSION", vinf[i][6]),
                                    new XElement("VIDEO_PROCESSOR", vinf[i][7]),
                                    new XElement("VIDEO_ARCHITECTURE", vinf[i][8]),
                                    new XElement("VIDEO_MEMORY_TYPE", vinf[i][9])
                                )
                                );
                        }
                      }
                    }
                    catch (Exception e)
                    {
                        Console.Write(e.Message);
                    }

                    Console.WriteLine("MONITOR");
                    try
                    {
                        // Monitor is queried before the OS check, but its rows are written only
                        // when the OS caption from a second query does not contain "Windows 7". A
                        // caption of "Microsoft Windows 7 Professional" skips the section, while
                        // "Microsoft Windows 10 Pro" writes it. A missing CAPTION key throws
                        // KeyNotFoundException, which the catch below handles.
                        string[][] minfo = HardwareInfo.Monitor();

                        if (!HardwareInfo.GetOSInformationArray()["CAPTION"].Contains("Windows 7"))
                        {
                            int length = minfo.Length;
                            if (minfo != null || minfo.Length != 0)
                            {
                                for (int i = 0; i < length; i++)
                                {
                                    MultiHardware.Add(
                                        new XElement("MONITOR",
                                            new XElement("NAME", minfo[i][0]),
                                            new XElement("IMAGE_RUNTIME_VERSION", minfo[i][1]),
                                            new XElement("DIAGONAL", minfo[i][2]),
                                            new XElement("RESOLUTION", minfo[i][3]),
                                            new XElement("IS_PRIMARY", minfo[i][4])
                                        )
                                    );
                                }
                            }
                        }
                    }

                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }


                    Console.WriteLine("SYSTEM_SMBIOS");
                    try
                    {
                        // Every lookup runs while the element is being built. A missing key
                        // therefore throws before Add, and no partial SYSTEM_SMBIOS element is
                        // left in the tree.
                        Dictionary<string, string> SMBIOS = HardwareInfo.SMBIOSInfo();
                        MultiHardware.Add
                        (
                            new XElement("SYSTEM_SMBIOS",
                                new XElement("SYSTEM_MANUFACTURER", SMBIOS["SYSTEM_MANUFACTURER"]),
                                new XElement("PRODUCT_NAME", SMBIOS["PRODUCT_NAME"]),
                                new XElement("PRODUCT_VERSION", SMBIOS["PRODUCT_VERSION"]),
                                new XElement("SERIAL_NUMBER", SMBIOS["SERIAL_NUMBER"]),
                                new XElement("UUID", SMBIOS["UUID"]),
                                new XElement("SKU", SMBIOS["SKU"]),
                                new XElement("PRODUCT_FAMILY", SMBIOS["PRODUCT_FAMILY"]),
                                new XElement("ROM_SIZE", SMBIOS["ROM_SIZE"])
                            )
                        );
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("MOTHERBOARD");
                    try
                    {
                        // Works the same way for the five motherboard keys. This catch prints the
                        // whole exception rather than only its message.
                        Dictionary<string, string> Mobo = HardwareInfo.Motherboard();
                        MultiHardware.Add
                        (
                            new XElement("MOTHERBOARD",
                                new XElement("MANUFACTURER", Mobo["MANUFACTURER"]),
                                new XElement("MODEL", Mobo["MODEL"]),
                                new XElement("VERSION", Mobo["VERSION"]),
                                new XElement("PART_NUMBER", Mobo["PART_NUMBER"]),
                                new XElement("SERIAL_NUMBER", Mobo["SERIAL_NUMBER"])
                            )
                        );
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                    Console.WriteLine("SOUND_DEVICES");
                    try
                    {
                        // Each sound device row has four columns: name, device ID, manufacturer
                        // and status.
                        string[][] sdinf = HardwareInfo.SoundDevices();
                        int length = sdinf.Length;
                        if (sdinf != null || sdinf.Length != 0)
                        {
                            for (int i = 0; i < length; i++)
                            {
                                MultiHardware.Add(
                                    new XElement("SOUND_DEVICE",
                                        new XElement("NAME", sdinf[i][0]),
                                        new XElement("DEVICE_ID", sdinf[i][1]),
                                        new XElement("MANUFACTURER", sdinf[i][2]),
                                        new XElement("STATUS", sdinf[i][3])
                                    )
                                );
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("ENABLED_DEVIES");
                    try
                    {
                        // Devices is queried once and reused by both passes. Index 3 of each
                        // device is a string array joined with newlines, so only an exact "True"
                        // or "False" sorts the device. For example, ["True"] is listed as enabled,
                        // while ["True","False"] joins to two lines and is listed in neither
                        // section. The category key becomes the element name.
                        Dictionary<string, string[][][]> Devices = HardwareInfo.Devices();
                        foreach (KeyValuePair<string, string[][][]> entry in Devices)
                        {
                            for (int i = 0; i < entry.Value.Length; i++)
                            {
                                if (string.Join(Environment.NewLine, entry.Value[i][3]) == "True")
                                {
                                    // DESCRIPTION receives the array as text content, so its
                                    // strings are run together with no separator. The attribute
                                    // joins the same strings with newlines: ["A","B"] gives text
                                    // "AB" and attribute "A" newline "B".
                                    MultiEnableD.Add(
                                    new XElement(entry.Key,
                                        new XElement("DESCRIPTION", entry.Value[i][0], new XAttribute("description", string.Join(Environment.NewLine, entry.Value[i][0]))),
                                        new XElement("DEVICE_ID", entry.Value[i][1]),
                                        new XElement("PNP_DEVICE_ID", entry.Value[i][2]),
                                        new XElement("STATUS", entry.Value[i][3]),
                                        new XAttribute("title", entry.Key)
                                    )
                                );
                                }
                            }
                        }

                        //DISABLED_DEVICES
                        Console.WriteLine("DISABLED_DEVICES");
                        // The disabled pass uses the same structure with "False". Both passes
                        // share one try, so an exception in the enabled pass also skips every
                        // disabled device.
                        foreach (KeyValuePair<string, string[][][]> entry in Devices)
                        {
                            for (int i = 0; i < entry.Value.Length; i++)
                            {
                                if (string.Join(Environment.NewLine, entry.Value[i][3]) == "False")
                                {
                                    MultiDisableD.Add(
                                    new XElement(entry.Key,
                                        new XElement("DESCRIPTION", entry.Value[i][0], new XAttribute("description", string.Join(Environment.NewLine, entry.Value[i][0]))),
                                        new XElement("DEVICE_ID", entry.Value[i][1]),
                                        new XElement("PNP_DEVICE_ID", entry.Value[i][2]),
                                        new XElement("STATUS", entry.Value[i][3]),
                                        new XAttribute("title", entry.Key)
                                    )
                                );
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("ENVIRONMENTAL_VARIABLES");

                    try
                    {
                        // Each variable becomes an ENVIRONMENTAL_VARIABLE element with KEY and
                        // VALUE children.
                        foreach (KeyValuePair<string, string> entry in HardwareInfo.EnvironmentalVariables())
                        {
                            MultiEnvironmental.Add(
                                    new XElement("ENVIRONMENTAL_VARIABLE",
                                        new XElement("KEY", entry.Key),
                                        new XElement("VALUE", entry.Value)
                                    )
                                );
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("NETWORK_ADAPTERS");
                    try
                    {
                        // Fills RUNNING_PROCESSES with nine fixed-position columns per process,
                        // from NAME to CREATION_DATE.
                        string[][] ainfo = HardwareInfo.ShowRunningProcesses();
                        if (ainfo != null || ainfo.Length != 0)
                        {
                            for (int i = 0; i < ainfo.Length; i++)
                            {
                                MultiProcess.Add(
                                    new XElement("RUNNING_PROCESS",
                                        new XElement("NAME", ainfo[i][0]),
                                        new XElement("ID", ainfo[i][1]),
                                        new XElement("PRIORITY", ainfo[i][2]),
                                        new XElement("PHYSICAL_MEMORY_USAGE", ainfo[i][3]),
                                        new XElement("PAGED_SYSTEM_MEMORY_SIZE", ainfo[i][4]),
                                        new XElement("PAGED_MEMORY_SIZE", ainfo[i][5]),
                                        new XElement("USER_MODE_TIME", ainfo[i][6]),
                                        new XElement("TOTAL_TIME", ainfo[i][7]),
                                        new XElement("CREATION_DATE", ainfo[i][8])
                                    )
                                );
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("NETWORK_ADAPTERS");
                    try
                    {
                        // Each adapter row has eleven columns, read by index 0 through 10.
                        string[][] ainfo = HardwareInfo.ShowNetworkInterfaces();
                        if (ainfo != null || ainfo.Length != 0)
                        {
                            for (int i = 0; i < ainfo.Length; i++)
                            {
                                MultiInterface.Add(new XElement("NETWORK_ADAPTER",
                                   new XElement("NAME", ainfo[i][0]),
                                    new XElement("NETWORK_INTERFACE_TYPE", ainfo[i][1]),
                                    new XElement("PHYSICAL_ADDRESS", ainfo[i][2]),
                                    new XElement("OPERATIONAL_STATUS", ainfo[i][3]),
                                    new XElement("IS_DNS_ENABLED", ainfo[i][4]),
                                    new XElement("IS_DYNAMIC_DNS_ENABLED", ainfo[i][5]),
                                    new XElement("RECEIVE_ONLY", ainfo[i][6]),
                                    new XElement("MULTICAST", ainfo[i][7]),
                                    new XElement("SPEED", ainfo[i][8]),
                                    new XElement("VERSION", ainfo[i][9]),
                                    new XElement("OUTPUT_QUEUE_LENGTH", ainfo[i][10])
                                ));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("SYSTEM_SERVICES");
                    try
                    {
                        // ToArray enumerates the whole sequence before anything is added. A
                        // failure while enumerating therefore adds no SYSTEM_SERVICE at all. Item1
                        // to Item3 map to NAME, CAPTION and DESCRIPTION.
                        Tuple<string, string, string>[] services = HardwareInfo.SystemServices().ToArray();
                        foreach (Tuple<string, string, string> sinfo in services)
                        {
                            MultiServices.Add(
                                   new XElement("SYSTEM_SERVICE",
                                    new XElement("NAME", sinfo.Item1),
                                    new XElement("CAPTION", sinfo.Item2),
                                    new XElement("DESCRIPTION", sinfo.Item3)
                                ));
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("DEVICE_DRIVERS");
                    try
                    {
                        // Works the same way for drivers: the six tuple items map in order from
                        // NAME_DESCRIPTION to INSTALL_DATE.
                        Tuple<string, string, string, string, string, string>[] dinfo = HardwareInfo.DeviceDrivers().ToArray();
                        foreach (Tuple<string, string, string, string, string, string> driver in dinfo)
                        {
                            MultiDrivers.Add(
                                   new XElement("DEVICE_DRIVER",
                                    new XElement("NAME_DESCRIPTION", driver.Item1),
                                    new XElement("PROVIDER_NAME", driver.Item2),
                                    new XElement("MANUFACTURER", driver.Item3),
                                    new XElement("VERSION", driver.Item4),
                                    new XElement("INF_NAME", driver.Item5),
                                    new XElement("INSTALL_DATE", driver.Item6)
                                ));
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }


                    Console.WriteLine("INSTALLED_HOTFIX");
                    try
                    {
                        // Hotfix tuples map in order to NAME, DESCRIPTION and INSTALL_DATE.
                        Tuple<string, string, string>[] h = HardwareInfo.HotFixes().ToArray();
                        foreach (Tuple<string, string, string> p in h)
                        {
                            MultiHotfix.Add(
                                   new XElement("INSTALLED_HOTFIX",
                                    new XElement("NAME", p.Item1),
                                    new XElement("DESCRIPTION", p.Item2),
                                    new XElement("INSTALL_DATE", p.Item3)
                                ));
                        }

                    }
                    catch(Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    Console.WriteLine("INSTALLED_APPS");
                    try
                    {
                        // Application tuples map in order to APP_NAME, VENDOR, VERSION and
                        // INSTALL_DATE.
                        Tuple<string, string, string, string>[] a = HardwareInfo.InstalledApplications().ToArray();
                        foreach (Tuple<string, string, string, string> p in a)
                        {
                            MultiInstaller.Add(
                                   new XElement("INSTALLED_APP",
                                    new XElement("APP_NAME", p.Item1),
                                    new XElement("VENDOR", p.Item2),
                                    new XElement("VERSION", p.Item3),
                                    new XElement("INSTALL_DATE", p.Item4)
                                ));
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }


                    Console.WriteLine("SYSTEM_INFO_LIST");
                    try
                    {
                        // OsList keys become element names. They are appended to the top-level
                        // OPERATING_SYSTEM after PC_NAME, ACCOUNT_NAME and OS_INFO.
                        foreach (KeyValuePair<string, string> entry in HardwareInfo.OsList())
                        {
                            MultiOverview.Add(new XElement(entry.Key, entry.Value));
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }


                    Console.WriteLine("BIOS");
                    try
                    {
                        // BIOS keys also become element names, so each must be a valid XML name.
                        foreach (KeyValuePair<string, string> entry in HardwareInfo.BIOS())
                        {
                            MultiBios.Add(new XElement(entry.Key, entry.Value));
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }

                    Console.WriteLine("GENERATING XML");
                    // In silent mode result.xml is not written, but the tree is still returned.
                    // Most ToHTML templates read result.xml, so they would render whatever file is
                    // already there.
                    if (!Program.isSilent)
                    {
                        MainResults.Save(Errors.DirectoryList["data"] + "result.xml");
                    }
                    Console.WriteLine("OUTPUT FILE!");
                }, token);
            }
            catch(ManagementException e)
            {
                // Only ManagementException is handled here. Any other exception thrown outside the
                // section try blocks reaches the awaiting caller.
                Errors.GatherErrors("Error in 'ProcessData'. Info was not collected", e);

            }

            return MainResults;

        }

        /// <summary>
        /// Exports the XML to json.
        /// </summary>
        /// <returns></returns>
        public async Task ExportXMLtoJSON()
        {
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            try
            {
                await Task.Run(() =>
                {
                    // Takes every .xml file in the data directory, including the event files and
                    // the files rewritten by ChangeToFit.
                    string[] xmls = Directory.GetFiles(Errors.DirectoryList["data"], "*.xml");

                    foreach (string xml in xmls)
                    {
                        string filename_no_ext = Path.GetFileNameWithoutExtension(xml);
                        // Only files that Errors.FileChecker accepts are converted. The path is
                        // rebuilt from the bare name, which points back to the same file.
                        bool exists = Errors.FileChecker(filename_no_ext + ".xml", "xml", Errors.DirectoryList["data"]);
                        if (exists)
                        {
                            string path = Errors.DirectoryList["data"] + filename_no_ext + ".xml";
                            XmlDocument document = new XmlDocument();
                            // Loading malformed XML throws out of the loop into the outer catch,
                            // so any files after it are left unconverted.
                            document.Load(path);
                            // The first copy goes into a subfolder of the data directory named by
                            // SessionHash. File.CreateText overwrites an existing file and throws
                            // if that folder does not exist.
                            using (StreamWriter sw = File.CreateText(Errors.DirectoryList["data"] + @"\" + Errors.SessionHash + @"\" + filename_no_ext + ".json"))
                            {
                                JsonSerializer serializer = new JsonSerializer();
                                serializer.Serialize(sw, document);
                            }
                            // The second copy goes to the "latest" directory and replaces any file
                            // of the same name. For example, result.xml becomes result.json both
                            // in the session folder and in latest.
                            using (StreamWriter sw = File.CreateText(Errors.DirectoryList["latest"] + @"\" + filename_no_ext + ".json"))
                            {
                                JsonSerializer serializer = new JsonSerializer();
                                serializer.Serialize(sw, document);
                            }
                        }
                    }
                }, token);
            }
            catch (Exception e)
            {
                if (!Errors.ClosingApplication) Errors.GatherErrors("Error happened in 'ExportXMLtoJSON' method", e);
            }
        }

        /// <summary>
        /// To the HTML.
        /// </summary>
        /// <returns></returns>
        public async Task ToHTML()
        {
            // Each name is a folder under the template directory that holds layout-<name>.xsl. The
            // name is also the default base name of the HTML output.
            string[] template = new string[]
            {
                "device-drivers",
                "disabled-devices",
                "enabled-devices",
                "environmental-variables",
                "events-application",
                "events-security",
                "events-system",
                "hardware-inventory",
                "installed-applications",
                "installed-hotfixes",
                "network-adapters",
                "running-processes",
                "system-overview",
                "system-services",
                "wstpusb",
                "qtw",
                "uav"
            };

            foreach (var tem in template)
            {
                try
                {
                    // By default a template reads result.xml and writes an HTML file with its own
                    // name.
                    string XMLName = "result";
                    string HTMLName = tem;

                    // The three event templates read their own XML files, which are named like the
                    // templates.
                    if (tem == "events-application" || tem == "events-security" || tem == "events-system")
                    {
                        XMLName = tem;
                    }
                    // The system overview page is written as index.html instead of
                    // system-overview.html.
                    if (tem == "system-overview" )
                    {
                        HTMLName = "index";
                    }
                    // These three templates are optional. They run only when their XML file is
                    // present, and their file is first rewritten by ChangeToFit so it carries the
                    // standard header.
                    if (tem == "wstpusb" || tem == "qtw" || tem == "uav")
                    {
                        bool exists = Errors.FileChecker(tem + ".xml", "xml", Errors.DirectoryList["data"]);
                        if (exists)
                        {
                            await ChangeToFit(tem);
                            await TransformAndSaveAsync(
                            Errors.DirectoryList["template"] + tem + "/layout-" + tem + ".xsl",
                            Errors.DirectoryList["data"] + tem + ".xml",
                            Errors.DirectoryList["latest"] + HTMLName + ".html");
                        }
                    }
                    else
                    {
                        // For example, "device-drivers" applies
                        // template/device-drivers/layout-device-drivers.xsl to data/result.xml and
                        // writes latest/device-drivers.html.
                        await TransformAndSaveAsync(
                            Errors.DirectoryList["template"] + tem + "/layout-" + tem + ".xsl",
                            Errors.DirectoryList["data"] + XMLName + ".xml",
                            Errors.DirectoryList["latest"] + HTMLName + ".html");
                    }

                }
                catch
                {
                    // The try covers one template at a time, so a failure does not stop the rest.
                    // ChangeToFit and TransformAndSaveAsync log their own errors, so this mainly
                    // catches lookups such as a missing DirectoryList key.
                    Errors.GatherErrors("Error 70H7M1");
                }
            }
        }

        /// <summary>
        /// Rewrites the named XML file in the data directory so that it has a "UXD" root and the
        /// same header elements as the files this class generates. The global result is carried
        /// over from the source file.
        /// </summary>
        private async Task ChangeToFit(string tem)
        {
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            try
            {
                await Task.Run(() =>
                {
                    // The file is loaded twice. The XDocument, re-parsed into a copy, supplies the
                    // content, and the XmlDocument is used only to find the result element.
                    XDocument imported = XDocument.Load(Errors.DirectoryList["data"] + tem + ".xml");
                    XDocument detached = XDocument.Parse(imported.ToString());
                    XmlDocument globalresult = new XmlDocument();


                    globalresult.Load(Errors.DirectoryList["data"] + tem + ".xml");
                    string global_result = "none";
                    // The first "globalresult" anywhere in the document wins, then the first
                    // "GlobalResult". Tag names are matched case-sensitively, and "none" is kept
                    // when neither exists.
                    if (globalresult.GetElementsByTagName("globalresult")[0] != null)
                    {
                        global_result = globalresult.GetElementsByTagName("globalresult")[0].InnerText;
                    }
                    else if (globalresult.GetElementsByTagName("GlobalResult")[0] != null)
                    {
                        global_result = globalresult.GetElementsByTagName("GlobalResult")[0].InnerText;
                    }

                    // The new root keeps the original root's attributes and child nodes, but not
                    // the original root's name.
                    XDocument fitted = new XDocument(new XElement("UXD",
                        detached.Root.Attributes(),
                        detached.Root.Nodes()
                    ));

                    // Removes every SYSTEM_OVERVIEW at any depth, so the one appended below is the
                    // only one left.
                    fitted.Descendants("SYSTEM_OVERVIEW").Remove();
                    // The header is appended after the original content. Only SYSTEM_OVERVIEW is
                    // removed first, so running this again on a file it already rewrote keeps the
                    // earlier PROGRAM_NAME through CREATE_DATE elements alongside the new ones.
                    fitted.Root.Add(
                        new XElement("PROGRAM_NAME", tem),
                        new XElement("USER_ID", Errors.User_id),
                        new XElement("USB_ID", Errors.USB_ID),
                        new XElement("USB_PNP_DEVICE_ID",Errors.USB_PNP_DEVICE_ID),
                        new XElement("SESSION_HASH", Errors.SessionHash),
                        new XElement("FILE_NAME", tem),
                        new XElement("GLOBAL_RESULT", global_result),
                        new XElement("CREATE_DATE", HardwareInfo.DateTime_OS()),
                        new XElement("SYSTEM_OVERVIEW",
                            new XElement("DEVICE_TYPE", HardwareInfo.DeviceType()),
                            new XElement("SYSTEM_MANUFACTURER", HardwareInfo.ComputerSystem())
                        )
                    );
                    // Overwrites the source file in place, and ToHTML then transforms that
                    // rewritten file.
                    fitted.Save(Errors.DirectoryList["data"] + tem + ".xml");

                }, token);

            }
            catch (Exception e)
            {
                Errors.GatherErrors("Error happened during XML to JSON conver", e);
            }
        }

        private string ReplaceBadChars(string str)
        {
            // Builds a new string in which every !, @, #, $, % or _ is replaced with "-". For
            // example, "a_b#c%" becomes "a-b-c-". Other characters are kept.
            Regex r = new Regex("[!@#$%_]");

            string newstring = str;
            string replacement = "-";
            foreach (char c in str)
            {
                if (r.IsMatch(c.ToString()))
                {
                    // Replace swaps every occurrence of the matched character at once, so later
                    // repeats of the same character find nothing left to change.
                    newstring = newstring.Replace(c.ToString(), replacement);
                }
            }
            return newstring;
        }

        /// <summary>
        /// Transform and save.
        /// </summary>
        /// <param name="Template">The template.</param>
        /// <param name="data">The data.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        private async Task TransformAndSaveAsync(string Template, string data, string target)
        {
            var tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;

            if (Errors.ClosingApplication)
            {
                tokenSource.Cancel();
            }
            try
            {
                await Task.Run(() =>
                {
                    // The stylesheet is compiled again on every call. Transform reads the data
                    // file by path and writes the result to the target file, replacing any
                    // existing file.
                    XslCompiledTransform trans = new XslCompiledTransform();
                    trans.Load(Template);
                    trans.Transform(data, target);

                }, token);
            }
            catch
            {
                // Any failure is reported with this message naming the data file, including one
                // raised while loading the stylesheet, and the HTML file is then not produced.
                Errors.GatherErrors("XML File " + data + " is corrupted. Please check manualy and verify.");
            }
        }
    }
}
