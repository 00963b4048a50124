namespace SerialDeviceAccessLibrary
{
    /// <summary>
    /// Hex strings, matched against the USB adapter's hardware IDs when finding the port.
    /// </summary>
    public static class DeviceInfo
    {
        /// <summary>
        /// vendor id
        /// </summary>
        public const string vidID = "067B";

        /// <summary>
        /// product id
        /// </summary>
        public const string pidID = "2323";
    }
}
