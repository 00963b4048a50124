/*
 * Creates the LED services the platform's reported features call for and hosts them over WCF on
 * fixed localhost ports. Alexa services are created only if a feature lists the Alexa interface
 * and the handler library's path can be registered. They share one AlexaLedSettings loaded from a
 * JSON file beside the assembly, and the settings service receives callbacks that save the file
 * and push enable and tuning changes to the state service. The NucLed and Arduino services are
 * always created, but OpenWcfServices opens hosts only for matching features. Hosts are closed in
 * the finalizer.
 */
using Alexa.Extensions;
using Infrastructure.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.LedControl.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;

namespace NucSoftwareStudioService.LedControl.Models
{
    public class ServiceLedManager
    {
        private const string SETTINGS_FILE_NAME = "LedServiceSettings";
        /// <summary>
        /// Resolved once per process: a file without extension in the executing assembly's
        /// directory.
        /// </summary>
        private static readonly string _settingsFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SETTINGS_FILE_NAME);

        private readonly AlexaSettingsService _alexaSettingsService;
        private readonly AlexaStateService _alexaStateService;
        private readonly NucLedService _nucLedService;
        private readonly ArduinoService _arduinoService;
        private readonly NssServiceLogger _logger;

        private ServiceHost _wcfAlexaStateServiceHost;
        private ServiceHost _wcfAlexaSettingsServiceHost;
        private ServiceHost _wcfNucLedServiceHost;
        private ServiceHost _wcfArduinoServiceHost;

        /// <summary>
        /// Replaced by the constructor's argument, which must not be null because the feature loops
        /// enumerate it.
        /// </summary>
        private readonly List<Feature> _supportedFeatures = new List<Feature>();

        public ServiceLedManager(NssServiceLogger logger, List<Feature> SupportedFeatures)
        {
            _logger = logger;
            _supportedFeatures = SupportedFeatures;
            // && short-circuits, so the registry is not touched when Alexa is unsupported. If
            // either check fails, both Alexa fields stay null, and OpenWcfServices skips the Alexa
            // hosts.
            if (IsAlexaSupported() && UpdateRegKey())
            {
                AlexaLedSettings settings = GetSavedSettings();
                // The same settings object goes to both services, so changes through one are seen
                // by the other.
                _alexaStateService = new AlexaStateService(settings);
                // The delegates are bound to this particular state service instance.
                _alexaSettingsService = new AlexaSettingsService(settings, SetSavedSettings, _alexaStateService.EnableAlexa, _alexaStateService.TuneAlexaEffects);
            }

            _nucLedService = new NucLedService(_logger);
            _arduinoService = new ArduinoService();

            OpenWcfServices();
        }

        /// <summary>
        /// Closes hosts only during finalization; the Arduino host only if it opened, since its
        /// open failure escapes the constructor.
        /// </summary>
        ~ServiceLedManager()
        {
            _wcfAlexaSettingsServiceHost?.Close();
            _wcfAlexaStateServiceHost?.Close();
            _wcfNucLedServiceHost?.Close();
            if (_wcfArduinoServiceHost?.State == CommunicationState.Opened)
                _wcfArduinoServiceHost.Close();
        }

        /// <summary>
        /// Starts from defaults and overlays what the file supplies. A missing file, unreadable
        /// file or null result gets only an interface derived from features, and nothing is
        /// written. A saved LedInterface of Error is re-derived and, if a usable one is found,
        /// written back at once.
        /// </summary>
        private AlexaLedSettings GetSavedSettings()
        {
            AlexaLedSettings settings = new AlexaLedSettings();

            if (File.Exists(_settingsFile))
            {
                AlexaLedSettings savedSettings = null;

                try
                {
                    // Reading is inside the try, so file access errors are logged too. JSON text
                    // of null yields null.
                    savedSettings = JsonConvert.DeserializeObject<AlexaLedSettings>(File.ReadAllText(_settingsFile));
                }
                catch (Exception e)
                {
                    _logger?.Log(e.Message, LogEventId.WcfConnectionError, EventLogEntryType.Error);
                }

                if (savedSettings != null)
                {
                    // Fields are copied one by one so that a null animation block keeps the
                    // defaults.
                    settings.Enabled = savedSettings.Enabled;

                    if (savedSettings.AlexaAnimationSettings != null)
                    {
                        settings.AlexaAnimationSettings = savedSettings.AlexaAnimationSettings;
                    }

                    if (savedSettings.LedInterface != FeatureInterfaceType.Error)
                    {
                        settings.LedInterface = savedSettings.LedInterface;
                    }
                    else
                    {
                        settings.LedInterface = GetAlexaLightBarInterface();
                        if (settings.LedInterface != FeatureInterfaceType.Error)
                        {
                            // Not guarded, so a failed write propagates out of the constructor.
                            SetSavedSettings(settings);
                        }
                    }
                }
                else
                {
                    settings.LedInterface = GetAlexaLightBarInterface();
                }
            }
            else
            {
                settings.LedInterface = GetAlexaLightBarInterface();
            }
            return settings;
        }

