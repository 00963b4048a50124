using NucSoftwareStudioService.LedControl.Models;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Defines String Communication between the service and the Arduino Service Client
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(LedStatus[]))]
    [ServiceKnownType(typeof(LedPattern[]))]
    internal interface IArduinoServiceContract
    {
        /// <summary>
        /// Send a command to the arduino
        /// </summary>
        [OperationContract]
        void ArdCommand(string CommandName);

        /// <summary>
        /// Retrieve the current pattern information of each channel
        /// </summary>
        [OperationContract]
        LedStatus GetCurrentPatterns();

        /// <summary>
        /// Set the desired pattern for each channel
        /// </summary>
        /// <param name="ledPattern">The pattern for each channel</param>
        [OperationContract]
        void SetLedPattern(List<LedPattern> ledPattern);

        /// <summary>
        /// Lets the client test the link to the controller before sending patterns.
        /// </summary>
        [OperationContract]
        bool CheckConnectionHealth();

        /// <summary>
        /// Get the seriport controller id
        /// </summary>
        [OperationContract]
        string GetControllerIdentifier();

        /// <summary>
        /// Check if the reference to seriport exists.
        /// </summary>
        [OperationContract]
        string CheckSeriportConnection();
    }
}
