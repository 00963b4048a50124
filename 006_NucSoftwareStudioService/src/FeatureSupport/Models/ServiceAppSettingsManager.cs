/*
 * Builds the settings service, which reads the platform's supported features when it is
 * constructed, and exposes that list as SupportedFeatures. The same service instance is then
 * hosted over WCF at a fixed localhost HTTP address. A host that fails to open is logged rather
 * than thrown, so construction still succeeds and the feature list stays usable without the
 * endpoint.
 */
using Infrastructure.Logging;
using NucSoftwareStudioService.FeatureSupport.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;

namespace NucSoftwareStudioService.FeatureSupport.Models
{
    public class ServiceAppSettingsManager
    {
        private readonly NssServiceLogger _logger;
        private readonly AppSettingsService _settingsService;

        private ServiceHost _wcfSettingsServiceHost;

        /// <summary>
        /// The initializer is replaced in the constructor by the very list the hosted service
        /// returns, so both refer to one object.
        /// </summary>
        public List<Feature> SupportedFeatures = new List<Feature>();

        public ServiceAppSettingsManager(NssServiceLogger logger)
        {
            _logger = logger;

            _settingsService = new AppSettingsService(logger);
            SupportedFeatures = _settingsService.SupportedFeatures;

            OpenWcfServices();
        }

        /// <summary>
        /// Hosts are closed only when this object is finalized.
        /// </summary>
        ~ServiceAppSettingsManager()
        {
            // A host that was never created or failed to open is not closed.
            if (_wcfSettingsServiceHost?.State == CommunicationState.Opened)
                _wcfSettingsServiceHost.Close();
        }

        private void OpenWcfServices()
        {
            try
            {               
                // Hosting an existing object requires single-instance context mode, which
                // AppSettingsService declares.
                _wcfSettingsServiceHost = new ServiceHost(_settingsService,
                    new Uri("http://localhost:43564/NssService/service/AppSettings"));
                _wcfSettingsServiceHost.Open();
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, LogEventId.WcfConnectionError, EventLogEntryType.Error);
            }
        }
    }
}
