// STAND-IN for Windows WMI (System.Management) and the NUC BIOS class CISD_WMI.
// Mono's System.Management throws NotImplementedException for every call, so this assembly
// (System.Management.StandIn) gives the members the product calls over an in-memory repository
// loaded from a JSON file that describes one emulated NUC: nuc-wmi.json beside the program, or the
// file named by NSS_WMI_DATA. Each CISD_WMI method call is appended to a journal file (the data
// file's "journal" entry, or NSS_WMI_JOURNAL) so a run shows what the "BIOS" received.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    /// <summary>
    /// Holds the same numbers as the public CimType but lacks its DateTime, Reference and Char16
    /// members, so naming one of those as a property type in the data file makes Enum.Parse throw.
    /// </summary>
    public enum CimType
    {
        None = 0, SInt16 = 2, SInt32 = 3, Real32 = 4, Real64 = 5, String = 8, Boolean = 11,
        Object = 13, SInt8 = 16, UInt8 = 17, UInt16 = 18, UInt32 = 19, SInt64 = 20, UInt64 = 21
    }

    /// <summary>The emulated NUC: class instances and CISD_WMI methods read from the data file.</summary>
    internal static class WmiRepository
    {
        private static readonly object _lock = new object();

        internal static JObject Load()
        {
            string path = Environment.GetEnvironmentVariable("NSS_WMI_DATA");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nuc-wmi.json");
            return JObject.Parse(File.ReadAllText(path));
        }

        internal static string ClassFromQuery(string query)
        {
            int from = query.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
            return query.Substring(from + 6).Trim().Split(' ')[0];
        }

        internal static List<ManagementBaseObject> Instances(string className)
        {
            JObject classes = (JObject)Load()["classes"] ?? new JObject();
            var found = classes.Properties().FirstOrDefault(p => string.Equals(p.Name, className, StringComparison.OrdinalIgnoreCase));
            var result = new List<ManagementBaseObject>();
            if (found == null)
                return result;
            foreach (JObject instance in found.Value)
            {
                var obj = new ManagementObject();
                foreach (var prop in instance.Properties())
                {
                    string[] nameAndType = prop.Name.Split(':');
                    CimType type = nameAndType.Length > 1 ? (CimType)Enum.Parse(typeof(CimType), nameAndType[1])
                        : prop.Value.Type == JTokenType.Boolean ? CimType.Boolean : CimType.String;
                    obj.Add(nameAndType[0], type, ToClr(prop.Value, type));
                }
                var key = obj.Properties.FirstOrDefault();
                obj.Path = new ManagementPath(found.Name + (key == null ? "" : "." + key.Name + "=\"" + key.Value + "\""));
                result.Add(obj);
            }
            return result;
        }

        internal static object ToClr(JToken value, CimType type)
        {
            switch (type)
            {
                case CimType.SInt16: return value.Value<short>();
                case CimType.SInt32: return value.Value<int>();
                case CimType.SInt64: return value.Value<long>();
                case CimType.SInt8: return value.Value<sbyte>();
                case CimType.UInt8: return value.Value<byte>();
                case CimType.UInt16: return value.Value<ushort>();
                case CimType.UInt32: return value.Value<uint>();
                case CimType.UInt64: return value.Value<ulong>();
                case CimType.Real32: return value.Value<float>();
                case CimType.Real64: return value.Value<double>();
                case CimType.Boolean: return value.Value<bool>();
                default: return value.Type == JTokenType.Null ? null : value.ToString();
            }
        }

        /// <summary>Declared Cmd type of a CISD_WMI method; throws for a method the data does not declare.</summary>
        internal static CimType CommandType(string method)
        {
            JToken declared = Load()["methods"]?[method];
            if (declared == null)
                throw new ArgumentException("Method not found: " + method);
            return (CimType)Enum.Parse(typeof(CimType), (string)declared["cmdType"]);
        }

        /// <summary>Looks up the reply for the command bytes (hex, machine order), else "*", and journals the call.</summary>
        internal static byte[] Invoke(string method, object cmd)
        {
            JObject data = Load();
            byte[] command = cmd is ulong wide ? BitConverter.GetBytes(wide) : BitConverter.GetBytes(Convert.ToUInt32(cmd));
            string hex = BitConverter.ToString(command).Replace("-", "");
            JObject replies = (JObject)data["methods"]?[method]?["replies"];
            JToken reply = replies?[hex] ?? replies?["*"];
            byte[] bytes = reply == null ? new byte[0] : reply.Select(b => (byte)b).ToArray();

            string journal = Environment.GetEnvironmentVariable("NSS_WMI_JOURNAL");
            if (string.IsNullOrEmpty(journal))
                journal = (string)data["journal"];
            if (!string.IsNullOrEmpty(journal))
            {
                lock (_lock)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, journal),
                        $"{method} cmd={hex} reply={BitConverter.ToString(bytes).Replace("-", "")}{Environment.NewLine}");
                }
            }
            return bytes;
        }
    }

    public class ConnectionOptions
    {
    }

    public class ManagementScope
    {
        /// <summary>
        /// Both arguments are ignored and nothing connects, whereas the real scope keeps the path
        /// and options and connects to that namespace.
        /// </summary>
        public ManagementScope(string path, ConnectionOptions options)
        {
        }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            // RelativePath gives back the whole string as passed, where the real class gives only
            // the part after the server and namespace.
            RelativePath = path;
        }

        public string RelativePath { get; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, CimType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; }
        public CimType Type { get; }
        public object Value { get; set; }
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        internal readonly List<PropertyData> Items = new List<PropertyData>();

        /// <summary>Names match without regard to case, as in WMI.</summary>
        public PropertyData this[string name] =>
            Items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException("Not found: " + name);

        public IEnumerator<PropertyData> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ManagementBaseObject : IDisposable
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public void Dispose()
        {
        }

        public object this[string propertyName]
        {
            get => Properties[propertyName].Value;
            set => Properties[propertyName].Value = value;
        }

        internal void Add(string name, CimType type, object value)
        {
            Properties.Items.Add(new PropertyData(name, type, value));
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        public ManagementPath Path { get; internal set; }

        /// <summary>
        /// Unlike WMI, which returns the out-parameters the method declares, this stub ignores
        /// options and always returns an object whose Data holds the reply bytes as Bytes.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            var data = new ManagementBaseObject();
            data.Add("Bytes", CimType.UInt8, WmiRepository.Invoke(methodName, inParameters["Cmd"]));
            var result = new ManagementBaseObject();
            result.Add("Data", CimType.Object, data);
            return result;
        }
    }

    public class MethodData
    {
        public ManagementBaseObject InParameters { get; internal set; }
    }

    public class MethodDataCollection
    {
        public MethodData this[string methodName]
        {
            get
            {
                var inParameters = new ManagementBaseObject();
                inParameters.Add("Cmd", WmiRepository.CommandType(methodName), null);
                return new MethodData { InParameters = inParameters };
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> _items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementClass : IDisposable
    {
        private readonly string _className;

        public ManagementClass(ManagementScope scope, ManagementPath path, object options)
        {
            _className = path.RelativePath;
        }

        public MethodDataCollection Methods { get; } = new MethodDataCollection();

        /// <summary>The BIOS class has one instance wherever the data declares its methods.</summary>
        public ManagementObjectCollection GetInstances()
        {
            var instances = WmiRepository.Instances(_className);
            if (instances.Count == 0 && WmiRepository.Load()["methods"] != null)
                instances.Add(new ManagementObject { Path = new ManagementPath(_className + ".InstanceName=\"ACPI\\PNP0C14\\0_0\"") });
            return new ManagementObjectCollection(instances);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// The scope string is ignored, so every query reads the one emulated machine.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// Only the class name after FROM is used, so a WHERE clause filters nothing here, unlike
        /// WMI, and every instance of the class comes back.
        /// </summary>
        public ManagementObjectCollection Get() => new ManagementObjectCollection(WmiRepository.Instances(WmiRepository.ClassFromQuery(_query)));

        public void Dispose()
        {
        }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    /// <summary>Starts and stops; no device-change event is raised here.</summary>
    public class ManagementEventWatcher
    {
        public WqlEventQuery Query { get; set; }

        public event EventHandler<EventArrivedEventArgs> EventArrived;

        /// <summary>
        /// Start and Stop do nothing and EventArrived is never raised, whereas the real watcher
        /// subscribes and raises it for each event.
        /// </summary>
        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
