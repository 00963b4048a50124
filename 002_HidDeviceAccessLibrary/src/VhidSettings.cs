/*
 * Collects the shared constants: buffer sizes and the report-ID byte for framing reports,
 * EffectData defaults, version byte positions, command header bytes, and the IDs HidDeviceAccess
 * uses to find its device.
 */
namespace HidDeviceAccessLibrary
{
  /// <summary>
  /// DeviceReadAsync allocates ReadBufferSize + 1 = 9 bytes, the same size as an outgoing report of
  /// ID byte plus 8 data bytes.
  /// </summary>
  public static class DataReadObjectSettings
  {
    // Incoming data buffer size
    public const ushort ReadBufferSize = 8;
  }

  public static class DataWriterObjectSettings
  {
    /// <summary>
    /// Despite the name, DeviceWriteAsync writes this value as the leading report-ID byte, so each
    /// outgoing report starts with 0.
    /// </summary>
    public const ushort ReportIdIndex = 0;

    // Outgoing data buffer size
    public const ushort WriteBufferSize = 8;
  }

  public static class DefaultValue
  {
    public const ushort ControlDefaultValue = 2;
    public const ushort EffectDefaultValue = 1;
    public const ushort SpeedDefaultValue = 5;
    public const ushort SpeedFixValue = 11;
    public const ushort LightDefaultValue = 2;
    public const ushort DirectionDefaultValue = 3;
    public const ushort VersionDefaultValue = 0;

    /// <summary>
    /// Positions in the 9-byte buffer returned by DeviceReadAsync, counted from the first byte of
    /// the report data.
    /// </summary>
    public const ushort HighVersionIndex = 2;
    public const ushort LowVersionIndex = 3;
    public const ushort TestVersionIndex = 4;
    public const ushort CustomVersionIndex = 5;

    public const ushort ZeroPadding = 0x00;
    public const ushort SetEffectHeader = 0x08;
    public const ushort GetVersionHeader = 0x80;
  }

  /// <summary>
  /// All four are passed to HidDevice.GetDeviceSelector, so a device has to match every value to be
  /// found.
  /// </summary>
  public static class DeviceInfo
  {
    public const ushort Vid = 0x048D;
    public const ushort Pid = 0x6007;
    public const ushort UsagePage = 0xFF03;
    public const ushort UsageId = 0x0001;
  }

  public static class EffectInfo
  {
    public const ushort ReportId = 0x00;
    public const ushort UsagePage = 0xFF03;
    public const ushort UsageId = 0x0022;
  }

  public static class VersionInfo
  {
    public const ushort UsagePage = 0xFF03;
    public const ushort UsageId = 0x0001;
  }
}
