/*
 * Contract for an LED driver: set an effect from four byte settings, turn off, or shut down.
 */
namespace NucSoftwareStudioService.LedControl.Interfaces
{
    public interface ILedControl
    {
        void SetEffect(byte State, byte Speed, byte Brightness, byte Direction);
        void TurnOff();
        void Shutdown();
    }
}
