/*
 * Wraps the hardware readers in one client that polls them on a timer and pushes each snapshot,
 * with fan speeds from FanControl, to a single registered callback. Construction opens an
 * OpenHardwareMonitor Computer and builds the readers in a background task. Subscribing waits for
 * that task, creates or re-enables a System.Timers.Timer, and each tick gathers all seven readings
 * concurrently into a SystemMonitorData. Each reader wrapper caches its last successful result in
 * a field and returns that cache when a read throws, so a failed read repeats the previous value,
 * or null before any success.
 */
using Infrastructure.Logging;
using OpenHardwareMonitor.Hardware;
using PerformanceTuningLibrary;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Management;
using System.Timers;
using System.Threading.Tasks;
using SystemMonitorLibrary.Hardware;
using SystemMonitorLibrary.Hardware.Memory;
using SystemMonitorLibrary.Hardware.Battery;
using SystemMonitorLibrary.Hardware.GPU;
using SystemMonitorLibrary.Hardware.Processor;
using SystemMonitorLibrary.Hardware.Storage;
using SystemMonitorLibrary.Hardware.SystemInformation;

namespace SystemMonitorLibrary.Client
{
    public class SystemMonitorLibraryClient
    {
        /// <summary>
        /// The readers stay null until the setup task runs. A public Get...Async call made earlier
        /// hits a NullReferenceException inside its try, which is logged and answered with the
        /// still-null cache.
        /// </summary>
        private SystemInformation _system = null;
        private Battery _battery = null;
        private Processor _processor = null;
        private Gpu _gpu = null;
        private Memory _memory = null;
        private Storage _storage = null;
        /// <summary>
        /// Failure counters for the two GPU reads. Three consecutive exceptions stop the reader
        /// from being called; see GetIntegratedGpuInformationAsync for when calls resume.
        /// </summary>
        private int iGPUCounter = 0;
        private int dGPUCounter = 0;
        /// <summary>
        /// 2000 ms, used when the config setting is missing, unparsable or not positive.
        /// </summary>
        private static readonly int DEFAULT_MONITOR_UPDATE_INTERVAL = (int)TimeSpan.FromSeconds(2).TotalMilliseconds;

        // SYSTEM MONITOR DATA CALLBACKS
        public delegate void SystemMonitorDataCallback(List<FanSpeed> FanData, SystemMonitorData SystemData);

        /// <summary>
        /// Last successful results, shared across ticks and returned as fallbacks when a read
        /// throws.
        /// </summary>
        private Dictionary<string, string> _systemInformation;
        private Dictionary<string, string> _batteryInformation;
        private Dictionary<string, string> _processorInformation;
        private Dictionary<string, string> _integratedGpuInformation;
        private Dictionary<string, string> _discreteGpuInformation;
        private Dictionary<string, string> _memoryInformation;
        private List<Dictionary<string, string>> _storageInformation;

        private readonly NssServiceLogger _logger;
        private Timer _timer;
        private int _timerInterval;
        /// <summary>
        /// Completes once the readers and _timerInterval are set; SetTimer waits on it before it
        /// reads the interval.
        /// </summary>
        private readonly Task _setup;
        private const string SYSTEM_MONITOR_INTERVAL_CONFIG_KEY = "SystemMonitorInterval";

        /// <summary>
        /// Public field, so callers can also replace it directly. The tick reads it only when
        /// invoking, so a null value drops that snapshot.
        /// </summary>
        public SystemMonitorDataCallback UpdateDataCallback;

