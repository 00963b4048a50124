/*
 * WCF service that returns the platform's supported features. The list is read once through WMI in
 * the constructor, with logging, and is reread without a logger only if it is null when requested.
 */
using Infrastructure.Logging;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.FeatureSupport.Wmi;
using NucSoftwareStudioService.Wcf;
using System.Collections.Generic;
using System.ServiceModel;

namespace NucSoftwareStudioService.FeatureSupport.Services
{
    /// <summary>
    /// One instance serves all calls, so every client gets the same feature list.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AppSettingsService : IAppSettingsServiceContract
    {
        public List<Feature> SupportedFeatures { get; private set; }

        public AppSettingsService(NssServiceLogger logger)
        {
            SupportedFeatures = PlatformCapabilityWmiControl.GetSupportedFeatures(logger);
        }
		
		public List<Feature> GetSupportedFeatures()
        {
            if (SupportedFeatures == null)
            {
                // Called without a logger, so failures during this reread go to no log.
                SupportedFeatures = PlatformCapabilityWmiControl.GetSupportedFeatures();
            }
            return SupportedFeatures;
        }
    }
}
