/*
 * Implements ILedControl by handing each call to the static AlexaWmiControl, so all instances
 * share its cached WMI method name.
 */
using NucSoftwareStudioService.LedControl.Interfaces;

namespace NucSoftwareStudioService.LedControl.WMI
{
    public class WmiLedControl : ILedControl
    {
        public void SetEffect(byte State, byte Speed, byte Brightness, byte Direction)
        {
            AlexaWmiControl.SetAlexaLightBarState(State, Speed, Brightness, Direction);
        }

        //WMI doesn't currently support these, so simply turn off
        public void Shutdown()
        {
            AlexaWmiControl.SetAlexaLightBarOff();
        }

        public void TurnOff()
        {
            // Sends the same off block as Shutdown.
            AlexaWmiControl.SetAlexaLightBarOff();
        }
    }
}
