/*
 * Holds the five settings that SendEffectToDevice packs into an eight-byte set-effect report, and
 * a new instance starts from the DefaultValue constants.
 */
using System.Collections.Immutable;

namespace HidDeviceAccessLibrary
{
  public class EffectData
  {
    /// <summary>
    /// Every property is cast to byte when sent, so only the low 8 bits reach the device; 256 would
    /// go out as 0.
    /// </summary>
    public uint LedStatus
    {
      get;
      set;
    }

    public uint Effect
    {
      get;
      set;
    }

    public uint Speed
    {
      get;
      set;
    }

    public uint Light
    {
      get;
      set;
    }

    public uint Direction
    {
      get;
      set;
    }

    /// <summary>
    /// Defaults come from DefaultValue; Speed uses SpeedFixValue rather than SpeedDefaultValue.
    /// </summary>
    public EffectData()
    {
      LedStatus = DefaultValue.ControlDefaultValue;
      Effect = DefaultValue.EffectDefaultValue;
      Speed = DefaultValue.SpeedFixValue;
      Light = DefaultValue.LightDefaultValue;
      Direction = DefaultValue.DirectionDefaultValue;
    }
  }
}
