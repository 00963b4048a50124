using System.ServiceModel;
using Alexa.Extensions;

namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Defines communication between the service and the Alexa state service client.
    /// </summary>
    [ServiceContract]
    public interface IAlexaStateServiceContract
    {
        /// <summary>
        /// Pushes the assistant's new state to the service so the lighting can react to it.
        /// </summary>
        [OperationContract]
        void SetAlexaState(AlexaState newState);

        [OperationContract]
        bool CheckConnectionHealth();
    }
}
