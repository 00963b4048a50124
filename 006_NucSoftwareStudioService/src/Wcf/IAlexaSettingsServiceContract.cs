using System.ServiceModel;
using NucSoftwareStudioService.LedControl.Models;

namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Defines communication between the service and the Alexa settings service client.
    /// </summary>
    [ServiceContract]
    public interface IAlexaSettingsServiceContract
    {
        /// <summary>
        /// Switches the light bar for the voice assistant on or off; GetLightBarState reads back
        /// the same setting.
        /// </summary>
        [OperationContract]
        void SetLightBarState(bool enable);

        [OperationContract]
        bool GetLightBarState();

        /// <summary>
        /// Passes every animation setting as one object so all of them are applied together.
        /// </summary>
        [OperationContract]
        void SetAlexaAnimationSettings(AlexaAnimationSettings Settings);

        [OperationContract]
        AlexaAnimationSettings GetAlexaAnimationSettings();
    }
}
