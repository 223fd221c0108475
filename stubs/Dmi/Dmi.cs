// Stand-in for the iTin DMI library (not served here): only what HardwareInfo.SMBIOSInfo and
// SMBIOSRam use. DMI.CreateInstance() reads the machine's SMBIOS description from a data file
// (smbios.xml in the application's base folder, or the file that SMBIOS_DATA names):
// <smbios version="320"><structure class="Memory Device"><element>
//   <property name="Size" type="ushort" unit="MB">8192</property> ...
// Types: string (the default), byte, short, ushort, int, uint, long, ulong.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using iTin.Core.Hardware.Common;
using iTin.Hardware.Specification.Dmi;

namespace iTin.Core.Hardware.Common
{
    public enum PropertyUnit
    {
        NotSpecified,
        Bits,
        Bytes,
        KB,
        MB,
        GB,
        Megahertz,
        MegatransfersPerSecond,
        mV
    }

    public interface IPropertyKey
    {
        PropertyUnit PropertyUnit { get; }

        string GetPropertyName();
    }

    /// <summary>A property of one SMBIOS structure; two keys are equal when structure and name are.</summary>
    public class PropertyKey : IPropertyKey
    {
        public PropertyKey(string structureClass, string name, PropertyUnit unit = PropertyUnit.NotSpecified)
        {
            StructureClass = structureClass;
            Name = name;
            PropertyUnit = unit;
        }

        public string StructureClass { get; }
        public string Name { get; }
        public PropertyUnit PropertyUnit { get; }

        public string GetPropertyName() => Name;

        public override bool Equals(object obj) => obj is PropertyKey other && other.StructureClass == StructureClass && other.Name == Name;

        public override int GetHashCode() => (StructureClass + "." + Name).GetHashCode();
    }

    public class PropertyItem
    {
        public PropertyItem(IPropertyKey key, object value)
        {
            Key = key;
            Value = value;
        }

        public IPropertyKey Key { get; }
        public object Value { get; }
    }

    public class QueryPropertyResult
    {
        public QueryPropertyResult(PropertyItem result)
        {
            Result = result;
        }

        public bool Success => Result != null;
        public PropertyItem Result { get; }
    }
}

namespace iTin.Hardware.Specification
{
    public class DMI
    {
        private DMI(string smbiosVersion, DmiStructureCollection structures)
        {
            SmbiosVersion = smbiosVersion;
            Structures = structures;
        }

        /// <summary>The SMBIOS version as digits, for example "320" for 3.2.0.</summary>
        public string SmbiosVersion { get; }
        public DmiStructureCollection Structures { get; }

        public static DMI CreateInstance()
        {
            string path = Environment.GetEnvironmentVariable("SMBIOS_DATA");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smbios.xml");
            }
            if (!File.Exists(path))
            {
                // With no data file this stub gives version "0" and no structures, while iTin's
                // DMI reads the machine's own SMBIOS tables.
                return new DMI("0", new DmiStructureCollection(new List<DmiStructure>()));
            }
            XElement root = XDocument.Load(path).Root;
            return new DMI((string)root.Attribute("version") ?? "0", new DmiStructureCollection(root.Elements("structure").Select(s =>
            {
                string structureClass = (string)s.Attribute("class");
                return new DmiStructure(structureClass, new DmiClassCollection(s.Elements("element").Select(e => new DmiClass(
                    e.Elements("property").Select(p => new PropertyItem(
                        new PropertyKey(structureClass, (string)p.Attribute("name"), (PropertyUnit)Enum.Parse(typeof(PropertyUnit), (string)p.Attribute("unit") ?? "NotSpecified")),
                        Value((string)p.Attribute("type"), p.Value))).ToList())).ToList()));
            }).ToList()));
        }

        private static object Value(string type, string text)
        {
            switch (type)
            {
                case "byte": return byte.Parse(text, CultureInfo.InvariantCulture);
                case "short": return short.Parse(text, CultureInfo.InvariantCulture);
                case "ushort": return ushort.Parse(text, CultureInfo.InvariantCulture);
                case "int": return int.Parse(text, CultureInfo.InvariantCulture);
                case "uint": return uint.Parse(text, CultureInfo.InvariantCulture);
                case "long": return long.Parse(text, CultureInfo.InvariantCulture);
                case "ulong": return ulong.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }
    }
}

namespace iTin.Hardware.Specification.Dmi
{
    public class DmiStructureCollection : List<DmiStructure>
    {
        public DmiStructureCollection(IEnumerable<DmiStructure> structures) : base(structures)
        {
        }

        /// <summary>The property from the first element of the key's structure; Success is false when none has it.</summary>
        public QueryPropertyResult GetProperty(IPropertyKey propertyKey)
        {
            PropertyKey key = (PropertyKey)propertyKey;
            DmiClass element = this.Where(s => s.FriendlyClassName == key.StructureClass).SelectMany(s => s.Elements).FirstOrDefault();
            return element != null ? element.GetProperty(key) : new QueryPropertyResult(null);
        }
    }

    public class DmiStructure
    {
        public DmiStructure(string friendlyClassName, DmiClassCollection elements)
        {
            FriendlyClassName = friendlyClassName;
            Elements = elements;
        }

        public string FriendlyClassName { get; }
        public DmiClassCollection Elements { get; }
    }

    public class DmiClassCollection : List<DmiClass>
    {
        public DmiClassCollection(IEnumerable<DmiClass> elements) : base(elements)
        {
        }
    }

    public class DmiClass
    {
        private readonly List<PropertyItem> properties;

        public DmiClass(List<PropertyItem> properties)
        {
            this.properties = properties;
        }

        public IEnumerable<IPropertyKey> ImplementedProperties => properties.Select(p => p.Key);

        public QueryPropertyResult GetProperty(IPropertyKey propertyKey)
        {
            return new QueryPropertyResult(properties.FirstOrDefault(p => p.Key.Equals(propertyKey)));
        }
    }

    /// <summary>The elements of an SMBIOS group association; the data file has none.</summary>
    public class DmiGroupAssociationElementCollection : List<string>
    {
    }
}

namespace iTin.Hardware.Specification.Dmi.Property
{
    public static class DmiProperty
    {
        public static class Bios
        {
            public static readonly IPropertyKey BiosRomSize = new PropertyKey("BIOS", "BiosRomSize");
            public static readonly IPropertyKey BiosRomSizeUnit = new PropertyKey("BIOS", "BiosRomSizeUnit");
        }

        public static class System
        {
            public static readonly IPropertyKey Manufacturer = new PropertyKey("System Information", "Manufacturer");
            public static readonly IPropertyKey ProductName = new PropertyKey("System Information", "ProductName");
            public static readonly IPropertyKey Version = new PropertyKey("System Information", "Version");
            public static readonly IPropertyKey SerialNumber = new PropertyKey("System Information", "SerialNumber");
            public static readonly IPropertyKey UUID = new PropertyKey("System Information", "UUID");
            public static readonly IPropertyKey SkuNumber = new PropertyKey("System Information", "SkuNumber");
            public static readonly IPropertyKey Family = new PropertyKey("System Information", "Family");
        }

        public static class MemoryDevice
        {
            public static readonly IPropertyKey ConfiguredMemoryClockSpeed = new PropertyKey("Memory Device", "ConfiguredMemoryClockSpeed");
        }
    }
}
