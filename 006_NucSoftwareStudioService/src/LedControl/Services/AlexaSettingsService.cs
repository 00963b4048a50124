/*
 * WCF endpoint that reads and changes a shared AlexaLedSettings object. Getters return its current
 * values. Each setter calls a delegate given to the constructor, then updates the object, then
 * passes it to the save delegate. WCF keeps one instance for all calls, so every client sees the
 * same settings.
 */
using System.ServiceModel;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.Wcf;

namespace NucSoftwareStudioService.LedControl.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AlexaSettingsService : IAlexaSettingsServiceContract
    {
        #region Delegates
        public delegate void EnableAlexa(bool Enable);
        public delegate void TuneAlexaEffects(AlexaAnimationSettings AnimationSettings);
        public delegate void SaveSettings(AlexaLedSettings Settings);
        #endregion

        #region Members
        private readonly EnableAlexa _enableAlexa;
        private readonly TuneAlexaEffects _tuneAlexa;
        private readonly SaveSettings _saveSettings;
        private readonly AlexaLedSettings _settings;
        #endregion

        #region Constructors
        public AlexaSettingsService()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves every field null, so the WCF methods need an
        /// instance built with this constructor. The two action delegates have the same signatures
        /// as AlexaStateService.EnableAlexa and TuneAlexaEffects.
        /// </summary>
        public AlexaSettingsService(AlexaLedSettings Settings, SaveSettings SaveSettingsDelegate, EnableAlexa EnableAlexa, TuneAlexaEffects TuneAlexa)
        {
            _saveSettings = SaveSettingsDelegate;
            _settings = Settings;
            _enableAlexa = EnableAlexa;
            _tuneAlexa = TuneAlexa;
        }
        #endregion

        #region WCF Methods

        public AlexaAnimationSettings GetAlexaAnimationSettings()
        {
            return _settings.AlexaAnimationSettings;
        }

        public bool GetLightBarState()
        {
            return _settings.Enabled;
        }

        public void SetAlexaAnimationSettings(AlexaAnimationSettings Settings)
        {
            // The delegate runs before the stored copy changes, so the settings that get saved are
            // the ones just applied.
            _tuneAlexa(Settings);
            _settings.AlexaAnimationSettings = Settings;
            _saveSettings(_settings);
        }

        public void SetLightBarState(bool enable)
        {
            _enableAlexa(enable);
            _settings.Enabled = enable;
            _saveSettings(_settings);
        }

        #endregion
    }
}
