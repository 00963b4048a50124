/*
 * Reads hardware sensors through OpenHardwareMonitor and shows CPU, GPU, RAM and disk names,
 * temperatures and usage in Unity UI texts and fill images, plus the current date and time. Start
 * opens the shared Computer, enables its hardware groups and does a first read; Update then
 * re-reads every RefreshTime seconds and also refreshes the clock texts. Each read first runs
 * UpdateVisitor over the Computer so that sensor values are current, then walks the top-level
 * hardware list and matches sensors by name and type. The CPU package temperature also decides
 * which one of three GameObjects is active. OnDestroy closes the Computer that Start opened.
 */
using System;
using System.Windows.Forms;
using OpenHardwareMonitor.Hardware;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hardware = OpenHardwareMonitor.Hardware;


public class HardwearInfoTools : MonoBehaviour
{
    public Text TIME_TEXT;
    public Text DATE_TEXT;

    public Text CPU_NAME;
    public Text GPU_NAME;
    public Text HDD_NAME;

    public Text CPU_TEMP;
    public Text GPU_TEMP;
    public Text HDD_TEMP;

    public Text CPU_USED_P;
    public Text GPU_USED_P;

    public Text RAM_USED;
    public Text RAM_AVA;
    public Text RAM_USED_P;

    public Text HDD_TEMP_P;

    public Image CPU_SILDER;
    public Image GPU_SILDER;
    public Image RAM_SILDER;
    public Image HDD_SILDER;

    public GameObject BiJiNi;
    public GameObject TankTop;
    public GameObject Optimized;

    private long dtFrom;

    /// <summary>
    /// Shared by Start, GetInfo and OnDestroy; it must be opened before GetInfo reads it and closed
    /// once the component is destroyed.
    /// </summary>
    private Computer computer = new Computer();
    /// <summary>
    /// Seconds between sensor reads, copied into the m_RefreshTime countdown after each read.
    /// </summary>
    public float RefreshTime = 5;
    /// <summary>
    /// Countdown in seconds until the next read; starting at 5 means the first periodic read comes
    /// about five seconds after Start's initial read.
    /// </summary>
    private float m_RefreshTime = 5;

    private void Start()
    {
        computer.Open();
        computer.CPUEnabled = true; 
        computer.FanControllerEnabled = true;
        computer.GPUEnabled = true;
        computer.RAMEnabled = true;
        computer.HDDEnabled = true;
        computer.MainboardEnabled = true;
        // Fills the UI right away so the texts are not empty until the first timed refresh.
        GetInfo();
        DATE_TEXT.text = System.DateTime.Now.ToString("D");
        TIME_TEXT.text = System.DateTime.Now.ToString("T");
    }

