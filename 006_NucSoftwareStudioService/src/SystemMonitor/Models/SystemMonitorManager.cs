/*
 * Connects the system monitor client to WCF subscribers. It creates a SystemMonitorLibraryClient,
 * gives SystemMonitorService a delegate back into this class, and opens a host for that service at
 * a fixed local HTTP address. When a client calls Subscribe, the delegate runs inside that WCF
 * operation. The callback channel read from the current operation context therefore belongs to the
 * calling client, and it is handed to the monitor client.
 */
using Infrastructure.Logging;
using System;
using System.Diagnostics;
using System.ServiceModel;
using NucSoftwareStudioService.SystemMonitor.Services;
using SystemMonitorLibrary.Client;

namespace NucSoftwareStudioService.SystemMonitor.Models
{
    public class SystemMonitorManager
    {
        #region Member Variables
        public NssServiceLogger _logger;
        private SystemMonitorLibraryClient _monitor;
        private readonly SystemMonitorService _systemMonitorService;
        private ServiceHost _wcfSystemMonitorServiceHost;
        #endregion

        #region Constructors
        public SystemMonitorManager(NssServiceLogger logger)
        {
            _logger = logger;

            _monitor = new SystemMonitorLibraryClient(_logger);
            _systemMonitorService = new SystemMonitorService(SubscribeToSystemMonitor);

            OpenWcfServices();
        }

        /// <summary>
        /// This finalizer closes the host and clears the monitor's data callback. It runs only when
        /// the garbage collector finalizes this object.
        /// </summary>
        ~SystemMonitorManager()
        {
            _wcfSystemMonitorServiceHost?.Close();
            if (_monitor != null)
            {
                _monitor.UpdateDataCallback = null;
            }
        }
        #endregion

        #region Private Methods
        private void SubscribeToSystemMonitor(bool Subscribe)
        {
            if (_monitor != null)
            {
                if (Subscribe)
                {
                    _monitor.Subscribe(Subscribe, _systemMonitorService.Callback.SystemMonitorDataCallback);
                }
                else
                {
                    _monitor.Subscribe(Subscribe, null);
                }
            }
        }

        private void OpenWcfServices()
        {
            Uri systemMonitorReportAddress = new Uri("http://localhost:43566/NssService/service/SystemMonitor");
            Uri[] addressArray = { systemMonitorReportAddress };
            _wcfSystemMonitorServiceHost = new ServiceHost(_systemMonitorService, addressArray);

            try
            {
                // A failed Open is logged, not thrown, so the service keeps starting without this
                // endpoint.
                _wcfSystemMonitorServiceHost.Open();
            }
            catch (Exception x)
            {
                _logger?.Log(x.Message, LogEventId.ErrorWcfOpeningSystemMonitorService, EventLogEntryType.Error);
            }
        }
        #endregion
    }
}
