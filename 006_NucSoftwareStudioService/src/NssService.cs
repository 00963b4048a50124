/*
 * Windows service host for the LED, system monitor and performance tuning features. OnStart builds
 * each manager on a background task so that OnStart returns to the service control manager at
 * once. The managers open their WCF endpoints in their constructors and stay in fields for the
 * life of the service. OnStop only writes a log line.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Infrastructure.Logging;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.PerformanceTuning.Models;
using NucSoftwareStudioService.SystemMonitor.Models;
using System.ComponentModel;
using System.ServiceProcess;

namespace NucSoftwareStudioService
{
    internal class NssService : ServiceBase
    {
        #region Member Variables
        private ServiceLedManager _ledManager = null;
        private ServiceAppSettingsManager _appSettingsManager = null;
        private SystemMonitorManager _sysMonitor = null;
        private PerformanceTuningManager _sysPerformance = null;
        private NssServiceLogger _logger = null;
        #endregion

        #region Constructors and Destructors
        public NssService()
        {
            // Turns off ServiceBase's own event log entries for start and stop; this class logs
            // through NssServiceLogger instead.
            AutoLog = false;
            _logger = new NssServiceLogger();

            InitializeComponent();
        }
        #endregion

        #region Method Overrides
        protected override void OnStart(string[] args)
        {
            // If any constructor throws, the managers after it are not built, and the
            // OnlyOnFaulted continuation logs the inner exception's message. The service keeps
            // running with whatever managers were created.
            Task.Run(() =>
            {
                _logger.Log("---------------- Starting NSS Service ----------------", LogEventId.ProcessEventInfo, EventLogEntryType.Information);
                // Settings are read first because the LED manager is built from their
                // SupportedFeatures.
                _appSettingsManager = new ServiceAppSettingsManager(_logger);
                _ledManager = new ServiceLedManager(_logger, _appSettingsManager.SupportedFeatures);
                _sysMonitor = new SystemMonitorManager(_logger);
                _sysPerformance = new PerformanceTuningManager(_logger);
            }).ContinueWith(start => _logger.Log(start.Exception.InnerException.Message, LogEventId.UnexpectedError, EventLogEntryType.Error), TaskContinuationOptions.OnlyOnFaulted);
        }
        protected override void OnStop()
        {
            _logger.Log("---------------- Stopping NSS Service ----------------", LogEventId.ProcessEventInfo, EventLogEntryType.Information);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Components
        private System.ComponentModel.IContainer components = null;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "NssService";
        }

        #endregion
    }
}
