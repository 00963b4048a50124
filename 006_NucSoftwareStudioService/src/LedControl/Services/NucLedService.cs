using System;
using System.Linq;
using System.ServiceModel;
using NucSoftwareStudioService.Wcf;
using NucSoftwareStudioService.WMI;

namespace NucSoftwareStudioService.LedControl.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NucLedService : INucLedServiceContract
    {
        public byte[] LedCommand(string CommandName, byte[] Parameters)
        {
            try
            {
                //Any other led commands we need to send
                return WmiWrapper.WmiCall(CommandName, Parameters);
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
