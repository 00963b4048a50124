/*
 * Drives the light bar from state changes. The constructor picks an ILedControl from the settings'
 * LedInterface. SetAlexaState then turns each incoming AlexaState into an effect byte and sends it
 * with the stored speed, brightness and direction. EnableAlexa and TuneAlexaEffects only change
 * the settings object, so new tuning shows on the next SetAlexaState call. Disabling also switches
 * the lights off at once.
 */
using Alexa.Extensions;
using NucSoftwareStudioService.Arduino;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.LedControl.Interfaces;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.LedControl.USB;
using NucSoftwareStudioService.LedControl.WMI;
using NucSoftwareStudioService.Wcf;
using System.ServiceModel;

namespace NucSoftwareStudioService.LedControl.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AlexaStateService : IAlexaStateServiceContract
    {
        private readonly AlexaLedSettings _settings;
        private readonly ILedControl _ledControl;

        public AlexaStateService()
        { }

        public AlexaStateService(AlexaLedSettings Settings)
        {
            _settings = Settings;
            // Any interface other than Usb or Wmi leaves _ledControl null, and every later call
            // then skips the device.
            if (Settings.LedInterface == FeatureInterfaceType.Usb)
            {
                _ledControl = new HidLedControl();
            }
            else if (Settings.LedInterface == FeatureInterfaceType.Wmi)
            {
                _ledControl = new WmiLedControl();
            }
        }

        public void SetAlexaState(AlexaState newState)
        {
            // Nothing is sent while disabled, so a state change that arrives then is dropped, not
            // queued.
            if (_settings.Enabled && _ledControl != null)
            {
                byte effect = AlexaConstants.AlexaStateToSetting(newState);
                _ledControl.SetEffect(effect, _settings.AlexaAnimationSettings.Speed, _settings.AlexaAnimationSettings.Brightness, _settings.AlexaAnimationSettings.Direction);
            }
        }

        public bool CheckConnectionHealth()
        {
            return true;
        }

        public void EnableAlexa(bool Enable)
        {
            _settings.Enabled = Enable;
            //Turn off if desired
            if (Enable == false)
            {
                _ledControl?.TurnOff();
            }
        }

        public void TuneAlexaEffects(AlexaAnimationSettings AnimationSettings)
        {
            _settings.AlexaAnimationSettings = AnimationSettings;
        }
    }
}