        /// <summary>
        /// The Computer is opened synchronously, but the readers and the interval are built in a
        /// background task. The constructor can therefore return before they exist; the first
        /// subscribe waits for them.
        /// </summary>
        public SystemMonitorLibraryClient(NssServiceLogger logger)
        {
            _logger = logger;

            // All six hardware groups are enabled; Processor, Gpu and Memory receive this
            // Computer.
            var computer = new Computer
            {
                GPUEnabled = true,
                CPUEnabled = true,
                RAMEnabled = true,
                HDDEnabled = true,
                MainboardEnabled = true,
                FanControllerEnabled = true
            };

            // Open is called on the constructor's thread, before the setup task enumerates
            // computer.Hardware.
            computer.Open();

            _setup = Task.Run(() =>
            {
                // Primes every hardware item with one Update; the readers update their own items
                // again on each read.
                foreach (var hardwareItem in computer.Hardware)
                {
                    hardwareItem.Update();
                }

                _system = new SystemInformation();
                _battery = new Battery();
                _processor = new Processor(computer);
                _gpu = new Gpu(computer);
                _memory = new Memory(computer);
                _storage = new Storage();
                // -1 remains when the key is absent, and TryParse sets 0 on bad text; both fail
                // the > 0 test. The setting is in seconds: 5 becomes 5000 ms, while 0 or "abc"
                // gives the 2000 ms default.
                int timerInterval = -1;
                if (ConfigurationManager.AppSettings[SYSTEM_MONITOR_INTERVAL_CONFIG_KEY] != null)
                {
                    Int32.TryParse(ConfigurationManager.AppSettings[SYSTEM_MONITOR_INTERVAL_CONFIG_KEY], out timerInterval);
                }
                _timerInterval = (timerInterval > 0) ? (int)TimeSpan.FromSeconds(timerInterval).TotalMilliseconds : DEFAULT_MONITOR_UPDATE_INTERVAL;
            });
            // Runs one read after setup, whether or not setup succeeded. The returned data is not
            // used, but the wrappers fill their cache fields.
            _setup.ContinueWith(async (setup) =>
            {
                return await GetDataAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Only one callback is held, so subscribing replaces any earlier one. Subscribe true with
        /// a null NewCallback starts the timer with no receiver.
        /// </summary>
        public void Subscribe(bool Subscribe, SystemMonitorDataCallback NewCallback = null)
        {
            if (Subscribe)
            {
                this.UpdateDataCallback = NewCallback;
                // SetTimer can block this caller until the setup task finishes.
                SetTimer();
            }
            else
            {
                // A tick already in flight that reaches its invoke after this line delivers
                // nothing.
                this.UpdateDataCallback = null;
                if (_timer != null)
                {
                    // The timer is disabled, not disposed, so a later subscribe re-enables the
                    // same instance with its original interval.
                    _timer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The timer is created once, after the setup, and takes _timerInterval at that moment.
        /// Later subscribes only re-enable it.
        /// </summary>
        private void SetTimer()
        {
            if (_timer == null)
            {
                // If setup faulted, Wait rethrows that failure to the subscriber as an
                // AggregateException.
                _setup.Wait();
                _timer = new Timer
                {
                    Interval = _timerInterval,
                    AutoReset = true
                };
                // The handler is attached only inside the null check, so repeated subscribes never
                // add it twice.
                _timer.Elapsed += MonitorTimer_Tick;
            }
            _timer.Enabled = true;
        }

        /// <summary>
        /// Each tick reads on its own task so the timer thread is not held; a failed tick is logged.
        /// Reads can overlap when one takes longer than the interval.
        /// </summary>
        private void MonitorTimer_Tick(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                var data = await GetDataAsync().ConfigureAwait(false);
                // Fan speeds are read after the hardware snapshot completes, not at the same
                // instant.
                var fanData = GetFanData();
                UpdateDataCallback?.Invoke(fanData, data);
            }).ContinueWith(tick => _logger.Log(tick.Exception.InnerException.Message, LogEventId.UnexpectedError, EventLogEntryType.Error), TaskContinuationOptions.OnlyOnFaulted);
        }

        private List<FanSpeed> GetFanData()
        {
            return FanControl.GetFanSpeed();
        }

        /// <summary>
        /// Starts all seven reads before awaiting any, so they run in parallel on the thread pool;
        /// the loop below then takes them in completion order.
        /// </summary>
        private async Task<SystemMonitorData> GetDataAsync()
        {
            var systemInformationTask = GetSystemInformationAsync();
            var batteryInformationTask = GetBatteryInformationAsync();
            var processorInformationTask = GetProcessorInformationAsync();
            var integratedGpuInformationTask = GetIntegratedGpuInformationAsync();
            var discreteGpuInformationTask = GetDiscreteGpuInformationAsync();
            var memoryInformationTask = GetMemoryInformationAsync();
            var storageInformationTask = GetStorageInformationAsync();

            List<Task> tasks = new List<Task>
            {
                systemInformationTask,
                batteryInformationTask,
                processorInformationTask,
                integratedGpuInformationTask,
                discreteGpuInformationTask,
                memoryInformationTask,
                storageInformationTask
            };

            SystemMonitorData Data = new SystemMonitorData();
            // Each pass removes the finished task, so the loop ends after seven passes. The
            // wrappers catch exceptions inside their own tasks, so .Result returns a value here; a
            // null result leaves that property of Data at its default.
            while (tasks.Count > 0)
            {
                Task t = await Task.WhenAny(tasks).ConfigureAwait(false);
                if (t == systemInformationTask && systemInformationTask.Result != null)
                {
                    Data.SystemInformation = systemInformationTask.Result;
                }
                else if (t == batteryInformationTask && batteryInformationTask.Result != null)
                {
                    Data.BatteryInformation = batteryInformationTask.Result;
                }
                else if (t == processorInformationTask && processorInformationTask.Result != null)
                {
                    Data.ProcessorInformation = processorInformationTask.Result;
                }
                else if (t == integratedGpuInformationTask && integratedGpuInformationTask.Result != null)
                {
                    Data.IntegratedGpuInformation = integratedGpuInformationTask.Result;
                }
                else if (t == discreteGpuInformationTask && discreteGpuInformationTask.Result != null)
                {
                    Data.DiscreteGpuInformation = discreteGpuInformationTask.Result;
                }
                else if (t == memoryInformationTask && memoryInformationTask.Result != null)
                {
                    Data.MemoryInformation = memoryInformationTask.Result;
                }
                else if (t == storageInformationTask && storageInformationTask.Result != null)
                {
                    // The list is copied, but the drive dictionaries inside it are the same
                    // objects the cache holds.
                    Data.StorageInformation = new List<Dictionary<string, string>>();
                    foreach(Dictionary<string, string> storage in storageInformationTask.Result)
                    {
                        Data.StorageInformation.Add(storage);
                    }
                }
                tasks.Remove(t);
            }

            return Data;
        }

        /// <summary>
        /// Every wrapper follows this pattern: the reader runs on a pool thread, a success replaces
        /// the cache field, and an exception is logged by its message and answered with the
        /// previous cache.
        /// </summary>
        public async Task<Dictionary<string, string>> GetSystemInformationAsync()
        {
            return await Task.Run(() =>
           {
               try
               {
                   _systemInformation = _system.GetSystemInformation();
                   return _systemInformation;
               }
               catch (Exception e)
               {
                   _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                   return _systemInformation;
               }
           }).ConfigureAwait(false);
        }

        public async Task<Dictionary<string, string>> GetBatteryInformationAsync()
        {
            return await Task.Run(() =>
          {
              try
              {
                  _batteryInformation = _battery.GetBatteryInformation();
                  return _batteryInformation;
              }
              catch (Exception e)
              {
                  _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                  return _batteryInformation;
              }
          }).ConfigureAwait(false);
        }

        public async Task<Dictionary<string, string>> GetProcessorInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    _processorInformation = _processor.GetProcessorInformation();
                    return _processorInformation;
                }
                catch (Exception e)
                {
                    _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                    return _processorInformation;
                }
            }).ConfigureAwait(false);
        }

