/*
 * Keeps one static connection to a serial device, identified by a fixed vendor and product id
 * pair, and maps text command names onto SerialDeviceAccess calls. Connect stores the result in
 * Connected and any error text in SerialPortError. EneCall and LedConnectionStatus connect lazily
 * whenever Connected is false before they act. Connected and SerialPortError are static, so every
 * caller in the process shares them.
 */
using SerialDeviceAccessLibrary;
using System;

namespace NucSoftwareStudioService.ENE
{

    public static class EneWrapper
    {
        #region Constants

        private const string ResetCommand = "RESET_ALL_PATTERN";
        private const string EnableCommand = "ENABLE_ALL";
        private const string DisableCommand = "DISABLE_ALL";
        private const string DelayCommand = "COMMAND_DELAY";
        private const string DisconnectCommand = "DISCONNECT";

        /// <summary>
        /// Vendor and product ids are passed to SetDeviceInfo before every connect attempt.
        /// </summary>
        private static string ENE_VID = "067B";
        private static string ENE_PID = "23A3";

        #endregion Constants

        #region Public Properties

        /// <summary>
        /// Set by Connect and cleared by Disconnect; callers read it to decide whether to reconnect
        /// first.
        /// </summary>
        public static bool Connected { get; set; }

        public static string SerialPortError { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Make a connection to SerialDeviceAccess.
        /// </summary>
        public static void Connect()
        {
            SerialDeviceAccess.SetDeviceInfo(ENE_VID, ENE_PID);
            try
            {
                // On an exception Connected keeps its previous value and SerialPortError takes its
                // message.
                Connected = SerialDeviceAccess.ConnectToDevice();
                // On success the library's error text is still copied, so after a successful
                // connect this holds whatever the library reports.
                SerialPortError = SerialDeviceAccess.SerialPortError;
            }
            catch (Exception e)
            {
                SerialPortError = e.Message;
            }
        }

        /// <summary>
        /// Figures out what Eene function to call.
        /// </summary>
        public static void EneCall(string CommandName)
        {
            // If this connect attempt fails, the command is still dispatched below, so the library
            // call runs without a connection.
            if (!Connected)
            {
                Connect();
            }

            ParseCommandName(CommandName);
        }

        #endregion Public Methods

        #region Private Methods

        private static void ParseCommandName(string CommandName)
        {
            // Matching is exact and case-sensitive; any unknown name, including null, falls to
            // default and does nothing.
            switch (CommandName)
            {
                case ResetCommand:
                    SerialDeviceAccess.ResetAllPattern();
                    break;

                case EnableCommand:
                    SerialDeviceAccess.EnableAll();
                    break;

                case DisableCommand:
                    SerialDeviceAccess.DisableAll();
                    break;

                case DelayCommand:
                    SerialDeviceAccess.SendCommandDelayTime();
                    break;

                // Routed through Disconnect rather than the library directly so that Connected is
                // cleared as well.
                case DisconnectCommand:
                    Disconnect();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Disconnects from SerialDeviceAccess & ENE.
        /// </summary>
        public static void Disconnect()
        {
            if (Connected)
            {
                try
                {
                    // Cleared before the library call, so even if DisconnectFromDevice throws, the
                    // wrapper counts as disconnected and the next call reconnects.
                    Connected = false;
                    SerialDeviceAccess.DisconnectFromDevice();
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Gets LED connection status.
        /// </summary>
        internal static byte[] LedConnectionStatus()
        {
            try
            {
                if (!Connected)
                {
                    Connect();
                }
                return SerialDeviceAccess.GetLedConnectionStatus();
            }
            catch (Exception)
            {
                // Any failure, including one during the lazy connect, yields four zero bytes
                // instead of an exception.
                return new byte[4];
            }
        }
    }
}
