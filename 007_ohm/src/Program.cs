/*
 * Reads hardware sensors through the OpenHardwareMonitor library and writes them out as one JSON
 * document. HardwareDataCollection is a visitor: the computer walks its hardware tree, each
 * hardware node is refreshed, and every sensor becomes a HardwareDataItem filed into the
 * OutPutRecList record for its hardware type. Main scans once, serialises the visitor itself and
 * sends the text either to a named pipe or to a file, as the first argument selects.
 */
using OpenHardwareMonitor.Hardware;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace ohm
{
    class Program
    {
        /// <summary>
        /// One sensor reading plus where it sits in the hardware tree; the public fields are what
        /// the JSON serialiser writes.
        /// </summary>
        public class HardwareDataItem
        {
            public string hwname;
            public string hwtype;
            public string id;
            public string identifier;
            public float  value;
            public List<string> parents;
            public List<float> values;
        }

        public class OutPutRec
        {
            public List<HardwareDataItem> Items { get; set; } = new List<HardwareDataItem>();
        }
        public class MainboardOutPutRec : OutPutRec
        {
        }
        public class SuperIOOutPutRec : OutPutRec
        {
        }
        public class CPUOutPutRec : OutPutRec
        {
        }
        public class RAMOutPutRec : OutPutRec
        {
        }
        public class GpuNvidiaOutPutRec : OutPutRec
        {
        }
        public class GpuAtiOutPutRec : OutPutRec
        {
        }
        public class TBalancerOutPutRec : OutPutRec
        {
        }
        public class HeatmasterOutPutRec : OutPutRec
        {
        }
        public class HDDOutPutRec : OutPutRec
        {
        }
        public class NICOutPutRec : OutPutRec
        {
        }
        public class AquacomputerOutPutRec : OutPutRec
        {
        }
        /// <summary>
        /// TimeStamp takes the local time when the list is built, which is before the scan starts.
        /// </summary>
        public class ReportData
        {
            public string Report = "";
            public DateTime TimeStamp = DateTime.Now;
        }
        public class OutPutRecList
        {
            public string NameTag = "КрасныйМонитор";
            // hardware
            public MainboardOutPutRec Mainboard { get; set; } = new MainboardOutPutRec();
            public SuperIOOutPutRec SuperIO { get; set; } = new SuperIOOutPutRec();
            public CPUOutPutRec CPU { get; set; } = new CPUOutPutRec();
            public RAMOutPutRec RAM { get; set; } = new RAMOutPutRec();
            public GpuNvidiaOutPutRec GpuNvidia { get; set; } = new GpuNvidiaOutPutRec();
            public GpuAtiOutPutRec GpuAti { get; set; } = new GpuAtiOutPutRec();
            public TBalancerOutPutRec TBalancer { get; set; } = new TBalancerOutPutRec();
            public HeatmasterOutPutRec Heatmaster { get; set; } = new HeatmasterOutPutRec();
            public HDDOutPutRec HDD { get; set; } = new HDDOutPutRec();
            public NICOutPutRec NIC { get; set; } = new NICOutPutRec();
            public AquacomputerOutPutRec Aquacomputer { get; set; } = new AquacomputerOutPutRec();

            /// <summary>
            /// Maps each hardware type to the record object that is also exposed by its own
            /// property, so VisitSensor can file items without a switch; both views share the same
            /// list instances.
            /// </summary>
            public Dictionary<HardwareType, OutPutRec> ListPointer { get; } = new Dictionary<HardwareType, OutPutRec>();

            public ReportData reportData = new ReportData();

            public OutPutRecList()
            {
                ListPointer.Add(HardwareType.Mainboard,   Mainboard);
                ListPointer.Add(HardwareType.SuperIO,     SuperIO);
                ListPointer.Add(HardwareType.CPU,         CPU);
                ListPointer.Add(HardwareType.RAM,         RAM);
                ListPointer.Add(HardwareType.GpuNvidia,   GpuNvidia);
                ListPointer.Add(HardwareType.GpuAti,      GpuAti);
                ListPointer.Add(HardwareType.TBalancer,   TBalancer);
                ListPointer.Add(HardwareType.Heatmaster,  Heatmaster);
                ListPointer.Add(HardwareType.HDD,         HDD);
                ListPointer.Add(HardwareType.NIC,         NIC);
                ListPointer.Add(HardwareType.Aquacomputer,Aquacomputer);
            }
        }

        public class HardwareDataCollection : IVisitor
        {
            public OutPutRecList OutPutList {get; set;} = new OutPutRecList();

            public void VisitComputer(IComputer computer)
            {
                computer.Traverse(this);
            }

            /// <summary>
            /// Update runs before Traverse, so every sensor of this hardware, and of its
            /// sub-hardware, is read after a fresh refresh.
            /// </summary>
            public void VisitHardware(IHardware hardware)
            {
                hardware.Update();
                hardware.Traverse(this);
            }

            public void VisitSensor(ISensor sensor)
            {
                // For hardware "Board", sensor "Fan #1" of type Fan, id becomes "Board Fan #1
                // (Fan)". A sensor with no current value is stored as 0.
                var item = new HardwareDataItem
                {
                    hwname = sensor.Hardware.Name,
                    hwtype = sensor.Hardware.HardwareType.ToString(),
                    id = $"{sensor.Hardware.Name} {sensor.Name} ({sensor.SensorType.ToString()})",
                    identifier = sensor.Identifier.ToString(),
                    value = sensor.Value.HasValue ? sensor.Value.Value : 0,
                    parents = GetHardwarePath(sensor.Hardware),
                    values = GetValues(sensor.Values)
                };

                // Every sensor's hardware type must have an entry in ListPointer, otherwise the
                // dictionary indexer throws and the scan stops.
                var rec = OutPutList.ListPointer[sensor.Hardware.HardwareType];

                rec.Items.Add(item);
            }

            private List<float> GetValues(IEnumerable<SensorValue> values)
            {
                var output = new List<float>();

                foreach(var val in values)
                {
                    output.Add(val.Value);
                }

                return output;
            }

            /// <summary>
            /// Walks upward from the sensor's own hardware to the root, so the list runs child
            /// first: a chip "Fan chip" under "Board" gives ["Fan chip", "Board"].
            /// </summary>
            private List<string> GetHardwarePath(IHardware hardware)
            {
                var output = new List<string>();

                while(hardware != null)
                {
                    output.Add(hardware.Name);
                    hardware = hardware.Parent;
                }

                return output;
            }

            public void VisitParameter(IParameter parameter)
            { }

            public static string OutputHardwareData()
            {
                var collection = new HardwareDataCollection();
                // Open is called before the Enabled flags are set; the flags decide which hardware
                // groups take part in the walk below.
                var computer   = new Computer();

                computer.Open();
                computer.CPUEnabled         = true;
                computer.FanControllerEnabled = true;
                computer.GPUEnabled       = true;
                computer.HDDEnabled       = true;
                computer.MainboardEnabled = true;
                computer.RAMEnabled       = true;
                computer.NICEnabled       = true;

                computer.Accept(collection);

                // The text report is taken after the walk and before Close, while the hardware is
                // still open.
                collection.OutPutList.reportData.Report = computer.GetReport();

                computer.Close();

                // Escapes HTML-sensitive characters in strings and indents the output; the whole
                // visitor is serialised, so the JSON root holds the OutPutList property.
                var jsonSettings = new JsonSerializerSettings()
                {
                    StringEscapeHandling = StringEscapeHandling.EscapeHtml,
                    Formatting = Formatting.Indented
                };

                return JsonConvert.SerializeObject(collection, jsonSettings);
            }

            /// <summary>
            /// Expects exactly two arguments: a mode, "PIPE" or "FILE", and a pipe name or file
            /// path. Any other count does nothing.
            /// </summary>
            static void Main(string[] args)
            {
                if (args.Length == 2)
                {
                    // The hardware scan runs before the mode is checked, so an unknown mode still
                    // scans and then writes nothing.
                    var output = OutputHardwareData();

                    if (args[0] == "PIPE")
                    {
                        // Connects to a pipe on the local machine only; Anonymous level keeps the
                        // server from impersonating this process. Connect has no timeout and waits
                        // until a server offers the pipe.
                        var sender = new NamedPipeClientStream(".", args[1], PipeDirection.Out, PipeOptions.None,
                            TokenImpersonationLevel.Anonymous);

                        sender.Connect();

                        var w = new StreamWriter(sender);

                        // WriteLine ends the JSON with a newline, and Flush pushes the buffered
                        // text into the pipe before it is closed.
                        w.WriteLine(output);
                        w.Flush();

                        sender.Close();
                    }

                    if (args[0] == "FILE")
                    {
                        // FileMode.Create makes a new file or truncates an existing one, so each
                        // run replaces the previous output.
                        var fs = new FileStream(args[1], FileMode.Create);

                        // Encoding.UTF8.GetBytes adds no byte order mark, so the file holds only
                        // the JSON text.
                        byte[] data = System.Text.Encoding.UTF8.GetBytes(output);

                        fs.Write(data, 0, data.Length);
                        fs.Flush();
                        fs.Close();
                    }
                }
            }
        }
    }
}
