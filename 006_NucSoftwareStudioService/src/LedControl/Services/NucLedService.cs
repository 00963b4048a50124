/*
 * Passes raw LED commands from WCF clients to WMI. The command name and parameter bytes go to
 * WmiWrapper.WmiCall with this service's logger. Any exception is turned into an empty array, so
 * an empty reply can mean either a failure or no data.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Infrastructure.Logging;
using NucSoftwareStudioService.Wcf;
using NucSoftwareStudioService.WMI;

namespace NucSoftwareStudioService.LedControl.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NucLedService : INucLedServiceContract
    {
        private readonly NssServiceLogger _logger;

        public NucLedService(NssServiceLogger logger)
        {
            _logger = logger;
        }

        public byte[] LedCommand(string CommandName, byte[] Parameters)
        {
            try
            {
                //Any other led commands we need to send
                return WmiWrapper.WmiCall(CommandName, Parameters, _logger);
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        public bool CheckConnectionHealth()
        {
            return true;
        }

    }
}