        public async Task<Dictionary<string, string>> GetIntegratedGpuInformationAsync()
        {
            return await Task.Run(() =>
           {
               try
               {
                   // Trace: three failures raise the counter to 3 and calls stop. If a cached
                   // value exists, the next tick skips the call, resets the counter to 0 and
                   // returns the cache, and the tick after that calls again. With no cache the
                   // counter stays at 3, and the reader is never called again.
                   if (iGPUCounter < 3)
                   {
                       _integratedGpuInformation = _gpu.GetIntegratedGpuInformation();
                   }
                   if (_integratedGpuInformation != null)
                   {
                       iGPUCounter = 0;
                   }
                   return _integratedGpuInformation;
               }
               catch (Exception e)
               {
                   _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                   // Interlocked because overlapping ticks can fail at the same time; the reset
                   // above is a plain write.
                   System.Threading.Interlocked.Increment(ref iGPUCounter);
                   return _integratedGpuInformation;
               }
           }).ConfigureAwait(false);
        }

        public async Task<Dictionary<string, string>> GetDiscreteGpuInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Same three-failure gate as the integrated GPU, with its own counter.
                    if (dGPUCounter <3)
                    {
                        _discreteGpuInformation = _gpu.GetDiscreteGpuInformation();
                    }
                    if (_discreteGpuInformation != null)
                    {
                        dGPUCounter = 0;
                    }
                    return _discreteGpuInformation;
                }
                catch (Exception e)
                {
                    _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                    System.Threading.Interlocked.Increment(ref dGPUCounter);
                    return _discreteGpuInformation;
                }
            }).ConfigureAwait(false);
        }

        public async Task<Dictionary<string, string>> GetMemoryInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    _memoryInformation = _memory.GetMemoryInformation();
                    return _memoryInformation;
                }
                catch(Exception e)
                {
                    _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                    return _memoryInformation;
                }
            }).ConfigureAwait(false);
        }

        public async Task<List<Dictionary<string, string>>> GetStorageInformationAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Storage holds no Computer and runs both WMI queries afresh on every call.
                    _storageInformation = _storage.GetStorageInformation();
                    return _storageInformation;
                }
                catch (Exception e)
                {
                    _logger.Log(e.Message, LogEventId.UnexpectedError, EventLogEntryType.Error);
                    return _storageInformation;
                }
            }).ConfigureAwait(false);
        }
    }
}
