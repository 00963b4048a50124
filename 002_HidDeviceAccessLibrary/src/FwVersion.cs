using System.Collections.Immutable;

namespace HidDeviceAccessLibrary
{
  public class FwVersion
  {
    public uint HighVer { get; }

    public uint LowVer { get; }

    public uint TestVer { get; }

    public uint CustomVer { get; }

    /// <summary>
    /// Bytes 0 and 1 are skipped; the four version parts sit at the DefaultValue version indexes 2
    /// to 5, so msg must hold at least 6 bytes.
    /// </summary>
    public FwVersion(byte[] msg)
    {
      HighVer = msg[DefaultValue.HighVersionIndex];
      LowVer = msg[DefaultValue.LowVersionIndex];
      TestVer = msg[DefaultValue.TestVersionIndex];
      CustomVer = msg[DefaultValue.CustomVersionIndex];
    }
  }
}
