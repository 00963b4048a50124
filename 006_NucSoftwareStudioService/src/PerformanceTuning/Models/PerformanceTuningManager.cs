/*
 * Hosts the performance tuning WCF service. The constructor creates one PerformanceTuningService
 * and opens a ServiceHost over that instance at a fixed local HTTP address. Passing an instance to
 * ServiceHost requires the single-instance behavior, which the service declares.
 */
using System;
using System.ServiceModel;
using Infrastructure.Logging;
using NucSoftwareStudioService.PerformanceTuning.Services;

namespace NucSoftwareStudioService.PerformanceTuning.Models
{
    public class PerformanceTuningManager
    {
        #region Member Variables
        public NssServiceLogger _logger;
        private ServiceHost _wcfPerformanceTuningServiceHost;
        private readonly PerformanceTuningService _performanceTuningService;
        #endregion

        #region Constructors
        public PerformanceTuningManager(NssServiceLogger logger)
        {
            _logger = logger;
            _performanceTuningService = new PerformanceTuningService();

            OpenWcfServices();
        }
        #endregion

        #region Private Methods
        private void OpenWcfServices()
        {
            Uri PerformanceTuningReportAddress = new Uri("http://localhost:43568/NssService/service/PerformanceTuning");
            Uri[] addressArray = { PerformanceTuningReportAddress };
            _wcfPerformanceTuningServiceHost = new ServiceHost(_performanceTuningService, addressArray);
            // Open is not wrapped in a try block, so a failure here throws out of the constructor.
            // When the manager is built from NssService.OnStart, that exception reaches its fault
            // log.
            _wcfPerformanceTuningServiceHost.Open();
        }
        #endregion
    }
}