    /// <summary>
    /// 读取CPU、GPU、内存、硬盘温度
    /// </summary>
    public void GetInfo()
    {
        // Accepting the visitor calls Update on every hardware item and its sub-hardware; without
        // it, the sensor values below would not be refreshed.
        UpdateVisitor updateVisitor = new UpdateVisitor();
        computer.Accept(updateVisitor);
        for (int i = 0; i < computer.Hardware.Length; i++)
        {
            if (computer.Hardware[i].HardwareType == HardwareType.CPU)
            {
                // The name is only written when it differs, so an unchanged name does not reassign
                // the text on every read; if several items of one type exist, the last one in the
                // list wins.
                if (CPU_NAME.text != computer.Hardware[i].Name)
                {
                    CPU_NAME.text = computer.Hardware[i].Name;
                }
                for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                {
                    if (computer.Hardware[i].Sensors[j].Name.Equals("CPU Package") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Temperature)
                    {
                        // A null reading counts as 0, and the cast truncates, so 80.9 becomes 80.
                        int cpuTemp = computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value;
                        CPU_TEMP.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "°C";
                        // Exactly one of the three objects is left active: above 80 selects
                        // BiJiNi, 51 to 80 selects TankTop, and 50 or below (including a null
                        // reading) selects Optimized; for example 80 gives TankTop and 81 gives
                        // BiJiNi.
                        if (cpuTemp > 80)
                        {
                            BiJiNi.SetActive(true);
                            TankTop.SetActive(false);
                            Optimized.SetActive(false);
                        }
                        else if (cpuTemp > 50)
                        {
                            BiJiNi.SetActive(false);
                            TankTop.SetActive(true);
                            Optimized.SetActive(false);
                        }
                        else
                        {
                            BiJiNi.SetActive(false);
                            TankTop.SetActive(false);
                            Optimized.SetActive(true);
                        }
                    }
                    if (computer.Hardware[i].Sensors[j].Name.Equals("CPU Total") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                    {
                        CPU_USED_P.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "%";
                        // The load is a percentage, while fillAmount takes 0 to 1, so a 45% load
                        // becomes 0.45.
                        CPU_SILDER.fillAmount = computer.Hardware[i].Sensors[j].Value == null ? 0 : computer.Hardware[i].Sensors[j].Value.Value / 100;
                    }
                }
            }

            // ATI and Nvidia cards are handled alike; the GPU Core sensor name is checked twice,
            // once with the temperature type and once with the load type.
            if (computer.Hardware[i].HardwareType == HardwareType.GpuAti || computer.Hardware[i].HardwareType == HardwareType.GpuNvidia)
            {
                if (GPU_NAME.text != computer.Hardware[i].Name)
                {
                    GPU_NAME.text = computer.Hardware[i].Name;
                }
                for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                {
                    if (computer.Hardware[i].Sensors[j].Name.Equals("GPU Core") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Temperature)
                    {
                        GPU_TEMP.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "°C";
                    }
                    if (computer.Hardware[i].Sensors[j].Name.Equals("GPU Core") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                    {
                        GPU_USED_P.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "%";
                        GPU_SILDER.fillAmount = computer.Hardware[i].Sensors[j].Value == null ? 0 : computer.Hardware[i].Sensors[j].Value.Value / 100;
                    }
                }
            }

            if (computer.Hardware[i].HardwareType == HardwareType.RAM)
            {
                for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                {

                    if (computer.Hardware[i].Sensors[j].Name.Equals("Memory") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                    {
                        RAM_USED_P.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "%";
                        RAM_SILDER.fillAmount = computer.Hardware[i].Sensors[j].Value == null ? 0 : computer.Hardware[i].Sensors[j].Value.Value / 100;
                    }

                    if (computer.Hardware[i].Sensors[j].Name.Equals("Used Memory") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Data)
                    {
                        if (computer.Hardware[i].Sensors[j].Value == null)
                        {
                            RAM_USED.text = "0 G";
                        }
                        else
                        {
                            // F2 keeps two decimals, so 7.456 is shown as "7.46 G".
                            RAM_USED.text = computer.Hardware[i].Sensors[j].Value.Value.ToString("F2") + " G";
                        }
                    }
                    if (computer.Hardware[i].Sensors[j].Name.Equals("Available Memory") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Data)
                    {
                        if (computer.Hardware[i].Sensors[j].Value == null)
                        {
                            RAM_AVA.text = "0 G";
                        }
                        else
                        {
                            RAM_AVA.text = computer.Hardware[i].Sensors[j].Value.Value.ToString("F2") + " G";
                        }
                    }
                }
            }

            if (computer.Hardware[i].HardwareType == HardwareType.HDD)
            {
                if (HDD_NAME.text != computer.Hardware[i].Name)
                {
                    HDD_NAME.text = computer.Hardware[i].Name;
                }
                for (int j = 0; j < computer.Hardware[i].Sensors.Length; j++)
                {
                    if (computer.Hardware[i].Sensors[j].Name.Equals("Temperature") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Temperature)
                    {
                        HDD_TEMP.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "°C";
                    }
                    // The disk's used-space load is written into HDD_TEMP_P as a percentage, and
                    // HDD_SILDER is filled to the matching 0 to 1 fraction.
                    if (computer.Hardware[i].Sensors[j].Name.Equals("Used Space") && computer.Hardware[i].Sensors[j].SensorType == SensorType.Load)
                    {
                        HDD_TEMP_P.text = (computer.Hardware[i].Sensors[j].Value == null ? 0 : (int)computer.Hardware[i].Sensors[j].Value.Value) + "%";
                        HDD_SILDER.fillAmount = computer.Hardware[i].Sensors[j].Value == null ? 0 : computer.Hardware[i].Sensors[j].Value.Value / 100;
                    }
                }  
            }
        }
    }

    private void Update()
    {
        // The decrement and the check run on separate frames, so the read happens on the first
        // frame after the countdown reaches zero or below; at 60 frames per second a RefreshTime
        // of 5 is about 300 frames.
        if (m_RefreshTime <= 0)
        {
            GetInfo();
            m_RefreshTime = RefreshTime;
        }
        else
            m_RefreshTime -= Time.deltaTime;


        // DateTime ticks are 100-nanosecond units, so 10000000 ticks equals one second since
        // dtFrom.
        if (System.DateTime.Now.Ticks - dtFrom > 10000000)
        {
            DATE_TEXT.text = System.DateTime.Now.ToString("D");
            TIME_TEXT.text = System.DateTime.Now.ToString("T");
        }
    }

    private void OnDestroy()
    {
        // Releases the sensor access opened in Start.
        computer.Close();
    }

    /// <summary>
    /// 更新传感器信息
    /// </summary>
    public class UpdateVisitor : IVisitor
    {
        public void VisitComputer(IComputer computer)
        {
            computer.Traverse(this);
        }
        public void VisitHardware(IHardware hardware)
        {
            hardware.Update();
            foreach (IHardware subHardware in hardware.SubHardware)
                subHardware.Accept(this);
        }
        public void VisitSensor(ISensor sensor) { }
        public void VisitParameter(IParameter parameter) { }
    }

}
