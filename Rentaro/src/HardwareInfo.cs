/*
 * Gathers a snapshot of the local Windows machine and returns it as dictionaries, jagged string
 * arrays, tuple lists or small data objects for a caller to show or export. The snapshot covers
 * hardware, firmware, the operating system, installed software and running state. Most methods run
 * a WMI query through ManagementObjectSearcher. Others read SMBIOS tables through the iTin DMI
 * library, the registry, Windows Forms screens, user32 display settings, a native uxddxgi.dll
 * helper, DriveInfo, NetworkInterface or Process. The methods share no mutable state and can be
 * called in any order; several reuse helpers here such as SizeSuffix, CondStr, MemoryTypeString,
 * MonitorNames and GetPhysicalMemory. Most catch their own exceptions, report them through
 * Rentaro.Errors.GatherErrors and return whatever they collected before the failure, with Unknown
 * or a labelled fallback text for absent values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;
using System.Dynamic;
using ConsoleTables;
using System.IO;
using Microsoft.Win32;
using iTin.Hardware.Specification;
using iTin.Hardware.Specification.Dmi;
using iTin.Hardware.Specification.Dmi.Property;
using iTin.Core.Hardware.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Microsoft.VisualBasic.Devices;
using WindowsDisplayAPI.DisplayConfig;

/// <summary>
/// Static query methods plus one instance method, Logs, which needs an instance so that it can
/// raise RaiseLogsProgressEvent while it reads entries.
/// </summary>
public class HardwareInfo
{
    /// <summary>
    /// Managed mirror of the Win32 DEVMODE structure, filled by EnumDisplaySettings in Monitor. A
    /// C# struct is laid out sequentially in declaration order, so adding, removing or reordering
    /// any field shifts the native offsets and corrupts what the call writes back. The position,
    /// orientation and fixed-output fields sit where the display variant of the native union lies.
    /// </summary>
    public struct DEVMODE
    {
        /// <summary>
        /// Both string fields are marshalled as inline buffers of exactly 32 characters, matching
        /// the native fixed arrays. The struct names no CharSet, so they marshal as ANSI, which
        /// lines up with the EnumDisplaySettings import that names no CharSet either.
        /// </summary>
        private const int CCHDEVICENAME = 32;
        private const int CCHFORMNAME = 32;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        /// <summary>
        /// The caller must set dmSize to the marshalled size of this struct before calling
        /// EnumDisplaySettings, so the native side knows which layout it is filling; Monitor does
        /// this for each screen.
        /// </summary>
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;

        public int dmPositionX;
        public int dmPositionY;
        public ScreenOrientation dmDisplayOrientation;
        public int dmDisplayFixedOutput;

        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        /// <summary>
        /// Width and height hold the current resolution read by Monitor, so 1920 and 1080 become
        /// the text 1920x1080.
        /// </summary>
        public int dmPelsWidth;
        public int dmPelsHeight;

        public int dmDisplayFlags;
        public int dmDisplayFrequency;

        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;

        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;

        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    /// <summary>
    /// Both entry points come from the native uxddxgi.dll, which has to be loadable when
    /// VideoController first calls into it; otherwise the call throws and VideoController's catch
    /// logs it.
    /// </summary>
    [DllImport("uxddxgi.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    public static extern int GetAdaptersCount();

    /// <summary>
    /// Fills AdapterName and the two memory counters by reference for adapter NumOfDev.
    /// VideoController treats a return of 0 as success and multiplies both counters by 1024
    /// squared, so it reads them as megabytes.
    /// </summary>
    [DllImport("uxddxgi.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    public static extern int VidMemViaDXGI(int NumOfDev, StringBuilder AdapterName, ref int DedicatedVidMem, ref int SharedSysMem);

    /// <summary>
    /// Reads display mode iModeNum of the named device into lpDevMode; ENUM_CURRENT_SETTINGS, which
    /// is -1, asks for the mode currently in use rather than an entry from the list of supported
    /// modes.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);
    private const int ENUM_CURRENT_SETTINGS = -1;

    /// <summary>
    /// Reads system identity fields from the SMBIOS tables through the iTin DMI library and returns
    /// them under fixed upper-case keys. A value becomes Unknown when its query fails or yields
    /// null, and the text fields pass through CondStr so that vendor placeholder strings also
    /// become Unknown. If CreateInstance or a lookup throws, the error is logged and printed, and
    /// the keys added before the failure are returned.
    /// </summary>
    public static Dictionary<string, string> SMBIOSInfo()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        try
        {
            DMI dmi = DMI.CreateInstance();
            DmiStructureCollection dmiStructures = dmi.Structures;

            QueryPropertyResult romSizeProperty = dmiStructures.GetProperty(DmiProperty.Bios.BiosRomSize);
            QueryPropertyResult romSizeUnitProperty = dmiStructures.GetProperty(DmiProperty.Bios.BiosRomSizeUnit);
            // ROM_SIZE joins the numeric size and its unit with no separator, so a size of 16 with
            // a unit whose text is MB becomes 16MB. Both queries must succeed and both values be
            // non-null, otherwise the entry is Unknown.
            dictionary.Add("ROM_SIZE", romSizeUnitProperty.Success && romSizeProperty.Success && romSizeUnitProperty.Result.Value != null && romSizeProperty.Result.Value != null ? romSizeProperty.Result.Value.ToString() + romSizeUnitProperty.Result.Value.ToString() : "Unknown");

            QueryPropertyResult manufacturerProperty = dmiStructures.GetProperty(DmiProperty.System.Manufacturer);
            dictionary.Add("SYSTEM_MANUFACTURER", manufacturerProperty.Success && manufacturerProperty.Result.Value != null ? CondStr(manufacturerProperty.Result.Value) : "Unknown");

            QueryPropertyResult productNameProperty = dmiStructures.GetProperty(DmiProperty.System.ProductName);
            dictionary.Add("PRODUCT_NAME", productNameProperty.Success && productNameProperty.Result.Value != null ? CondStr(productNameProperty.Result.Value) : "Unknown");

            QueryPropertyResult productVersionProperty = dmiStructures.GetProperty(DmiProperty.System.Version);
            dictionary.Add("PRODUCT_VERSION", productVersionProperty.Success && productVersionProperty.Result.Value != null ? CondStr(productVersionProperty.Result.Value) : "Unknown");

            QueryPropertyResult serialNumberProperty = dmiStructures.GetProperty(DmiProperty.System.SerialNumber);
            dictionary.Add("SERIAL_NUMBER", serialNumberProperty.Success && serialNumberProperty.Result.Value != null ? CondStr(serialNumberProperty.Result.Value) : "Unknown");

            QueryPropertyResult uuidProperty = dmiStructures.GetProperty(DmiProperty.System.UUID);
            // The UUID also goes through CondStr, which strips the surrounding braces, so
            // {ABC-123} is stored as ABC-123.
            dictionary.Add("UUID", uuidProperty.Success && uuidProperty.Result.Value != null ? CondStr(uuidProperty.Result.Value) : "Unknown");

            QueryPropertyResult skuProperty = dmiStructures.GetProperty(DmiProperty.System.SkuNumber);
            dictionary.Add("SKU", skuProperty.Success && skuProperty.Result.Value != null ? CondStr(skuProperty.Result.Value) : "Unknown");

            QueryPropertyResult productFamilyProperty = dmiStructures.GetProperty(DmiProperty.System.Family);
            dictionary.Add("PRODUCT_FAMILY", productFamilyProperty.Success && productFamilyProperty.Result.Value != null ? CondStr(productFamilyProperty.Result.Value) : "Unknown");
        }
        catch (Exception e)
        {
            Rentaro.Errors.GatherErrors("Error happened in 'SMBIOSInfo' method");
            Console.WriteLine(e);
        }
        return dictionary;
    }

    /// <summary>
    /// Normalises an SMBIOS value for display. Null becomes Unknown, as do the five exact
    /// placeholder texts tested below, and anything else is returned with braces removed from both
    /// ends. The comparison is exact and case-sensitive, so a placeholder with different spacing or
    /// case passes through unchanged.
    /// </summary>
    public static string CondStr(object name)
    {
        string output = "Unknown";
        if (name != null)
        {
            if (name.ToString() != "To be filled by O.E.M." && name.ToString() != "System Product Name" && name.ToString() != "System Version" && name.ToString() != "System Serial Number" && name.ToString() != "SKU")
            {
                // Trim removes braces only at the ends and leaves inner ones, so {A}B} becomes
                // A}B.
                output = name.ToString().Trim('{', '}');
            }
        }
        return output;
    }

    /// <summary>
    /// Returns the running OS caption, version and architecture from Win32_OperatingSystem under
    /// CAPTION, VERSION and ARCHITECTURE. Dictionary.Add throws on a repeated key, so a second
    /// instance would be logged by the catch, and the first instance's values would remain in the
    /// result.
    /// </summary>
    public static Dictionary<string, string> GetOSInformationArray()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        try
        {
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT Caption,Version,OSArchitecture FROM Win32_OperatingSystem");
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                dictionary.Add("CAPTION", managementObject.GetPropertyValue("Caption") != null ? managementObject.GetPropertyValue("Caption").ToString().Trim() : "Unknown");
                dictionary.Add("VERSION", managementObject.GetPropertyValue("Version") != null ? managementObject.GetPropertyValue("Version").ToString() : "Unknown");
                dictionary.Add("ARCHITECTURE", managementObject.GetPropertyValue("OSArchitecture") != null ? managementObject.GetPropertyValue("OSArchitecture").ToString() : "Unknown");
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetOSInformationArray' method");
        }
        return dictionary;
    }

    /// <summary>
    /// Builds the short processor summary from the first Win32_Processor instance: cleaned name,
    /// caption, socket, processor ID, maximum clock in GHz and status. Missing properties become
    /// Unknown. Any failure is logged, and the keys added before it are returned.
    /// </summary>
    public static Dictionary<string, string> NewSysOverview_CPU()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        try
        {
            ManagementScope managementScope = new ManagementScope();
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_Processor");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, query);
            ManagementObjectCollection collection = searcher.Get();
            foreach (ManagementObject managementObject in collection)
            {
                string tempString = (string)managementObject["Name"];
                // Turns trademark markers into symbols and collapses runs of spaces, so Intel(R)
                // Core(TM) i7 becomes Intel® Core™ i7. Four spaces are replaced before two, so a
                // run of four ends as one space while a run of three ends as two.
                tempString = tempString.Replace("(TM)", "™").Replace("(tm)", "™").Replace("(R)", "®").Replace("(r)", "®").Replace("(C)", "©").Replace("(c)", "©").Replace("    ", " ").Replace("  ", " ");
                dictionary.Add("NAME", tempString != null ? tempString : "Unknown");
                dictionary.Add("DESCRIPTION", managementObject.GetPropertyValue("Caption") != null ? managementObject.GetPropertyValue("Caption").ToString() : "Unknown");
                dictionary.Add("SOCKET_DESIGNATION", managementObject.GetPropertyValue("SocketDesignation") != null ? managementObject.GetPropertyValue("SocketDesignation").ToString() : "Unknown");
                dictionary.Add("PROCESSOR_ID", managementObject.GetPropertyValue("ProcessorID") != null ? managementObject.GetPropertyValue("ProcessorID").ToString() : "Unknown");
                // MaxClockSpeed is reported in MHz, and ToGhz turns 3600 into the text 3.6 GHz.
                dictionary.Add("MAX_CLOCK_SPEED", managementObject.GetPropertyValue("MaxClockSpeed") != null ? ToGhz(managementObject.GetPropertyValue("MaxClockSpeed").ToString()) : "Unknown");
                dictionary.Add("STATUS", managementObject.GetPropertyValue("Status") != null ? managementObject.GetPropertyValue("Status").ToString() : "Unknown");
                // The overview shows the first processor; further sockets would repeat its keys.
                break;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'NewSysOverview_CPU' method");
        }
        return dictionary;
    }

    /// <summary>
    /// Converts a MHz count given as text into GHz text rounded to two decimals. For example, 2904
    /// gives 2.904, which rounds to 2.9 and prints as 2.9 GHz. double.Parse uses the current
    /// culture and throws on text it cannot parse; the caller here passes the string form of a WMI
    /// integer.
    /// </summary>
    public static string ToGhz(string number)
    {
        string cleanInput = number.Replace("[^0-9]+", "");
        double value = double.Parse(cleanInput);
        return Math.Round(value / 1000, 2).ToString() + " GHz";
    }

    /// <summary>
    /// Raised by Logs once for each event entry, carrying that entry's source name, before the
    /// entry's row is built; subscribers can use it to report progress.
    /// </summary>
    public event EventHandler<string> RaiseLogsProgressEvent;

    public static object PCSystemType { get; private set; }

    public static string AllUSBsusb { get; internal set; }

    /// <summary>
    /// Returns fixed category text; no detection takes place.
    /// </summary>
    public static string DeviceType()
    {
        return "PC";
    }

    /// <summary>
    /// Returns the Error and Audit Failure entries of the named event log as rows of nine strings:
    /// category, computer, event code, message, record number, source, written date, type and user,
    /// with Unknown for null fields. On a failure the error is logged, and the array built so far
    /// is returned with its unfilled rows left null.
    /// </summary>
    public string[][] Logs(string filename)
    {
        string[][] LogList = new string[9][];
        try
        {
            // Escapes backslashes first and single quotes second so that the name can sit inside
            // the single-quoted WQL literal; A'B becomes A\'B. Reversing the order would double
            // the backslash added for the quote. A null name is treated as empty text.
            string safeFilename = (filename ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            string eventQuery = $"SELECT * FROM Win32_NTLogEvent WHERE Logfile = '{safeFilename}' AND (Type = 'Error' OR Type = 'Audit Failure')";
            ManagementObjectSearcher eventSearcher = new ManagementObjectSearcher("root\\CIMV2", eventQuery);
            int index = 0;
            // The array is sized from one run of the query, and the loop below runs it again; rows
            // are filled in the order that the second run returns entries.
            int count = eventSearcher.Get().Count;
            LogList = new string[count][];
            foreach (ManagementObject o in eventSearcher.Get())
            {
                RaiseLogsProgressEvent?.Invoke(this, o["SourceName"].ToString());
                // TimeWritten arrives as a DMTF timestamp, is converted to a local DateTime and is
                // formatted MM/dd/yyyy, where the slash becomes the current culture's date
                // separator.
                LogList[index] = new string[]
                {
                    o["Category"] != null ? o["Category"].ToString() : "Unknown",
                    o["ComputerName"] != null ? o["ComputerName"].ToString() : "Unknown",
                    o["EventCode"] != null ? o["EventCode"].ToString() : "Unknown",
                    o["Message"] != null ? o["Message"].ToString() : "Unknown",
                    o["RecordNumber"] != null ? o["RecordNumber"].ToString() : "Unknown",
                    o["SourceName"] != null ? o["SourceName"].ToString() : "Unknown",
                    o["TimeWritten"] != null ? ManagementDateTimeConverter.ToDateTime(o["TimeWritten"].ToString()).ToString("MM/dd/yyyy") : "Unknown",
                    o["Type"] != null ? o["Type"].ToString() : "Unknown",
                    o["User"] != null ? o["User"].ToString() : "Unknown",
                };
                index++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'Logs' method");
        }
        return LogList;
    }

    /// <summary>
    /// Lists Plug and Play devices grouped by the DeviceID prefixes in table, with one dictionary
    /// entry per prefix. Each device becomes an array of one-element string arrays, one per
    /// property that the query returns, in the order WMI reports them, with Status reduced to True
    /// or False text. A failure stops the walk, so the prefixes after it are missing from the
    /// result.
    /// </summary>
    public static Dictionary<string, string[][][]> Devices()
    {
        string[] table = new string[] { "USB", "TS_USB_HUB", "HID", "ACPI", "PCI", "DISPLAY", "STORAGE", "SCSI", "HDAUDIO", "HTREE", "ROOT", "RZCONTROL", "SWD", "UMB", "UEFI" };
        Dictionary<string, string[][][]> Device_List = new Dictionary<string, string[][][]>();
        try
        {
            foreach (string entry in table)
            {
                // LIKE with a trailing % matches any DeviceID that starts with the prefix, so USB
                // also matches IDs that begin with USBSTOR. A prefix with no devices is still
                // added, with a zero-length array.
                string query = $"SELECT DeviceID, PNPDeviceID, Description, Status FROM Win32_PnPEntity WHERE DeviceID Like '{entry}%'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", query);
                // Each query runs twice, once here to size the array and once in the loop to fill
                // it.
                string[][][] temp = new string[searcher.Get().Count][][];
                int index = 0;
                foreach (ManagementObject o in searcher.Get())
                {
                    temp[index] = new string[o.Properties.Count][];
                    int property_index = 0;
                    foreach (PropertyData p in o.Properties)
                    {
                        if (p.Name == "Status")
                        {
                            string status = p.Value != null ? p.Value.ToString() : "Unknown";
                            // OK, Degraded and Pred Fail count as working and give True. Anything
                            // else, including Unknown for a null status, gives False.
                            bool check = status == "OK" || status == "Degraded" || status == "Pred Fail";
                            temp[index][property_index] = new string[] { check.ToString() };
                        }
                        else
                        {
                            temp[index][property_index] = new string[] { p.Value != null ? p.Value.ToString() : "Unknown" };
                        }
                        property_index++;
                    }
                    index++;
                }
                // Add throws if a prefix repeats, so each entry in table must stay distinct.
                Device_List.Add(entry, temp);
            }

        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'Devices' method");
        }
        return Device_List;
    }

    /// <summary>
    /// Returns one row per Win32_USBHub instance with caption, description, device ID and PnP
    /// device ID, and prints the same rows to the console as a table. A null property makes
    /// ToString throw, which ends the loop through the catch. In that case the rows after it stay
    /// null and the table is not printed.
    /// </summary>
    public static string[][] USBDevices()
    {
        string[][] USBDevice = new string[1][];
        try
        {

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBHub");
            int index = 0;
            int count = searcher.Get().Count;
            USBDevice = new string[count][];
            ConsoleTable ct = new ConsoleTable("Caption", "Description", "DeviceID", "PNPDeviceID");
            foreach (ManagementObject o in searcher.Get())
            {
                USBDevice[index] = new string[] { o["Caption"].ToString(), o["Description"].ToString(), o["DeviceID"].ToString(), o["PNPDeviceID"].ToString() };
                ct.AddRow(USBDevice[index]);
                index++;
            }
            // The console table is written only after every row has been added.
            ct.Write();
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'USBDevices' method");
        }
        return USBDevice;
    }

    /// <summary>
    /// Returns name, device ID, manufacturer and status for each Win32_SoundDevice instance. A null
    /// property throws, and the rows filled so far are returned with the rest left null. With no
    /// instances the result is an empty array.
    /// </summary>
    public static string[][] SoundDevices()
    {
        string[][] SoundDevice = new string[1][];
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_SoundDevice");
            int index = 0;
            int count = searcher.Get().Count;
            SoundDevice = new string[count][];
            foreach (ManagementObject o in searcher.Get())
            {
                SoundDevice[index] = new string[] { o["Name"].ToString(), o["DeviceID"].ToString(), o["Manufacturer"].ToString(), o["Status"].ToString() };
                index++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'SoundDevices' method");
        }
        return SoundDevice;
    }

    /// <summary>
    /// Reads the base board's manufacturer, product, version, part number and serial number,
    /// trimming each value and using Unknown for nulls. A second Win32_BaseBoard instance would
    /// repeat a key in Add. The error would then be logged and printed, and only the first
    /// instance's values would remain.
    /// </summary>
    public static Dictionary<string, string> Motherboard()
    {
        Dictionary<string, string> motherboardInfo = new Dictionary<string, string>();
        try
        {
            ManagementObjectSearcher motherboard = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            foreach (ManagementObject o in motherboard.Get())
            {
                motherboardInfo.Add("MANUFACTURER", o.GetPropertyValue("Manufacturer") != null ? o.GetPropertyValue("Manufacturer").ToString().Trim() : "Unknown");
                motherboardInfo.Add("MODEL", o.GetPropertyValue("Product") != null ? o.GetPropertyValue("Product").ToString().Trim() : "Unknown");
                motherboardInfo.Add("VERSION", o.GetPropertyValue("Version") != null ? o.GetPropertyValue("Version").ToString().Trim() : "Unknown");
                motherboardInfo.Add("PART_NUMBER", o.GetPropertyValue("PartNumber") != null ? o.GetPropertyValue("PartNumber").ToString().Trim() : "Unknown");
                motherboardInfo.Add("SERIAL_NUMBER", o.GetPropertyValue("SerialNumber") != null ? o.GetPropertyValue("SerialNumber").ToString().Trim() : "Unknown");
            }
        }
        catch (Exception e)
        {
            Rentaro.Errors.GatherErrors("Error happened in 'Motherboard' method");
            Console.WriteLine(e);
        }
        return motherboardInfo;
    }

    /// <summary>
    /// Builds one row per Windows Forms screen with five fields: the monitor's friendly name, the
    /// runtime version string of the assembly that defines Screen, the diagonal in inches, the
    /// current resolution, and Primary or Secondary. Name and size are taken from the MonitorNames
    /// and MonitorPhysicalSize lists at the screen's position, so a row pairs them by enumeration
    /// order alone. If either list is shorter than the screen list, indexing throws and the rows
    /// filled so far are returned.
    /// </summary>
    public static string[][] Monitor()
    {
        string[][] MonitorList = new string[1][];
        try
        {
            ManagementObjectSearcher monitor = new ManagementObjectSearcher("SELECT * FROM Win32_DesktopMonitor");
            int index = 0;
            DEVMODE vDevMode = new DEVMODE();
            int count = Screen.AllScreens.Length;
            MonitorList = new string[count][];
            foreach (var screen in Screen.AllScreens)
            {
                vDevMode = new DEVMODE();
                // A fresh struct for each screen keeps values from the previous screen out of the
                // next one. dmSize has to hold the marshalled size before the native call reads
                // the buffer.
                vDevMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
                EnumDisplaySettings(screen.DeviceName, ENUM_CURRENT_SETTINGS, ref vDevMode);
                // MonitorNames and MonitorPhysicalSize are queried again for every screen, so
                // three screens run each lookup three times.
                MonitorList[index] = new string[] { MonitorNames()[index], screen.GetType().Assembly.ImageRuntimeVersion, MonitorPhysicalSize()[index], (vDevMode.dmPelsWidth + "x" + vDevMode.dmPelsHeight), screen.Primary ? "Primary" : "Secondary" };
                index++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'Monitor' method");
        }
        return MonitorList;
    }

    /// <summary>
    /// Computes each monitor's diagonal in whole inches from WmiMonitorBasicDisplayParams, whose
    /// maximum image sizes are given in centimetres. For example, 60 cm by 34 cm gives 23.62 and
    /// 13.39 inches, a diagonal of about 27.15, which is returned as 27. On failure the sizes
    /// computed so far are returned.
    /// </summary>
    public static List<string> MonitorPhysicalSize()
    {
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\root\wmi", "SELECT * FROM WmiMonitorBasicDisplayParams");
        List <string> monitorPhysicalSize = new List<string>();
        try
        {
            foreach (ManagementObject o in searcher.Get())
            {
                // The cast unboxes the value as a byte, which is how WMI returns its uint8 fields;
                // a null value fails here and ends the loop through the catch.
                double width = (byte)o["MaxHorizontalImageSize"] / 2.54;
                double height = (byte)o["MaxVerticalImageSize"] / 2.54;
                double Inch = Math.Sqrt(width * width + height * height);
                // Math.Round rounds half to even, so a diagonal of exactly 26.5 becomes 26 and
                // 27.5 becomes 28.
                monitorPhysicalSize.Add(Math.Round(Inch).ToString());
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'MonitorPhysicalSize' method");
        }
        return monitorPhysicalSize;
    }

    /// <summary>
    /// Returns the friendly names of the display targets that WindowsDisplayAPI reports, in the
    /// order it lists them. GetDisplayTargets runs before the try, so an exception there reaches
    /// the caller instead of being logged.
    /// </summary>
    public static List <string> MonitorNames()
    {
        PathDisplayTarget[] targets = PathDisplayTarget.GetDisplayTargets();
        List<string> monitorNames = new List<string>();
        try
        {
            foreach (PathDisplayTarget target in targets)
            {
                monitorNames.Add(target.FriendlyName);
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'MonitorNames' method");
        }
        return monitorNames;
    }

    /// <summary>
    /// Returns one ten-column row per Win32_VideoController instance. The columns are name, device
    /// ID, dedicated memory, DAC type, monochrome flag, installed drivers, driver version, video
    /// processor, architecture name and memory type name. Dedicated memory comes from the native
    /// VidMemViaDXGI when it returns 0, and from the AdapterRAM property otherwise.
    /// </summary>
    public static string[][] VideoController()
    {
        // WMI VideoArchitecture codes start at 1, so one is subtracted to get the index; code 5
        // maps to index 4, VGA. A code of 0 or above 13 falls outside the array, throws, and ends
        // the loop through the catch.
        string[] sVideoArchitecture = new string[]{
            "Other",
            "Unknown",
            "CGA",
            "EGA",
            "VGA",
            "SVGA",
            "MDA",
            "HGC",
            "MCGA",
            "8514A",
            "XGA",
            "Linear Frame Buffer",
            "PC-98"
        };
        // VideoMemoryType follows the same scheme: code 3 maps to index 2, VRAM, and 13 is the
        // highest code the array covers.
        string[] sVideoMemoryType = new string[]{
            "Other",
            "Unknown",
            "VRAM",
            "DRAM",
            "SRAM",
            "WRAM",
            "EDO RAM",
            "Burst Synchronous DRAM",
            "Pipelined Burst SRAM",
            "CDRAM",
            "3DRAM",
            "SDRAM",
            "SGRAM",
        };
        string[][] MController = new string[1][];
        string[] gpuMemory = new string[3];
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
            int index = 0;
            int count = searcher.Get().Count;
            MController = new string[count][];
            int dedicatedMemory = 0;
            int sharedMemory = 0;
            // One 255-character buffer is reused for every adapter name that the native call
            // returns.
            StringBuilder adapterName = new StringBuilder(255);
            foreach (ManagementObject o in searcher.Get())
            {
                // The WMI enumeration position is passed as the native adapter number, so the two
                // adapter lists are paired only by their order.
                int val = VidMemViaDXGI(index, adapterName, ref dedicatedMemory, ref sharedMemory);
                if (val == 0)
                {
                    // The native counters are scaled by 1024 squared before SizeSuffix, so 4096
                    // becomes 4294967296 bytes and prints as 4.0 GB.
                    gpuMemory = new[] { adapterName.ToString(), SizeSuffix(Convert.ToInt64(dedicatedMemory * Math.Pow(1024, 2))), SizeSuffix(Convert.ToInt64(sharedMemory * Math.Pow(1024, 2))) };
                }
                else
                {
                    // AdapterRAM is already in bytes; a null value converts to 0 and prints as 0.0
                    // bytes.
                    gpuMemory = new[] { o["Name"] != null ? o["Name"].ToString() : "Unknown", SizeSuffix(Convert.ToInt64(o["AdapterRAM"])), SizeSuffix(Convert.ToInt64(sharedMemory * Math.Pow(1024, 2))) };
                }
                // The third column takes gpuMemory[1], the dedicated memory text from whichever
                // branch ran above.
                MController[index] = new string[] {
                    o["Name"] != null ? o["Name"].ToString() : "Unknown",
                    o["DeviceID"] != null ? o["DeviceID"].ToString() : "Unknown" ,
                    (gpuMemory != null && gpuMemory.Length >= 2 && gpuMemory.ElementAtOrDefault(1) != null) ? gpuMemory[1] ?? "Unknown" : "Unknown",
                    o["AdapterDACType"] != null ? o["AdapterDACType"].ToString() : "Unknown",
                    o["Monochrome"] != null ? o["Monochrome"].ToString() : "Unknown",
                    o["InstalledDisplayDrivers"] != null ? o["InstalledDisplayDrivers"].ToString() : "Unknown",
                    o["DriverVersion"] != null ? o["DriverVersion"].ToString() : "Unknown",
                    o["VideoProcessor"] != null ? o["VideoProcessor"].ToString() : "Unknown",
                    o["VideoArchitecture"] != null ? sVideoArchitecture[Convert.ToInt64(o["VideoArchitecture"]) - 1] : "Unknown",
                    o["VideoMemoryType"] != null ? sVideoMemoryType[Convert.ToInt64(o["VideoMemoryType"]) - 1] : "Unknown",
                };
                index++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'VideoController' method");
        }
        return MController;
    }

    /// <summary>
    /// Truncates to at most MaxLength characters, 5 by default, so abcdefg becomes abcde; shorter
    /// text is returned unchanged. A null argument throws.
    /// </summary>
    public static string LimitStringLength(string Limitable, int MaxLength = 5)
    {
        if (Limitable.Length > MaxLength)
            Limitable = Limitable.Substring(0, MaxLength);
        return Limitable;
    }

    /// <summary>
    /// Encodes the text as UTF-8 bytes and then as Base64, so hi becomes aGk=; Base64Decode
    /// reverses this.
    /// </summary>
    public static string Base64Encode(string plainText)
    {
        byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return Convert.ToBase64String(plainTextBytes);
    }
    /// <summary>
    /// Throws FormatException on text that is not valid Base64. Bytes that are not valid UTF-8
    /// decode to replacement characters rather than throwing.
    /// </summary>
    public static string Base64Decode(string base64EncodedData)
    {
        byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }

    /// <summary>
    /// Collects the slot count, installed memory and free memory. PHYSICAL_MEMORY parses the byte
    /// total that GetPhysicalMemory returns as text and formats it, so 17179869184 becomes 16.0 GB.
    /// Free memory comes from the Visual Basic ComputerInfo helper, also in bytes.
    /// </summary>
    public static Dictionary<string, string> MemoryUsage()
    {
        Dictionary<string, string> memoryInfo = new Dictionary<string, string>();
        try
        {
            memoryInfo.Add("TOTAL_MEMORY_SLOTS", GetNoRamSlots());
            memoryInfo.Add("PHYSICAL_MEMORY", SizeSuffix(Convert.ToInt64(GetPhysicalMemory())));
            memoryInfo.Add("FREE_PHYSICAL_MEMORY", SizeSuffix(Convert.ToInt64(new Microsoft.VisualBasic.Devices.ComputerInfo().AvailablePhysicalMemory)));
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'MemoryUsage' method");
        }
        return memoryInfo;
    }

    /// <summary>
    /// Returns one entry per memory module, each an array of one-element string arrays holding the
    /// selected Win32_PhysicalMemory properties in the order WMI lists them. Capacity becomes size
    /// text, so 8589934592 gives 8.0 GB, and SMBIOSMemoryType goes through MemoryTypeString, so 26
    /// gives DDR4. The outer array has one more slot than there are modules, and that slot stays
    /// null, as do any slots left unfilled after a failure.
    /// </summary>
    public static string[][][] MemorySticks()
    {
        string[][][] RAMSticks = new string[1][][];

        try
        {
            ManagementObjectSearcher RAM = new ManagementObjectSearcher("SELECT Capacity, SMBIOSMemoryType, Speed, Manufacturer, DeviceLocator, PartNumber, SerialNumber FROM Win32_PhysicalMemory");
            int indexMemory = 0;
            int memoryCount = RAM.Get().Count + 1;
            RAMSticks = new string[memoryCount][][];
            foreach (ManagementObject o in RAM.Get())
            {
                // Each module's row has one slot per property that WMI returns for the selected
                // columns, filled in the order of o.Properties.
                int propertyCount = o.Properties.Count;
                RAMSticks[indexMemory] = new string[propertyCount][];
                int indexProperty = 0;
                foreach (PropertyData p in o.Properties)
                {
                    if (p.Name == "Capacity")
                    {
                        RAMSticks[indexMemory][indexProperty] = new string[] { p.Value != null ? SizeSuffix(Convert.ToInt64(p.Value)) : "Unknown" };
                    }
                    else if (p.Name == "SMBIOSMemoryType")
                    {
                        RAMSticks[indexMemory][indexProperty] = new string[] { p.Value != null ? MemoryTypeString(Convert.ToInt32(p.Value)) : "Unknown" };
                    }
                    else
                    {
                        RAMSticks[indexMemory][indexProperty] = new string[] { p.Value != null ? p.Value.ToString() : "Unknown" };
                    }

                    indexProperty++;
                }
                indexMemory++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'MemorySticks' method");
        }
        return RAMSticks;
    }

    public static string CheckManufacturer(string stringToCheck)
    {
        if (stringToCheck == null)
            return "Unknown";
        // Any value that contains the literal substring 9E anywhere is reported as Corsair, and
        // everything else, including empty text, is returned as given. Contains is ordinal and
        // case-sensitive, so 9e does not match.
        bool CorsairCheck = stringToCheck.Contains("9E");
        string Result = "Unknown";
        if (CorsairCheck)
        {
            Result = "Corsair";
        }
        else
        {
            Result = stringToCheck;
        }
        return Result;
    }

    /// <summary>
    /// Reads every SMBIOS Memory Device structure through the iTin DMI library and turns each
    /// element into a MemoryDevice whose string properties are set by reflection. A DMI property is
    /// copied only when its name from GetPropertyName equals a MemoryDevice property name. DMI
    /// properties with no match are dropped, and MemoryDevice properties with no match stay null.
    /// Errors are logged and printed, and the devices completed before the failure are returned.
    /// </summary>
    public static List<MemoryDevice> SMBIOSRam()
    {
        List<MemoryDevice> memoryInfo = new List<MemoryDevice>();
        try
        {
            DMI dmi = DMI.CreateInstance();
            DmiStructureCollection dmiStructures = dmi.Structures;

            foreach (DmiStructure dmiStructure in dmiStructures)
            {
                // Structures are chosen by comparing their friendly class name text, so only an
                // exact Memory Device match is read.
                string structureClassName = dmiStructure.FriendlyClassName;

                if (structureClassName == "Memory Device")
                {
                    DmiClassCollection dmiClasses = dmiStructure.Elements;
                    foreach (DmiClass dmiClass in dmiClasses)
                    {

                        IEnumerable<IPropertyKey> propList = dmiClass.ImplementedProperties;

                        MemoryDevice memory = new MemoryDevice();
                        // The property list is fetched once for each element and scanned linearly
                        // for every DMI property below.
                        PropertyInfo[] infos = typeof(MemoryDevice).GetProperties();

                        foreach (IPropertyKey prop in propList)
                        {
                            QueryPropertyResult queryResult = dmiClass.GetProperty(prop);
                            PropertyItem propertyItem = queryResult.Result;

                            object value = propertyItem.Value;

                            string propName = prop.GetPropertyName();

                            PropertyUnit propertyUnit = prop.PropertyUnit;
                            // A NotSpecified unit becomes empty text, which leaves a trailing
                            // space in the formatted value; a string value ABC is stored as ABC
                            // followed by a space.
                            string unit = (propertyUnit == PropertyUnit.NotSpecified) ? string.Empty : propertyUnit.ToString();

                            foreach (PropertyInfo info in infos)
                            {
                                if (info.Name == propName)
                                {
                                    // A null value leaves the property unset. The continue goes on
                                    // to the next PropertyInfo, and because property names are
                                    // unique no further match follows.
                                    if (value == null)
                                    {
                                        continue;
                                    }
                                    else if (value is string)
                                    {
                                        info.SetValue(memory, $"{value} {unit}");
                                    }
                                    else if (value is byte)
                                    {
                                        // Integer values carry their hex form in brackets, so a
                                        // byte 64 gives 64, the unit, then [40h].
                                        info.SetValue(memory, $"{value} {unit} [{value:X2}h]");
                                    }
                                    else if (value is short)
                                    {
                                        info.SetValue(memory, $"{value} {unit} [{value:X4}h]");
                                    }
                                    else if (value is ushort)
                                    {
                                        // ConfiguredMemoryClockSpeed takes a unit chosen from the
                                        // SMBIOS version text instead of its own unit: a version
                                        // that parses above 300 gives MegatransfersPerSecond, and
                                        // anything else gives Megahertz. int.Parse throws if the
                                        // version text is not a plain integer, and that ends the
                                        // whole scan through the catch.
                                        if (prop.Equals(DmiProperty.MemoryDevice.ConfiguredMemoryClockSpeed))
                                        {
                                            PropertyUnit clockSpeedUnit = (int.Parse(dmi.SmbiosVersion) > 300) ? PropertyUnit.MegatransfersPerSecond : PropertyUnit.Megahertz;
                                            info.SetValue(memory, $"{value} {clockSpeedUnit} [{value:X4}h]");
                                            continue;
                                        }
                                        info.SetValue(memory, $"{value} {unit} [{value:X4}h]");
                                    }
                                    else if (value is int)
                                    {
                                        info.SetValue(memory, $"{value} {unit} [{value:X4}h]");
                                    }
                                    else if (value is uint)
                                    {
                                        info.SetValue(memory, $"{value} {unit} [{value:X4}h]");
                                    }
                                    else if (value is long)
                                    {
                                        // X8 sets a minimum width, so larger 64-bit values print
                                        // with as many hex digits as they need.
                                        info.SetValue(memory, $"{value} {unit} [{value:X8}h]");
                                    }
                                    else if (value is ulong)
                                    {
                                        info.SetValue(memory, $"{value} {unit} [{value:X8}h]");
                                    }
                                    else if (value.GetType() == typeof(ReadOnlyCollection<byte>))
                                    {
                                        // Byte collections are joined as decimal values separated
                                        // by commas, such as 1, 2, 3, with no unit.
                                        info.SetValue(memory, string.Join(", ", (ReadOnlyCollection<byte>)value) ?? "");
                                    }
                                    else if (value is DmiGroupAssociationElementCollection)
                                    {
                                        // Group association collections have no text form here and
                                        // are skipped.
                                        continue;
                                    }
                                    else if (value.GetType() == typeof(ReadOnlyCollection<string>))
                                    {
                                        ReadOnlyCollection<string> data = (ReadOnlyCollection<string>)value;
                                        // Each item overwrites the previous one, so only the last
                                        // string in the collection remains on the property.
                                        foreach (string item in data)
                                        {
                                            info.SetValue(memory, item + " " + unit);
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        info.SetValue(memory, $"{value} {unit}");
                                    }
                                }
                            }

                        }
                        memoryInfo.Add(memory);
                    }
                }
            }
        }
        catch (Exception error)
        {
            Rentaro.Errors.GatherErrors("Error happened in 'SMBIOSRam' method");
            Console.WriteLine("Error happened in 'SMBIOSRam' method: " + error);
        }
        return memoryInfo;
    }

    /// <summary>
    /// Maps each memory device from SMBIOSRam into an SMBIOSRam element whose children carry
    /// selected MemoryDevice properties under upper-case names. All of these elements sit under a
    /// root named NEW_LOGICAL_DRIVE. A null property gives an empty child element, because XElement
    /// ignores null content.
    /// </summary>
    public static void convertMemoryDeviceToXml()
    {
        List<MemoryDevice> memoryInfo = SMBIOSRam();
        XElement rootElement = new XElement("NEW_LOGICAL_DRIVE");

        foreach (var memoryDevice in memoryInfo)
        {
            rootElement.Add(new XElement("SMBIOSRam",
                new XElement("PHYSICAL_MEMORY_ARRAY_HANDLE", memoryDevice.PhysicalMemoryArrayHandle),
                new XElement("TOTAL_WIDTH", memoryDevice.TotalWidth),
                new XElement("DATA_WIDTH", memoryDevice.DataWidth),
                new XElement("FORM_FACTOR", memoryDevice.FormFactor),
                new XElement("DEVICE_LOCATOR", memoryDevice.DeviceLocator),
                new XElement("BANK_LOCATOR", memoryDevice.BankLocator),
                new XElement("MEMORY_TYPE", memoryDevice.MemoryType),
                new XElement("TYPE_DETAILS", memoryDevice.TypeDetail),
                new XElement("SPEED", memoryDevice.Speed),
                new XElement("MANUFACTURER", memoryDevice.Manufacturer),
                new XElement("SERIAL_NUMBER", memoryDevice.SerialNumber),
                new XElement("ASSET_TAG", memoryDevice.AssetTag),
                new XElement("PART_NUMBER", memoryDevice.PartNumber),
                new XElement("RANK", memoryDevice.Rank),
                new XElement("CONFIGURED_MEMORY_CLOCK_SPEED", memoryDevice.ConfiguredMemoryClockSpeed),
                new XElement("MINIMUM_VOLTAGE", memoryDevice.MinimumVoltage),
                new XElement("MAXIMUM_VOLTAGE", memoryDevice.MaximumVoltage),
                new XElement("CONFIGURED_VOLTAGE", memoryDevice.ConfiguredVoltage),
                new XElement("MEMORY_TECHNOLOGY", memoryDevice.MemoryTechnology),
                new XElement("FIRMWARE_VERSION", memoryDevice.FirmwareVersion),
                new XElement("MODULE_MANUFACTURER", memoryDevice.ModuleManufacturerId)
            ));
        }
    }

    /// <summary>
    /// These are SMBIOS memory type codes. Codes from 31 to 33 and anything above 35 give
    /// "Undefined".
    /// </summary>
    private static string MemoryTypeString(int type)
    {
        // Each code maps directly to its name, so 24 gives DDR3 and 26 gives DDR4, while 23
        // returns Undefined 23 rather than plain Undefined.
        string returnValue = string.Empty;
        switch (type)
        {
            case 0: returnValue = "Unknown"; break;
            case 1: returnValue = "Other"; break;
            case 2: returnValue = "DRAM"; break;
            case 3: returnValue = "Synchronous DRAM"; break;
            case 4: returnValue = "Cache DRAM"; break;
            case 5: returnValue = "EDO"; break;
            case 6: returnValue = "EDRAM"; break;
            case 7: returnValue = "VRAM"; break;
            case 8: returnValue = "SRAM"; break;
            case 9: returnValue = "RAM"; break;
            case 10: returnValue = "ROM"; break;
            case 11: returnValue = "Flash"; break;
            case 12: returnValue = "EEPROM"; break;
            case 13: returnValue = "FEPROM"; break;
            case 14: returnValue = "EPROM"; break;
            case 15: returnValue = "CDRAM"; break;
            case 16: returnValue = "3DRAM"; break;
            case 17: returnValue = "SDRAM"; break;
            case 18: returnValue = "SGRAM"; break;
            case 19: returnValue = "RDRAM"; break;
            case 20: returnValue = "DDR"; break;
            case 21: returnValue = "DDR2"; break;
            case 22: returnValue = "DDR2 FB-DIMM"; break;
            case 23: returnValue = "Undefined 23"; break;
            case 24: returnValue = "DDR3"; break;
            case 25: returnValue = "FBD2"; break;
            case 26: returnValue = "DDR4"; break;
            case 27: returnValue = "LPDDR"; break;
            case 28: returnValue = "LPDDR2"; break;
            case 29: returnValue = "LPDDR3"; break;
            case 30: returnValue = "LPDDR4"; break;
            case 34: returnValue = "DDR5"; break;
            case 35: returnValue = "LPDDR5"; break;
            default: returnValue = "Undefined"; break;
        }
        return returnValue;
    }

    /// <summary>
    /// Collects ten WMI properties for every processor and suffixes each key with the processor's
    /// zero-based position, so a two-socket machine yields NAME_0 and NAME_1. Names get the same
    /// symbol and space cleanup as in NewSysOverview_CPU. A failure logs the error and returns the
    /// keys added so far.
    /// </summary>
    public static Dictionary<string, string> AllAboutProcessor()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        try
        {
            ManagementScope managementScope = new ManagementScope();
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_Processor");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, query);
            ManagementObjectCollection collection = searcher.Get();
            int index = 0;
            foreach (ManagementObject managementObject in collection)
            {
                string tempString = (string)managementObject["Name"];
                tempString = tempString.Replace("(TM)", "™").Replace("(tm)", "™").Replace("(R)", "®").Replace("(r)", "®").Replace("(C)", "©").Replace("(c)", "©").Replace("    ", " ").Replace("  ", " ");
                dictionary.Add("MANUFACTURER_" + index.ToString(), managementObject.GetPropertyValue("Manufacturer") != null ? managementObject.GetPropertyValue("Manufacturer").ToString() : "Unknown");
                dictionary.Add("NAME_" + index.ToString(), tempString != null ? tempString : "Unknown");
                dictionary.Add("DESCRIPTION_" + index.ToString(), managementObject.GetPropertyValue("Description") != null ? managementObject.GetPropertyValue("Description").ToString() : "Unknown");
                dictionary.Add("PROCESSOR_ID_" + index.ToString(), managementObject.GetPropertyValue("ProcessorID") != null ? managementObject.GetPropertyValue("ProcessorID").ToString() : "Unknown");
                dictionary.Add("ARCHITECTURE_" + index.ToString(), managementObject.GetPropertyValue("Architecture") != null ? managementObject.GetPropertyValue("Architecture").ToString() : "Unknown");
                // The AddressWidth value is stored under ADDRESS_WITH_ followed by the index, and
                // readers must use that exact key.
                dictionary.Add("ADDRESS_WITH_" + index.ToString(), managementObject.GetPropertyValue("AddressWidth") != null ? managementObject.GetPropertyValue("AddressWidth").ToString() : "Unknown");
                dictionary.Add("NUMBER_OF_CORES_" + index.ToString(), managementObject.GetPropertyValue("NumberOfCores") != null ? managementObject.GetPropertyValue("NumberOfCores").ToString() : "Unknown");
                dictionary.Add("DATA_WIDTH_" + index.ToString(), managementObject.GetPropertyValue("DataWidth") != null ? managementObject.GetPropertyValue("DataWidth").ToString() : "Unknown");
                dictionary.Add("FAMILY_" + index.ToString(), managementObject.GetPropertyValue("Family") != null ? managementObject.GetPropertyValue("Family").ToString() : "Unknown");
                // The raw MHz number is kept here, unlike the GHz text in NewSysOverview_CPU.
                dictionary.Add("MAXIMUM_CLOCK_SPEED_" + index.ToString(), managementObject.GetPropertyValue("MaxClockSpeed") != null ? managementObject.GetPropertyValue("MaxClockSpeed").ToString() : "Unknown");
                index++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'AllAboutProcessor' method");
        }
        return dictionary;
    }

    /// <summary>
    /// Returns one line of the form name, caption, socket for the processor. Each instance
    /// overwrites output, so with several processors the last one enumerated wins. With none, or a
    /// failure before the first assignment, the result is an empty string.
    /// </summary>
    public static string GetProcessorInformation()
    {
        string output = string.Empty;
        try
        {
            ManagementClass managementClass = new ManagementClass("win32_processor");
            ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                // Update the name for © ™ ®
                string tempString = (string)managementObject["Name"];
                tempString = tempString.Replace("(TM)", "™").Replace("(tm)", "™").Replace("(R)", "®").Replace("(r)", "®").Replace("(C)", "©").Replace("(c)", "©").Replace("    ", " ").Replace("  ", " ");

                output = tempString + ", " + (string)managementObject["Caption"] + ", " + (string)managementObject["SocketDesignation"];
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetProcessorInformation' method");
        }
        return output;
    }

    /// <summary>
    /// Returns the caption of the first Win32_TimeZone instance that yields one. The inner catch
    /// swallows a failure on a single instance, such as a null caption, and moves on to the next.
    /// Unknown is returned when no instance yields a caption or when the query itself fails.
    /// </summary>
    public static string CurrentTimeZone()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Caption FROM Win32_TimeZone");
            foreach (ManagementObject os in searcher.Get())
            {
                try
                {
                    return os.GetPropertyValue("Caption").ToString();
                }
                catch
                {
                }
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'CurrentTimeZone' method");
        }
        return "Unknown";
    }

    /// <summary>
    /// Returns install date, last boot time, version and a memory status line from
    /// Win32_OperatingSystem. The two DMTF timestamps are converted to local DateTime values and
    /// printed in the current culture's default format.
    /// </summary>
    public static Dictionary<string, string> OsList()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT InstallDate,LastBootUpTime,Version,FreePhysicalMemory FROM Win32_OperatingSystem");
            foreach (ManagementObject os in searcher.Get())
            {
                dictionary.Add("INSTALL_DATE", ManagementDateTimeConverter.ToDateTime((string)os["InstallDate"]).ToString());
                dictionary.Add("LAST_BOOT_UP_TIME", ManagementDateTimeConverter.ToDateTime((string)os["LastBootUpTime"]).ToString());
                dictionary.Add("VERSION", os["Version"].ToString());
                // Total memory is raw bytes; the free amount is in kilobytes and goes through
                // SizeSuffix as bytes before " Free" is appended.
                dictionary.Add("MEMORY_STATUS", GetPhysicalMemory() + " (" + SizeSuffix(Convert.ToInt64(os["FreePhysicalMemory"]) * 1024) + " Free)");
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'OsList' method");
        }
        return dictionary;
    }

    /// <summary>
    /// Returns the user name of the first Win32_ComputerSystem instance, or Unknown when the name
    /// is null or no instance exists. The query runs outside the try, so a failure of the query
    /// itself reaches the caller; only a failure while reading one instance is logged.
    /// </summary>
    public static string User()
    {
        var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT username FROM Win32_ComputerSystem");
        foreach (ManagementObject os in searcher.Get())
        {
            try
            {
                return os.GetPropertyValue("UserName") == null ? "Unknown" : os.GetPropertyValue("UserName").ToString();
            }
            catch
            {
                Rentaro.Errors.GatherErrors("Error happened in 'User' method");
            }
        }
        return "Unknown";
    }

    /// <summary>
    /// Returns the first Win32_ComputerSystemProduct UUID as text. A null UUID throws inside the
    /// try, is logged, and the loop moves on to the next instance before falling back to Unknown.
    /// </summary>
    public static string Uuid()
    {
        var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT UUID FROM Win32_ComputerSystemProduct");
        foreach (ManagementObject os in searcher.Get())
        {
            try
            {
                return os.GetPropertyValue("UUID").ToString();
            }
            catch
            {
                Rentaro.Errors.GatherErrors("Error happened in 'Uuid' method");
            }
        }
        return "Unknown";
    }

    /// <summary>
    /// Returns the first instance's Model. A null model throws, is logged, and the labelled
    /// fallback text is returned instead, as it also is when there is no instance.
    /// </summary>
    public static string ComputerSystem()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Model FROM Win32_ComputerSystem");
            foreach (ManagementObject os in searcher.Get())
            {
                return os.GetPropertyValue("Model").ToString();
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'ComputerSystem' method");
        }
        return "System Maker: Unknown";
    }

    /// <summary>
    /// Returns the first base board's manufacturer, with the same null and fallback handling as
    /// ComputerSystem.
    /// </summary>
    public static string GetBoardMaker()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Manufacturer FROM Win32_BaseBoard");
            foreach (ManagementObject os in searcher.Get())
            {
                return os.GetPropertyValue("Manufacturer").ToString();
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetBoardMaker' method");
        }
        return "Board Maker: Unknown";
    }

    /// <summary>
    /// Returns the first base board's product text, with the same null and fallback handling as
    /// ComputerSystem.
    /// </summary>
    public static string GetBoardProductId()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Product FROM Win32_BaseBoard");
            foreach (ManagementObject os in searcher.Get())
            {
                return os.GetPropertyValue("Product").ToString();
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetBoardProductId' method");
        }
        return "Product: Unknown";
    }

    /// <summary>
    /// Returns the Name of the first Win32_UserAccount row that the query yields, which is
    /// whichever account WMI lists first.
    /// </summary>
    public static string GetAccountName()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Name FROM Win32_UserAccount");
            foreach (ManagementObject os in searcher.Get())
            {
                return os.GetPropertyValue("Name").ToString();
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetAccountName' method");
        }
        return "User Account Name: Unknown";
    }

    /// <summary>
    /// Adds up the Capacity of every Win32_PhysicalMemory module and returns the byte total as
    /// plain digits, so two 8589934592-byte modules give 17179869184. A null capacity converts to
    /// 0, and on failure the partial sum is returned. MemoryUsage parses the result back for
    /// SizeSuffix, while OsList shows it raw.
    /// </summary>
    public static string GetPhysicalMemory()
    {
        long memory = 0;
        try
        {
            ManagementScope managementScope = new ManagementScope();
            ObjectQuery query = new ObjectQuery("SELECT Capacity FROM Win32_PhysicalMemory");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, query);
            ManagementObjectCollection collection = searcher.Get();

            foreach (ManagementObject managementObject in collection)
            {
                memory += Convert.ToInt64(managementObject["Capacity"]);
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetPhysicalMemory' method");
        }
        return memory.ToString();
    }

    /// <summary>
    /// Returns the MemoryDevices count of the physical memory array as text, such as 4. The value
    /// is assigned rather than added, so with several arrays the last one enumerated wins. Zero
    /// means no array was found or the query failed.
    /// </summary>
    public static string GetNoRamSlots()
    {
        int totalAmountOfRamSlots = 0;
        try
        {
            ManagementScope managementScope = new ManagementScope();
            ObjectQuery query = new ObjectQuery("SELECT MemoryDevices FROM Win32_PhysicalMemoryArray");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, query);
            ManagementObjectCollection collection = searcher.Get();
            foreach (ManagementObject managementObject in collection)
            {
                totalAmountOfRamSlots = Convert.ToInt32(managementObject["MemoryDevices"]);
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetNoRamSlots' method");
        }
        return totalAmountOfRamSlots.ToString();
    }

    /// <summary>
    /// Returns caption, version and architecture from the first instance, joined by a comma and a
    /// space. On a query failure, a null caption or no instance, it returns the fixed fallback text
    /// below.
    /// </summary>
    public static string GetOSInformation()
    {
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption,Version,OSArchitecture FROM Win32_OperatingSystem");

            foreach (ManagementObject managementObject in searcher.Get())
            {
                return ((string)managementObject["Caption"]).Trim() + ", " + (string)managementObject["Version"] + ", " + (string)managementObject["OSArchitecture"];
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetOSInformation' method");
        }
        return "BIOS Maker: Unknown";
    }

    /// <summary>
    /// Returns the Name of the last Win32_ComputerSystem instance enumerated, or an empty string
    /// when there is none or the query fails.
    /// </summary>
    public static string GetComputerName()
    {
        string output = string.Empty;
        try
        {
            ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                output = (string)managementObject["Name"];
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetComputerName' method");
        }
        return output;
    }

    /// <summary>
    /// Lists installed programs from the uninstall subkeys under HKEY_LOCAL_MACHINE as tuples of
    /// name, publisher, version and install date. A subkey is included only when all four values
    /// exist. A missing uninstall key or subkey throws inside the try, which logs the error and
    /// returns the programs gathered so far.
    /// </summary>
    public static List<Tuple<string, string, string, string>> InstalledApplications()
    {
        List<Tuple<string, string, string, string>> InstalledPrograms = new List<Tuple<string, string, string, string>>();
        try
        {
            string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                foreach (string skName in rk.GetSubKeyNames())
                {
                    using (RegistryKey sk = rk.OpenSubKey(skName))
                    {
                        if (sk.GetValue("DisplayName") != null && sk.GetValue("Publisher") != null && sk.GetValue("DisplayVersion") != null && sk.GetValue("InstallDate") != null)
                        {
                            DateTime dateValue;
                            // TryParseExact tries each pattern in turn with the invariant culture,
                            // starting with the compact yyyyMMdd form. When no pattern fits,
                            // dateValue holds DateTime.MinValue, and the program is still listed
                            // with that value's text.
                            string[] format = new string[] { "yyyyMMdd", "MM/dd/yyyy", "M/dd/yyyy", "M/d/yyyy", "MM/d/yyyy", "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };
                            DateTime.TryParseExact(sk.GetValue("InstallDate").ToString(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue);
                            // The date is formatted with the current culture, so the slash in
                            // MM/dd/yyyy becomes that culture's date separator.
                            InstalledPrograms.Add(new Tuple<string, string, string, string>(sk.GetValue("DisplayName").ToString(), sk.GetValue("Publisher").ToString(), sk.GetValue("DisplayVersion").ToString(), dateValue.ToString("MM/dd/yyyy")));
                        }
                    }
                }
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'InstalledApplications' method");
        }
        return InstalledPrograms;
    }

    /// <summary>
    /// Lists installed updates from Win32_QuickFixEngineering as description, hotfix ID and install
    /// date. InstalledOn is parsed with the same pattern list as InstalledApplications, and a date
    /// that does not parse becomes DateTime.MinValue. A null description, ID or install date
    /// throws, which ends the loop with the updates gathered so far.
    /// </summary>
    public static List<Tuple<string, string, string>> HotFixes()
    {
        List<Tuple<string, string, string>> QuickFix = new List<Tuple<string, string, string>>();
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "Select * from Win32_QuickFixEngineering");
            foreach (ManagementObject QFE in searcher.Get())
            {
                DateTime dateValue;
                string[] format = new string[] { "yyyyMMdd", "MM/dd/yyyy", "M/dd/yyyy", "M/d/yyyy", "MM/d/yyyy", "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };
                DateTime.TryParseExact(QFE.GetPropertyValue("InstalledOn").ToString(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue);
                QuickFix.Add(new Tuple<string, string, string>(QFE.GetPropertyValue("Description").ToString(), QFE.GetPropertyValue("HotFixID").ToString(), dateValue.ToString("MM/dd/yyyy")));
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'HotFixes' method");
        }
        return QuickFix;
    }

    /// <summary>
    /// Lists signed drivers that have all seven checked properties non-null. Each becomes a tuple
    /// of device name, provider, manufacturer, driver version, INF name and date; Description is
    /// checked but not stored.
    /// </summary>
    public static List<Tuple<string, string, string, string, string, string>> DeviceDrivers()
    {
        List<Tuple<string, string, string, string, string, string>> DeviceDrivers = new List<Tuple<string, string, string, string, string, string>>();
        try
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPSignedDriver");
            foreach (ManagementObject device in searcher.Get())
            {
                if (device.GetPropertyValue("DeviceName") != null && device.GetPropertyValue("DriverDate") != null && device.GetPropertyValue("Description") != null && device.GetPropertyValue("Manufacturer") != null && device.GetPropertyValue("DriverVersion") != null && device.GetPropertyValue("InfName") != null && device.GetPropertyValue("DriverProviderName") != null)
                {
                    DateTime dateValue;
                    string[] format = new string[] { "yyyyMMdd", "MM/dd/yyyy", "M/dd/yyyy", "M/d/yyyy", "MM/d/yyyy", "dd/MM/yyyy", "dd/M/yyyy", "d/M/yyyy", "d/MM/yyyy", "dd/MM/yy", "dd/M/yy", "d/M/yy", "d/MM/yy" };
                    // The DMTF DriverDate is converted to a DateTime, formatted as MM/dd/yyyy text
                    // and parsed again against the pattern list, then formatted once more for the
                    // tuple. If the parse misses, the date is DateTime.MinValue.
                    DateTime.TryParseExact(ManagementDateTimeConverter.ToDateTime((string)device.GetPropertyValue("DriverDate")).ToString("MM/dd/yyyy"), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue);
                    DeviceDrivers.Add(new Tuple<string, string, string, string, string, string>(device.GetPropertyValue("DeviceName").ToString(), device.GetPropertyValue("DriverProviderName").ToString(), device.GetPropertyValue("Manufacturer").ToString(), device.GetPropertyValue("DriverVersion").ToString(), device.GetPropertyValue("InfName").ToString(), dateValue.ToString("MM/dd/yyyy")));
                }
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'DeviceDrivers' method");
        }
        return DeviceDrivers;
    }

    /// <summary>
    /// Lists services as name, caption and description. A service with any of these null is left
    /// out, so services without a description do not appear. The searcher is disposed when the loop
    /// ends.
    /// </summary>
    public static List<Tuple<string, string, string>> SystemServices()
    {
        List<Tuple<string, string, string>> SystemServices = new List<Tuple<string, string, string>>();
        try
        {
            SelectQuery sQuery = new SelectQuery("select * from Win32_Service");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(sQuery))
            {
                foreach (ManagementObject instance in searcher.Get())
                {
                    if (instance.GetPropertyValue("Name") != null && instance.GetPropertyValue("Caption") != null && instance.GetPropertyValue("Description") != null)
                    {
                        SystemServices.Add(new Tuple<string, string, string>(instance.GetPropertyValue("Name").ToString(), instance.GetPropertyValue("Caption").ToString(), instance.GetPropertyValue("Description").ToString()));
                    }
                }
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'SystemServices' method");
        }
        return SystemServices;
    }

    /// <summary>
    /// Returns one eleven-column row per network interface. The columns are description, type, MAC
    /// address, operational status, the two DNS flags, the receive-only and multicast flags, speed,
    /// supported IP versions and IPv4 output queue length. A failure on any interface, such as
    /// GetIPv4Statistics throwing, ends the loop and leaves the later rows null.
    /// </summary>
    public static string[][] ShowNetworkInterfaces()
    {
        string[][] InterfaceList = new string[1][];
        try
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            InterfaceList = new string[nics.Length][];
            for (int i = 0; i < nics.Length; i++)
            {
                IPInterfaceProperties properties = nics[i].GetIPProperties();
                IPv4InterfaceStatistics stats = nics[i].GetIPv4Statistics();
                String State = "";
                // State lists the supported protocols separated by a space: IPv4, IPv6, IPv4 IPv6,
                // or empty text when neither is supported.
                if (nics[i].Supports(NetworkInterfaceComponent.IPv4))
                {
                    State = "IPv4";
                }
                if (nics[i].Supports(NetworkInterfaceComponent.IPv6))
                {
                    if (State.Length > 0) { State += " "; }
                    State += "IPv6";
                }
                // Speed is in bits per second, and integer division gives whole megabits, so
                // 1000000000 becomes 1000 Mbps and anything under a million becomes 0 Mbps.
                InterfaceList[i] = new string[]
                {
                    nics[i].Description.ToString(), nics[i].NetworkInterfaceType.ToString(), nics[i].GetPhysicalAddress().ToString(), nics[i].OperationalStatus.ToString(),
                    properties.IsDnsEnabled.ToString(), properties.IsDynamicDnsEnabled.ToString(), nics[i].IsReceiveOnly.ToString(), nics[i].SupportsMulticast.ToString(),
                    (nics[i].Speed / 1000000) + " Mbps", State, stats.OutputQueueLength.ToString(),
                };
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'ShowNetworkInterfaces' method");
        }
        return InterfaceList;
    }

    /// <summary>
    /// Returns one nine-column row per running process with name, ID, base priority, three memory
    /// sizes, user and total CPU seconds, and the time the row was built. GetProcesses runs before
    /// the try, so a failure there reaches the caller.
    /// </summary>
    public static string[][] ShowRunningProcesses()
    {
        Process[] processlist = Process.GetProcesses();
        string[][] Processes = new string[processlist.Length][];
        try
        {
            for (int i = 0; i < processlist.Length; i++)
            {
                string userCPU_Seconds;
                // Reading CPU times can throw for processes the caller may not inspect or that
                // have already exited. Each read therefore has its own try and falls back to
                // Unknown without dropping the row.
                try { userCPU_Seconds = TimeToSec(processlist[i].UserProcessorTime.ToString()); } catch { userCPU_Seconds = "Unknown"; }
                string totalCPU_Seconds;
                try { totalCPU_Seconds = TimeToSec(processlist[i].TotalProcessorTime.ToString()); } catch { totalCPU_Seconds = "Unknown"; }
                Processes[i] = new string[]
                {
                    processlist[i].ProcessName,                     // 0
                    processlist[i].Id.ToString(),                   // 1 Process Id
                    processlist[i].BasePriority.ToString(),         // 2
                    SizeSuffix(processlist[i].WorkingSet64),        // 3
                    SizeSuffix(processlist[i].PagedSystemMemorySize64),     // 4
                    SizeSuffix(processlist[i].PagedMemorySize64),   // 5
                    userCPU_Seconds,                                // 6
                    totalCPU_Seconds,                               // 7

                    DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"),            // 8 Date
                };
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'ShowRunningProcesses' method");
        }
        // The process objects are disposed after the loop, even when it ended early through the
        // catch.
        foreach (Process process in processlist) process.Dispose();
        return Processes;
    }

    /// <summary>
    /// Parses the text form of a TimeSpan and returns its total seconds, rounded to two decimals,
    /// with an s suffix; 00:01:05.5000000 gives 65.5s. Text that does not parse gives 0s.
    /// </summary>
    private static string TimeToSec(string timeString)
    {
        double seconds = 0;
        try
        {
            TimeSpan timeSpan;
            if (TimeSpan.TryParse(timeString, out timeSpan))
            {
                seconds = Math.Round(timeSpan.TotalSeconds, 2);
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'TimeToSec' method");
        }
        return seconds.ToString() + "s";
    }

    /// <summary>
    /// Copies the process's environment variables into a dictionary keyed by name. The dictionary
    /// is case-sensitive, so lookups must use the exact case that GetEnvironmentVariables returned.
    /// </summary>
    public static Dictionary<string, string> EnvironmentalVariables()
    {
        Dictionary<string, string> _Variables = new Dictionary<string, string>();
        try
        {
            foreach (DictionaryEntry env in Environment.GetEnvironmentVariables())
            {
                _Variables.Add(env.Key.ToString(), env.Value.ToString());
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'EnvironmentalVariables' method");
        }
        return _Variables;
    }

    /// <summary>
    /// Returns the OS local date and time from the first Win32_OperatingSystem instance, converted
    /// from DMTF and printed in the current culture's default format, or Unknown.
    /// </summary>
    public static string DateTime_OS()
    {
        try
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT LocalDateTime FROM win32_operatingSystem");
            foreach (ManagementObject os in searcher.Get())
            {
                return ManagementDateTimeConverter.ToDateTime((string)os["LocalDateTime"]).ToString();
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'DateTime_OS' method");
        }
        return "Unknown";
    }

    /// <summary>
    /// Copies the Win32_BIOS properties into a dictionary with one key per property, and always
    /// sets INSTALL_DATE to ----. A null property makes ToString throw, and the catch then returns
    /// only the keys added before it.
    /// </summary>
    public static Dictionary<string, string> BIOS()
    {
        Dictionary<string, string> biosInfo = new Dictionary<string, string>();
        try
        {
            var query = new SelectQuery("Win32_BIOS");
            var searcher = new ManagementObjectSearcher(query);
            var collection = searcher.Get();
            foreach (ManagementObject o in collection)
            {
                biosInfo.Add("NAME", o["Name"].ToString());
                string[] str = (string[])o["BIOSVersion"];
                string value = null;
                // The BIOSVersion strings are joined with a space before each one, so A and B give
                // the text ' A B' with a leading space. An empty array leaves the value null.
                foreach (string i in str)
                {
                    value = value + " " + i;
                }
                biosInfo.Add("BIOS_VERSION", value);
                biosInfo.Add("CAPTION", o["Caption"].ToString());
                biosInfo.Add("DESCRIPTION", o["Description"].ToString());
                // InstallableLanguages is converted to a 16-bit unsigned number first, so a null
                // becomes 0.
                biosInfo.Add("INSTALLABLE_LANGUAGES", Convert.ToUInt16(o["InstallableLanguages"]).ToString());
                biosInfo.Add("INSTALL_DATE", "----");
                biosInfo.Add("MANUFACTURER", o["Manufacturer"].ToString());
                biosInfo.Add("PRIMARY_BIOS", o["PrimaryBIOS"].ToString());
                // ReleaseDate is a DMTF timestamp and is shown as MM/dd/yyyy.
                biosInfo.Add("RELEASE_DATE", ManagementDateTimeConverter.ToDateTime((string)o["ReleaseDate"]).ToString("MM/dd/yyyy"));
                biosInfo.Add("SERIAL_NUMBER", o["SerialNumber"].ToString());
                biosInfo.Add("SMBIOS_BIOS_VERSION", o["SMBIOSBIOSVersion"].ToString());
                biosInfo.Add("SMBIOS_MAJOR_VERSION", o["SMBIOSMajorVersion"].ToString());
                biosInfo.Add("SMBIOS_MINOR_VERSION", o["SMBIOSMinorVersion"].ToString());
                biosInfo.Add("SMBIOS_PRESENT", o["SMBIOSPresent"].ToString());
                biosInfo.Add("SOFTWARE_ELEMENT_ID", o["SoftwareElementID"].ToString());
                biosInfo.Add("SOFTWARE_ELEMENT_STATE", o["SoftwareElementState"].ToString());
                biosInfo.Add("STATUS", o["Status"].ToString());
                biosInfo.Add("TARGET_OPERATING_SYSTEM", o["TargetOperatingSystem"].ToString());
                biosInfo.Add("VERSION", o["Version"].ToString());
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'BIOS' method");
        }
        return biosInfo;
    }

    /// <summary>
    /// Returns one seven-column row per drive from DriveInfo: name, drive type, label, file system,
    /// free space available to the current user, total free space and total size. A drive that is
    /// not ready reports Unavailable in its last five columns instead of throwing.
    /// </summary>
    public static string[][] GetLogicalDrives()
    {
        string[][] driveInformation = new string[7][];
        try
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            int count = drives.Length;
            driveInformation = new string[count][];
            int index = 0;
            foreach (DriveInfo drive in drives)
            {
                driveInformation[index] = new string[]
                {
                    drive.Name,
                    drive.DriveType.ToString(),
                    drive.IsReady ? drive.VolumeLabel : "Unavailable",
                    drive.IsReady ? drive.DriveFormat : "Unavailable",
                    drive.IsReady ? SizeSuffix(drive.AvailableFreeSpace) : "Unavailable",
                    drive.IsReady ? SizeSuffix(drive.TotalFreeSpace) : "Unavailable",
                    drive.IsReady ? SizeSuffix(drive.TotalSize) : "Unavailable"
                };
                index++;
            }
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'GetLogicalDrives' method");
        }
        return driveInformation;
    }
    
    /// <summary>
    /// Links each physical disk to its partitions and to the drive letters on them through two WMI
    /// association queries, disk to partition and partition to logical disk. There is no try here,
    /// so any WMI failure reaches the caller. The device is added to the list before its partitions
    /// are filled, and this works because the list holds that same object.
    /// </summary>
    public static List<Device> LogicalDrives()
    {
        List<Device> driveInformation = new List<Device>();
        using (ManagementObjectSearcher driveSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
        {
            foreach (ManagementObject diskDrive in driveSearcher.Get())
            {
                Device device = new Device();

                device.DeviceId = diskDrive["DeviceID"] != null ? diskDrive["DeviceID"].ToString() : "Unknown";
                device.SerialNumber = diskDrive["SerialNumber"] != null ? ReplaceBadChars(diskDrive["SerialNumber"].ToString()) : "Unknown";

                driveInformation.Add(device);

                string deviceId = diskDrive["DeviceID"] != null ? diskDrive["DeviceID"].ToString() : "Unknown";
                // Backslashes must be doubled inside the WQL string literal, so a DeviceID of
                // \\.\PHYSICALDRIVE0 is written with each of its backslashes doubled.
                deviceId = deviceId.Replace(@"\", @"\\");
                string query = "ASSOCIATORS OF {Win32_DiskDrive.DeviceID='" + deviceId + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition";
                using (ManagementObjectSearcher partitionSearcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject diskPartition in partitionSearcher.Get())
                    {
                        query = "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + ((diskPartition["DeviceID"] != null) ? diskPartition["DeviceID"] : "unknown") + "'} WHERE AssocClass = Win32_LogicalDiskToPartition";
                        using (ManagementObjectSearcher logicalDriveSearcher = new ManagementObjectSearcher(query))
                        {
                            foreach (ManagementObject logicalDrive in logicalDriveSearcher.Get())
                            {
                                Partition partition = new Partition();
                                partition.Letter = logicalDrive["DeviceID"] != null ? logicalDrive["DeviceID"].ToString() : "Unknown";
                                // Each Partition pairs a drive letter with the partition that
                                // carries it, so a partition without a logical disk adds nothing.
                                partition.PartitionName = diskPartition["DeviceID"] != null ? diskPartition["DeviceID"].ToString() : "Unknown";
                                device.Partitions.Add(partition);
                            }
                        }
                    }
                }

            }
        }
        return driveInformation;
    }

    /// <summary>
    /// Reads physical disks from the Storage WMI namespace as rows of name, serial number,
    /// firmware, size, bus type and health. Each row gets one slot per returned property, but only
    /// the first six are filled, so any later slots stay null. Errors inside the loop are printed
    /// and logged together with the exception.
    /// </summary>
    public static string[][] GetDiskPI()
    {
        string[][] driveList = new string[1][];

        var scope = new ManagementScope(@"\\localhost\ROOT\Microsoft\Windows\Storage");
        var query = new ObjectQuery("SELECT FriendlyName, SerialNumber, FirmwareVersion, Size, BusType, HealthStatus, VirtualDiskFootprint, DeviceId " +
            " FROM MSFT_PhysicalDisk");
        var searcher = new ManagementObjectSearcher(scope, query);
        var collection = searcher.Get();

        try
        {
            int index = 0;
            driveList = new string[collection.Count][];

            foreach (ManagementObject managementObject in collection)
            {
                int fieldCount = managementObject.Properties.Count;
                driveList[index] = new string[fieldCount];

                driveList[index][0] = managementObject["FriendlyName"] != null ? managementObject["FriendlyName"].ToString() : "Unknown";
                driveList[index][1] = managementObject["SerialNumber"] != null ? ReplaceBadChars(managementObject["SerialNumber"].ToString()) : "Unknown";
                driveList[index][2] = managementObject["FirmwareVersion"] != null ? managementObject["FirmwareVersion"].ToString() : "Unknown";
                driveList[index][3] = managementObject["Size"] != null ? SizeSuffix(Convert.ToInt64(managementObject["Size"])) : "Unknown";
                // BusType and HealthStatus are numeric codes mapped to names by DriveTypeName and
                // DriveHealthStatusName; 17 gives NVMe and 0 gives Healthy. A code outside those
                // tables gives null.
                driveList[index][4] = managementObject["BusType"] != null ? DriveTypeName(managementObject["BusType"].ToString()) : "Unknown";
                driveList[index][5] = managementObject["HealthStatus"] != null ? DriveHealthStatusName(managementObject["HealthStatus"].ToString()) : "Unknown";
                index++;
            }
        }
        catch (Exception error) { Console.WriteLine(error.ToString()); Rentaro.Errors.GatherErrors("Error happened in 'GetDiskPI' method", error); }

        return driveList;
    }

    /// <summary>
    /// Builds an XML tree from LogicalDrives and prints it to the console. It has one
    /// LOGICAL_DRIVE_CORRELATION element per disk, with the disk's partitions nested under
    /// PARTITIONS. Exceptions from LogicalDrives are not caught here.
    /// </summary>
    public static void connectDriveInfo()
    {
        List<Device> driveInformation = LogicalDrives();
        XElement rootElement = new XElement("NEW_LOGICAL_DRIVE");

        foreach (Device device in driveInformation)
        {
            rootElement.Add(new XElement("LOGICAL_DRIVE_CORRELATION",
                new XElement("DEVICE_ID", device.DeviceId),
                new XElement("SERIAL_NUMBER", device.SerialNumber),
                new XElement("PARTITIONS",
                    device.Partitions.Select((x, y) => new XElement("PARTITION",
                        new XElement("PARTITION_NAME", x.PartitionName),
                        new XElement("PARTITION_LETTER", x.Letter)
                    ))
                )
            ));
        }
        Console.WriteLine(rootElement);
    }

    // Below we define all our suffixes, you can use quadrillions and up if you'd like.
    public static readonly string[] SizeSuffixes = new[] { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

    /// <summary>
    /// Returns a formatted text representation of the passed value.
    /// </summary>
    /// <param name="value">the value to format.</param>
    /// <param name="decimalPlaces">the number of decimal places we want.</param>
    /// <returns></returns>
    public static string SizeSuffix(long value, int decimalPlaces = 1)
    {
        // Negative values recurse on the absolute value and get a leading minus, and zero returns
        // early because its logarithm is undefined. A negative decimalPlaces is thrown and caught
        // in the same method, so the result is then null.
        string returnValue = null;
        try
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException(nameof(decimalPlaces)); }
            if (value < 0) { return "-" + SizeSuffix(-value, decimalPlaces); }
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }

            // Math.Log is an expensive function so we calculate it at most once
            int i = (int)Math.Log(value, 1024);
            // The power of 1024 picks the suffix, and the shift divides by 1024 to that power, so
            // 1536 gives i = 1 and 1.5 KB.
            decimal adjustedSize = (decimal)value / (1L << (i * 10));

            // When rounding would show 1000 or more, the value moves up one suffix. For 1048000
            // bytes, i is 1 and the size is 1023.4, so it becomes 0.999 and prints as 1.0 MB.
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                i++;
                adjustedSize /= 1024;
            }
            // The n format applies the current culture's group and decimal separators to the
            // number.
            returnValue = string.Format("{0:n" + decimalPlaces + "} {1}", adjustedSize, SizeSuffixes[i]);
        }
        catch
        {
            Rentaro.Errors.GatherErrors("Error happened in 'SizeSuffix' method");
        }
        return returnValue;
    }

    /// <summary>
    /// Maps a numeric bus type code to its name by array position, so 7 gives USB and 17 gives
    /// NVMe. A number outside 0 to 18 throws inside the try, is logged, and also returns null.
    /// </summary>
    public static string DriveTypeName(string value)
    {
        string[] DriveTypeNames = new string[] {
                "Unknown", "SCSI", "ATAPI", "ATA", "1394", "SSA", //  5
                "Fibre Channel", "USB", "RAID", "iSCSI", "SAS", //10
                "SATA", "SD", "MMC", "MAX", "File Backed Virtual", //15
                "Storage Spaces", "NVMe", "Microsoft Reserved" //18
        };
        string typeName = null;

        // Check first that we have a BusType value.
        // Since this call may fail with some older drivers, if the bus type could not be queried, we'll just return null
        if (int.TryParse(value, out int iValue))
        {
            try
            {
                typeName = DriveTypeNames[iValue];
            }
            catch
            {
                Rentaro.Errors.GatherErrors("Error happened in 'DriveTypeName' method");
            }
        }
        return typeName;
    }

    /// <summary>
    /// Maps a health code by position: 0 gives Healthy, 1 Warning, 2 Unhealthy, and 3 to 5 Unknown.
    /// Other numbers are logged and give null, as does non-numeric text.
    /// </summary>
    public static string DriveHealthStatusName(string value)
    {
        string[] DriveHealthStatusNames = new string[] {
                "Healthy", //  0
                "Warning", //  1
                "Unhealthy", //  2
                "Unknown", //  3
                "Unknown", //  4
                "Unknown" //  5
        };
        string healthStatus = null;

        if (int.TryParse(value, out int iValue))
        {
            try
            {
                healthStatus = DriveHealthStatusNames[iValue];
            }
            catch
            {
                Rentaro.Errors.GatherErrors("Error happened in 'DriveHealthStatusName' method");
            }
        }
        return healthStatus;
    }

    /// <summary>
    /// Replaces each of the characters ! @ # $ % _ with a hyphen, so AB_12#3 becomes AB-12-3. Each
    /// match replaces every occurrence of that character at once, so later repeats are already gone
    /// when the loop reaches them. A null argument throws.
    /// </summary>
    public static string ReplaceBadChars(string str)
    {
        Regex rgx = new Regex("[!@#$%_]");

        string newStr = str;
        string replaceCharacterWith = "-";
        foreach (char ch in str)
        {
            if (rgx.IsMatch(ch.ToString()))
            {
                newStr = newStr.Replace(ch.ToString(), replaceCharacterWith);
            }
        }

        return newStr;
    }

    /// <summary>
    /// Holds one SMBIOS memory device as display strings. SMBIOSRam fills the properties by
    /// matching their names against DMI property names, so renaming one here stops it from being
    /// filled. convertMemoryDeviceToXml reads a subset of them.
    /// </summary>
    public class MemoryDevice
    {
        public string PhysicalMemoryArrayHandle { get; set; }
        public string MemoryErrorInformationHandle { get; set; }
        public string TotalWidth { get; set; }
        public string DataWidth { get; set; }
        public string Size { get; set; }
        public string FormFactor { get; set; } 
        public string DeviceSet { get; set; } 
        public string DeviceLocator { get; set; }
        public string BankLocator { get; set; }
        public string MemoryType { get; set; }
        public string TypeDetail { get; set; }
        public string Speed { get; set; }
        public string Manufacturer { get; set; }
        public string SerialNumber { get; set; }
        public string AssetTag { get; set; }
        public string PartNumber { get; set; }
        public string Rank { get; set; }
        public string ConfiguredMemoryClockSpeed { get; set; }
        public string MinimumVoltage { get; set; }
        public string MaximumVoltage { get; set; }
        public string ConfiguredVoltage { get; set; }
        public string MemoryTechnology { get; set; }
        public string MemoryOperatingModeCapability { get; set; }
        public string FirmwareVersion { get; set; }
        public string ModuleManufacturerId { get; set; }
        public string ModuleProductId { get; set; }
        public string MemorySubSystemControllerManufacturerId { get; set; }
        public string MemorySubSystemControllerProductId { get; set; }
        public string NonVolatileSize { get; set; }
        public string VolatileSize { get; set; }
        public string CacheSize { get; set; }
        public string LogicalSize { get; set; }
    }
}
