using NucSoftwareStudioService.LedControl.Interfaces;
using HidDeviceAccessLibrary;
using System.Threading.Tasks;
using NucSoftwareStudioService.LedControl.Models;

namespace NucSoftwareStudioService.LedControl.USB
{
    /// <summary>
    /// Drives the lightbar through the shared HID device instance.
    /// </summary>
    public class HidLedControl : ILedControl
    {
        #region Members
        HidDeviceAccess _hidDevice = null;
        #endregion

        #region Constructors
        public HidLedControl()
        {
            _hidDevice = HidDeviceAccess.GetHidDeviceAccessInstance;
        }
        #endregion

        /// <summary>
        /// Set the HID device with the desired effect
        /// </summary>
        /// <param name="State">A description of what we want the LED's to do (Hue,HueShift, Spiral, ect</param>
        /// <param name="Speed">How fast we want the light to move</param>
        /// <param name="Brightness">The brightness or light factor</param>
        /// <param name="Direction">The direction the light will flow/param>
        public void SetEffect(byte State, byte Speed, byte Brightness, byte Direction)
        {
            EffectData newEffect = new EffectData
            {
                Speed = Speed,
                Light = Brightness,
                Direction = Direction,
                Effect = State
            };
            // This blocks until the effect is sent, so effects reach the device in call order. A
            // send failure surfaces here wrapped in an AggregateException.
            SetHidEffect(newEffect).Wait();
        }

        /// <summary>
        /// Turns off the lightbar
        /// </summary>
        public void TurnOff()
        {
            SetHidEffect().Wait();
        }

        /// <summary>
        /// Disconnects from the light bar effect device
        /// </summary>
        public void Shutdown()
        {
            // Shutdown returns without waiting. The bar is blanked and then disconnected in a
            // continuation, which runs even if blanking failed.
            SetHidEffect().ContinueWith((_) => _hidDevice.DisconnectFromDevice()).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the light bar on the HID device
        /// </summary>
        /// <param name="NewEffect">The new light effect settings to set on the device</param>
        private async Task SetHidEffect(EffectData NewEffect = null)
        {
            // No effect means off: only LedStatus is set to BLANK, and all other fields keep their
            // defaults.
            if (NewEffect == null)
            {
                NewEffect = new EffectData
                {
                    LedStatus = AlexaConstants.BLANK
                };
            }

            if (_hidDevice == null)
            {
                // The instance is fetched again if the field was cleared, so sends never run
                // against a null device.
                _hidDevice = HidDeviceAccess.GetHidDeviceAccessInstance;
            }

            await _hidDevice.SendEffectToDevice(NewEffect).ConfigureAwait(true);
        }
    }
}