        /// <summary>
        /// Only the first LightbarMultiColor feature is examined. WMI wins over USB, and Error
        /// means neither is supported or no such feature exists.
        /// </summary>
        private FeatureInterfaceType GetAlexaLightBarInterface()
        {
            foreach (Feature feature in _supportedFeatures)
            {
                if (feature.Type == FeatureType.LightbarMultiColor)
                {
                    if (feature.SupportedInterfaces.Contains(FeatureInterfaceType.Wmi))
                        return FeatureInterfaceType.Wmi;
                    else if (feature.SupportedInterfaces.Contains(FeatureInterfaceType.Usb))
                        return FeatureInterfaceType.Usb;
                    else
                        return FeatureInterfaceType.Error;
                }
            }
            return FeatureInterfaceType.Error;
        }

        /// <summary>
        /// True for any feature type that lists the Alexa interface.
        /// </summary>
        private bool IsAlexaSupported()
        {
            foreach (Feature feature in _supportedFeatures)
            {
                if (feature.SupportedInterfaces.Contains(FeatureInterfaceType.Alexa))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the machine-wide key for writing, creating it if absent. It returns true without
        /// writing when the value already holds this handler's path. Any exception, such as lacking
        /// write access to the key, is logged and returns false, which leaves Alexa disabled.
        /// </summary>
        private bool UpdateRegKey()
        {
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(AlexaConstants.ALEXA_EXTENSION_REGISTRY_KEY, true);

                if (regKey == null)
                    regKey = Registry.LocalMachine.CreateSubKey(AlexaConstants.ALEXA_EXTENSION_REGISTRY_KEY, true);

                object extensionKey = regKey?.GetValue(AlexaConstants.ALEXA_EXTENSION_KEY_NAME);
                string handlerFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), AlexaConstants.ALEXA_STATE_HANDLER_LIBRARY);

                if (extensionKey != null)
                {
                    // Exact, case-sensitive comparison. A value of another type is overwritten.
                    if (extensionKey is string val && val == handlerFilePath)
                    {
                        return true;
                    }
                }

                regKey.SetValue(AlexaConstants.ALEXA_EXTENSION_KEY_NAME, handlerFilePath);
                return true;
            }
            catch (Exception e)
            {
                _logger?.Log(e.Message, LogEventId.WcfConnectionError, EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Replaces the whole file. Exceptions propagate to the caller.
        /// </summary>
        private void SetSavedSettings(AlexaLedSettings settings)
        {
            File.WriteAllText(_settingsFile, JsonConvert.SerializeObject(settings));
        }

        private void OpenWcfServices()
        {
            // Conditions are tested per feature, so a host is created for each matching feature.
            foreach (Feature feature in _supportedFeatures)
            {
                //WMI
                if (feature.Type == FeatureType.ChassisLed
                    && feature.SupportedInterfaces.Contains(FeatureInterfaceType.Wmi))
                {
                    _wcfNucLedServiceHost = new ServiceHost(_nucLedService,
                        new Uri("http://localhost:43565/NssService/service/NucLed"));
                    try
                    {
                        _wcfNucLedServiceHost.Open();
                    }
                    catch (Exception e)
                    {
                        _logger?.Log(e.Message, LogEventId.WcfConnectionError, EventLogEntryType.Error);
                    }
                }

                //Arduino
                if (feature.Type == FeatureType.ChassisLed
                    && feature.SupportedInterfaces.Contains(FeatureInterfaceType.Arduino))
                {
                    _wcfArduinoServiceHost = new ServiceHost(_arduinoService,
                        new Uri("http://localhost:43567/NssService/service/Arduino"));
                    _wcfArduinoServiceHost.Open();
                }

                //Alexa, when its services exist
                if (feature.SupportedInterfaces.Contains(FeatureInterfaceType.Alexa) && _alexaStateService != null)
                {
                    _wcfAlexaSettingsServiceHost = new ServiceHost(_alexaSettingsService,
                        new Uri("http://localhost:43562/NssService/service/AlexaSettings"));
                    try
                    {
                        _wcfAlexaSettingsServiceHost.Open();
                    }
                    catch (Exception e)
                    {
                        _logger?.Log(e.Message, LogEventId.WcfConnectionError, EventLogEntryType.Error);
                    }

                    _wcfAlexaStateServiceHost = new ServiceHost(_alexaStateService,
                        new Uri("http://localhost:43563/NssService/service/AlexaState"));
                    try
                    {
                        _wcfAlexaStateServiceHost.Open();
                    }
                    catch (Exception e)
                    {
                        _logger?.Log(e.Message, LogEventId.WcfConnectionError, EventLogEntryType.Error);
                    }
                }
            }
        }
    }

    // Serialized for persistent saving of settings file
    public class AlexaLedSettings
    {
        /// <summary>
        /// Enabled starts false.
        /// </summary>
        public bool Enabled { get; set; }
        public FeatureInterfaceType LedInterface { get; set; }
        public AlexaAnimationSettings AlexaAnimationSettings { get; set; }

        /// <summary>
        /// LedInterface of Error marks an interface not yet chosen, which GetSavedSettings
        /// re-derives from the feature list.
        /// </summary>
        public AlexaLedSettings()
        {
            Enabled = false;
            LedInterface = FeatureInterfaceType.Error;
            AlexaAnimationSettings = new AlexaAnimationSettings();
        }
    }
}
