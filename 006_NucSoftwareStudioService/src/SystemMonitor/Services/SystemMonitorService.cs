/*
 * Duplex WCF endpoint whose Subscribe operation calls the delegate given at construction, passing
 * true.
 */
using System.ServiceModel;
using NucSoftwareStudioService.Wcf;

namespace NucSoftwareStudioService.SystemMonitor.Services 
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class SystemMonitorService : ISystemMonitorServiceContract
    {
        public delegate void SubscribeToSystemMonitor(bool Subscribe);
        private SubscribeToSystemMonitor _subscriptionCallback;

        #region Constructors
        public SystemMonitorService(SubscribeToSystemMonitor subscriptionCallback)
        {
            _subscriptionCallback = subscriptionCallback;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read fresh from OperationContext.Current on each access, so it returns the calling
        /// client's callback channel only while a WCF operation is running on that thread.
        /// </summary>
        public ISystemMonitorCallbackContract Callback => OperationContext.Current.GetCallbackChannel<ISystemMonitorCallbackContract>();
        #endregion

        #region WCF Methods
        public void Subscribe()
        {
            _subscriptionCallback(true);
        }
        #endregion
    }
}
