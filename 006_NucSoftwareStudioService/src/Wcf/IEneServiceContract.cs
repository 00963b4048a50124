/*
 * Declares the WCF operations that EneService implements for controlling LEDs through the serial
 * device. The ServiceKnownType attributes register array forms of LedStatus and LedPattern for
 * serialization.
 */
using NucSoftwareStudioService.LedControl.Models;
using System.Collections.Generic;
using System.ServiceModel;

namespace NucSoftwareStudioService.Wcf
{
    [ServiceContract]
    [ServiceKnownType(typeof(LedStatus[]))]
    [ServiceKnownType(typeof(LedPattern[]))]
    interface IEneServiceContract
    {
        /// <summary>
        /// Restart, Enable, Disable ENE colors.
        /// </summary>
        [OperationContract]
        void EneCommand(string CommandName);

        /// <summary>
        /// Returns an empty LedStatus when no connection can be made.
        /// </summary>
        [OperationContract]
        LedStatus GetCurrentPatterns();

        [OperationContract]
        void SetLedPattern(List<LedPattern> ledPattern);

        [OperationContract]
        bool CheckConnectionHealth();

        [OperationContract]
        string GetControllerIdentifier();

        [OperationContract]
        string CheckSeriportConnection();

        /// <summary>
        /// Four zero bytes come back when the device call fails.
        /// </summary>
        [OperationContract]
        byte[] LedConnectionStatus();

    }
}
