using PerformanceTuningLibrary;
using System.Collections.Generic;
using System.ServiceModel;
using SystemMonitorLibrary.Hardware;

namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Clients implement this to receive pushed data; one-way calls do not wait for the client to
    /// reply.
    /// </summary>
    public interface ISystemMonitorCallbackContract
    {
        /// <summary>
        /// Deliver fan and system monitor data to the subscriber
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SystemMonitorDataCallback(List<FanSpeed> FanData, SystemMonitorData SystemData);
    }
    /// <summary>
    /// Defines communication between the service and the System Monitor service client.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISystemMonitorCallbackContract))]
    public interface ISystemMonitorServiceContract
    {
        /// <summary>
        /// One-way, so the caller gets no confirmation; data arrives later through the callback on
        /// the same channel.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Subscribe();
    }
}
