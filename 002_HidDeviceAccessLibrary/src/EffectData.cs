using System.Collections.Immutable;

namespace HidDeviceAccessLibrary
{
  public class EffectData
  {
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
    /// Defaults match DefaultValue except Speed, which uses the SpeedFixValue of 11 rather than
    /// SpeedDefaultValue.
    /// </summary>
    public EffectData()
    {
      LedStatus = 2;
      Effect = DefaultValue.EffectDefaultValue;
      Speed = 11;
      Light = DefaultValue.LightDefaultValue;
      Direction = DefaultValue.DirectionDefaultValue;
    }
  }
}
