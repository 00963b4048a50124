// STAND-IN for the OpenHardwareMonitor library (OpenHardwareMonitor.Hardware), which reads Windows
// hardware drivers. It gives the members that 001, 007 and 010 call and reads this Linux machine for
// real: the CPU (load from /proc/stat between two updates; core clocks and temperatures only where
// /sys has them), the RAM (/proc/meminfo) and the fixed drives' used space. A sensor whose source is
// missing is not created; the other hardware groups give no hardware here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace OpenHardwareMonitor.Hardware
{
    public enum HardwareType
    {
        Mainboard, SuperIO, CPU, RAM, GpuNvidia, GpuAti, TBalancer, Heatmaster, HDD, NIC, Aquacomputer
    }

    public enum SensorType
    {
        Voltage, Clock, Temperature, Load, Fan, Flow, Control, Level, Factor, Power, Data, SmallData
    }

    public interface IVisitor
    {
        void VisitComputer(IComputer computer);
        void VisitHardware(IHardware hardware);
        void VisitSensor(ISensor sensor);
        void VisitParameter(IParameter parameter);
    }

    public interface IParameter
    {
    }

    public interface IComputer
    {
        void Traverse(IVisitor visitor);
    }

    public interface IHardware
    {
        string Name { get; }
        HardwareType HardwareType { get; }
        ISensor[] Sensors { get; }
        IHardware[] SubHardware { get; }
        IHardware Parent { get; }
        void Update();
        void Accept(IVisitor visitor);
        void Traverse(IVisitor visitor);
    }

    public interface ISensor
    {
        string Name { get; }
        SensorType SensorType { get; }
        float? Value { get; }
        float? Max { get; }
        IEnumerable<SensorValue> Values { get; }
        Identifier Identifier { get; }
        IHardware Hardware { get; }
    }

    public struct SensorValue
    {
        public SensorValue(float value)
        {
            Value = value;
        }

        /// <summary>
        /// Only the reading is stored; the library's SensorValue also records the time of each
        /// reading.
        /// </summary>
        public float Value { get; }
    }

    public class Identifier
    {
        private readonly string _path;

        public Identifier(params string[] parts)
        {
            _path = "/" + string.Join("/", parts);
        }

        public override string ToString() => _path;
    }

    internal class Sensor : ISensor
    {
        private readonly List<SensorValue> _values = new List<SensorValue>();

        public Sensor(Hardware hardware, string name, SensorType type, int index)
        {
            Hardware = hardware;
            Name = name;
            SensorType = type;
            Identifier = new Identifier(hardware.Key, type.ToString().ToLowerInvariant(), index.ToString(CultureInfo.InvariantCulture));
        }

        public string Name { get; }
        public SensorType SensorType { get; }
        public float? Value { get; private set; }
        public float? Max { get; private set; }
        public IEnumerable<SensorValue> Values => _values;
        public Identifier Identifier { get; }
        public IHardware Hardware { get; }

        public void Set(float value)
        {
            Value = value;
            Max = Max.HasValue ? Math.Max(Max.Value, value) : value;
            _values.Add(new SensorValue(value));
        }
    }

    internal abstract class Hardware : IHardware
    {
        protected readonly List<Sensor> SensorList = new List<Sensor>();

        protected Hardware(string name, HardwareType type, string key)
        {
            Name = name;
            HardwareType = type;
            Key = key;
        }

        public string Name { get; }
        public HardwareType HardwareType { get; }
        public string Key { get; }
        public ISensor[] Sensors => SensorList.ToArray();
        public IHardware[] SubHardware => new IHardware[0];
        public IHardware Parent => null;

        public abstract void Update();

        public void Accept(IVisitor visitor) => visitor.VisitHardware(this);

        public void Traverse(IVisitor visitor)
        {
            foreach (var sub in SubHardware)
                sub.Accept(visitor);
            foreach (var sensor in Sensors)
                visitor.VisitSensor(sensor);
        }

        protected Sensor Add(string name, SensorType type, int index)
        {
            var sensor = new Sensor(this, name, type, index);
            SensorList.Add(sensor);
            return sensor;
        }

        internal static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : null;
    }

    /// <summary>Load from /proc/stat; clocks from cpufreq and temperatures from coretemp or a CPU thermal zone, where present.</summary>
    internal class Cpu : Hardware
    {
        private readonly Dictionary<string, Sensor> _loads = new Dictionary<string, Sensor>();
        private readonly Dictionary<string, long[]> _previous = new Dictionary<string, long[]>();
        private readonly List<KeyValuePair<Sensor, string>> _clocks = new List<KeyValuePair<Sensor, string>>();
        private readonly List<KeyValuePair<Sensor, string>> _temperatures = new List<KeyValuePair<Sensor, string>>();

        /// <summary>
        /// The key "cpu/0" gives identifiers such as /cpu/0/load/0, whereas the library's processor
        /// identifiers begin with the vendor, as in /intelcpu/0.
        /// </summary>
        public Cpu() : base(CpuName(), HardwareType.CPU, "cpu/0")
        {
            var cpuLines = File.ReadAllLines("/proc/stat").Where(l => l.StartsWith("cpu")).ToList();
            _loads["cpu"] = Add("CPU Total", SensorType.Load, 0);
            for (int core = 0; core < cpuLines.Count - 1; core++)
                _loads["cpu" + core] = Add("CPU Core #" + (core + 1), SensorType.Load, core + 1);

            for (int core = 0; core < cpuLines.Count - 1; core++)
            {
                string freq = $"/sys/devices/system/cpu/cpu{core}/cpufreq/scaling_cur_freq";
                if (File.Exists(freq))
                    _clocks.Add(new KeyValuePair<Sensor, string>(Add("CPU Core #" + (core + 1), SensorType.Clock, core), freq));
            }

            foreach (string hwmon in Directory.Exists("/sys/class/hwmon") ? Directory.GetDirectories("/sys/class/hwmon") : new string[0])
            {
                if (Read(Path.Combine(hwmon, "name")) != "coretemp")
                    continue;
                foreach (string label in Directory.GetFiles(hwmon, "temp*_label"))
                {
                    string text = Read(label);
                    string name = text.StartsWith("Core ") ? "CPU Core #" + (int.Parse(text.Substring(5), CultureInfo.InvariantCulture) + 1)
                        : text.StartsWith("Package") ? "CPU Package" : null;
                    if (name != null)
                        _temperatures.Add(new KeyValuePair<Sensor, string>(Add(name, SensorType.Temperature, _temperatures.Count), label.Replace("_label", "_input")));
                }
            }
            if (_temperatures.Count == 0 && Directory.Exists("/sys/class/thermal"))
            {
                string zone = Directory.GetDirectories("/sys/class/thermal", "thermal_zone*")
                    .FirstOrDefault(z =>
                    {
                        string type = Read(Path.Combine(z, "type")) ?? "";
                        return type.IndexOf("pkg", StringComparison.OrdinalIgnoreCase) >= 0 || type.IndexOf("cpu", StringComparison.OrdinalIgnoreCase) >= 0;
                    });
                if (zone != null)
                    _temperatures.Add(new KeyValuePair<Sensor, string>(Add("CPU Package", SensorType.Temperature, 0), Path.Combine(zone, "temp")));
            }
        }

        private static string CpuName()
        {
            string model = File.ReadAllLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
            return model != null ? model.Substring(model.IndexOf(':') + 1).Trim() : Environment.ProcessorCount + "-core CPU";
        }

        /// <summary>Busy share of the jiffies counted since the previous update (since boot on the first).</summary>
        public override void Update()
        {
            foreach (string line in File.ReadAllLines("/proc/stat").Where(l => l.StartsWith("cpu")))
            {
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (!_loads.TryGetValue(fields[0], out Sensor sensor))
                    continue;
                long[] ticks = fields.Skip(1).Select(f => long.Parse(f, CultureInfo.InvariantCulture)).ToArray();
                long[] before = _previous.TryGetValue(fields[0], out long[] p) ? p : new long[ticks.Length];
                long total = ticks.Sum() - before.Sum();
                long idle = ticks[3] + ticks[4] - before[3] - before[4];
                _previous[fields[0]] = ticks;
                if (total > 0)
                    sensor.Set(100f * (total - idle) / total);
            }
            foreach (var clock in _clocks)
                clock.Key.Set(float.Parse(Read(clock.Value), CultureInfo.InvariantCulture) / 1000f);
            foreach (var temperature in _temperatures)
                temperature.Key.Set(float.Parse(Read(temperature.Value), CultureInfo.InvariantCulture) / 1000f);
        }
    }

    /// <summary>Load, used and available memory in GB from /proc/meminfo.</summary>
    internal class Ram : Hardware
    {
        private readonly Sensor _load;
        private readonly Sensor _used;
        private readonly Sensor _available;

        public Ram() : base("Generic Memory", HardwareType.RAM, "ram")
        {
            _load = Add("Memory", SensorType.Load, 0);
            _used = Add("Used Memory", SensorType.Data, 0);
            _available = Add("Available Memory", SensorType.Data, 1);
        }

        public override void Update()
        {
            var kilobytes = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(f => f[0], f => float.Parse(f[1], CultureInfo.InvariantCulture));
            float total = kilobytes["MemTotal"];
            float available = kilobytes["MemAvailable"];
            _load.Set(100f * (total - available) / total);
            _used.Set((total - available) / (1024f * 1024f));
            _available.Set(available / (1024f * 1024f));
        }
    }

    /// <summary>One fixed drive; "Used Space" is a load sensor, the percentage of it in use.</summary>
    internal class Drive : Hardware
    {
        private readonly DriveInfo _drive;
        private readonly Sensor _usedSpace;

        public Drive(DriveInfo drive, int index) : base(drive.Name, HardwareType.HDD, "hdd/" + index)
        {
            _drive = drive;
            _usedSpace = Add("Used Space", SensorType.Load, 0);
        }

        public override void Update()
        {
            _usedSpace.Set(100f - 100f * _drive.TotalFreeSpace / _drive.TotalSize);
        }
    }

    public class Computer : IComputer
    {
        private bool _open;
        private readonly Dictionary<HardwareType, IHardware[]> _groups = new Dictionary<HardwareType, IHardware[]>();

        public bool MainboardEnabled { get; set; }
        public bool CPUEnabled { get; set; }
        public bool RAMEnabled { get; set; }
        public bool GPUEnabled { get; set; }
        public bool FanControllerEnabled { get; set; }
        public bool HDDEnabled { get; set; }
        public bool NICEnabled { get; set; }

        /// <summary>The enabled groups' hardware, while the computer is open; a group may be enabled before or after Open.</summary>
        public IHardware[] Hardware
        {
            get
            {
                // Hardware is built on the first read while open and kept until Close, so the
                // constructors read /proc and /sys at that point. The library instead creates each
                // enabled group in Open, or when a group is enabled while open.
                if (!_open)
                    return new IHardware[0];
                var hardware = new List<IHardware>();
                if (CPUEnabled)
                    hardware.AddRange(Group(HardwareType.CPU, () => new IHardware[] { new Cpu() }));
                if (RAMEnabled)
                    hardware.AddRange(Group(HardwareType.RAM, () => new IHardware[] { new Ram() }));
                if (HDDEnabled)
                    hardware.AddRange(Group(HardwareType.HDD, () => DriveInfo.GetDrives()
                        .Where(d => d.DriveType == DriveType.Fixed && d.IsReady && d.TotalSize > 0)
                        .Select((d, i) => (IHardware)new Drive(d, i)).ToArray()));
                return hardware.ToArray();
            }
        }

        public void Open()
        {
            _open = true;
        }

        public void Close()
        {
            _open = false;
            _groups.Clear();
        }

        public void Accept(IVisitor visitor) => visitor.VisitComputer(this);

        public void Traverse(IVisitor visitor)
        {
            foreach (var hardware in Hardware)
                hardware.Accept(visitor);
        }

        /// <summary>Each hardware item with its sensors and their current, maximum and past values.</summary>
        public string GetReport()
        {
            // The layout is this stub's own, with one line per hardware item and per sensor,
            // including its whole value history; it is not the library's report format.
            var report = new StringBuilder();
            foreach (var hardware in Hardware)
            {
                report.AppendLine($"{hardware.HardwareType}: {hardware.Name}");
                foreach (var sensor in hardware.Sensors)
                    report.AppendLine($"  {sensor.Identifier} {sensor.Name} ({sensor.SensorType}): value {Format(sensor.Value)}, max {Format(sensor.Max)}, values [{string.Join(", ", sensor.Values.Select(v => Format(v.Value)))}]");
            }
            return report.ToString();
        }

        private static string Format(float? value) => value?.ToString("0.##", CultureInfo.InvariantCulture) ?? "-";

        private IHardware[] Group(HardwareType type, Func<IHardware[]> create)
        {
            if (!_groups.TryGetValue(type, out IHardware[] group))
                _groups[type] = group = create();
            return group;
        }
    }
}
