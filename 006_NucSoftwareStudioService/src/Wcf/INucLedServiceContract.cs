using System;
using System.ServiceModel;

namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Defines communication between the service and the Nuc Led service client.
    /// </summary>
    [ServiceContract]
    public interface INucLedServiceContract
    {
        /// <summary>
        /// The command is picked by name, and its parameters and reply are raw byte arrays.
        /// </summary>
        [OperationContract]
        byte[] LedCommand(String CommandName, byte[] Parameters);

        /// <summary>
        /// Lets the client test the link before sending commands.
        /// </summary>
        [OperationContract]
        bool CheckConnectionHealth();
    }
}
