/*
 * Turns a command name into a call on SerialDeviceAccess, connecting first whenever no connection
 * is recorded. ArduinoCall checks the shared Connected flag, calls Connect if it is false, then
 * dispatches through ParseCommandName. Connect registers the device's vendor and product IDs
 * before each connection attempt and records the library's error text in SerialPortError. Both
 * properties are static, so every caller shares one connection state.
 */
using System;
using SerialDeviceAccessLibrary;

namespace NucSoftwareStudioService.Arduino
{
    static class ArduinoWrapper
    {
        /// <summary>
        /// Hex ID strings handed to SetDeviceInfo before every connection attempt.
        /// </summary>
        private static string MONSTER_COVE_VID = "067B";
        private static string MONSTER_COVE_PID = "2323";

        public static bool Connected { get; set; }
        public static string SerialPortError { get; set; }

        public static void ArduinoCall(string CommandName)
        {
            if (!Connected)
            {
                Connect();
            }

            ParseCommandName(CommandName);
        }


        public static byte[] ParseResults(string results)
        {
            return new byte[] { };
        }

        public static void ParseCommandName(string CommandName)
        {
            // A name with no matching case does nothing.
            switch (CommandName)
            {
                case "RESET_ALL_PATTERN":
                    SerialDeviceAccess.ResetAllPattern();
                    break;
                case "ENABLE_ALL":
                    SerialDeviceAccess.EnableAll();
                    break;
                case "DISABLE_ALL":
                    SerialDeviceAccess.DisableAll();
                    break;
                case "COMMAND_DELAY":
                    SerialDeviceAccess.SendCommandDelayTime();
                    break;
                // ArduinoCall connects first, so a DISCONNECT sent while not connected makes a
                // connection and then closes it.
                case "DISCONNECT":
                    Disconnect();
                    break;
            }
        }

        public static void Connect()
        {
            SerialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);

            try
            {
                // Exceptions leave Connected unchanged, so the next call tries again; SerialPortError
                // takes their message.
                Connected = SerialDeviceAccess.ConnectToDevice();
                // Overwrites any earlier error text, including after a successful connection.
                SerialPortError = SerialDeviceAccess.SerialPortError;
            }
            catch (Exception e)
            {
                SerialPortError = e.Message;
            }
        }

        public static void Disconnect()
        {
            if (Connected)
            {
                try
                {
                    // The flag is cleared before the library call, so a failing disconnect still
                    // leaves the state as disconnected and the next ArduinoCall reconnects.
                    Connected = false;
                    SerialDeviceAccess.DisconnectFromDevice();
                }
                catch (Exception)
                { }
            }
        }

    }
}
