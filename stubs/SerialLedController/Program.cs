// STAND-IN for the serial LED controller (USB serial, VID 067B PID 2323), a device. socat runs this
// program on one end of a pseudo-terminal (see start.sh) and the service opens the other end as its
// serial port. It keeps the four channels A to D (pattern, brightness, speed, rainbow), the palette
// C1 to C7 and the button, obeys the commands of DeviceControlCommand, and answers STA? with the 24
// values in the order of ReceiveMessageOffsetSettings, ID? with its identifier and AUTONUM? with the
// LED count of each channel. Every command received is appended to serial-journal.log beside it
// (or NSS_SERIAL_JOURNAL).
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SerialLedController
{
    static class Program
    {
        private const string Identifier = "LPC-V1.0-0001";
        private const string LedCounts = "8,8,8,8";
        private static readonly byte[] Pattern = new byte[4], Brightness = new byte[4], Speed = new byte[4], Rainbow = new byte[4];
        private static readonly byte[] Palette = new byte[7];
        private static byte _button = 1;

        static void Main()
        {
            string journal = Environment.GetEnvironmentVariable("NSS_SERIAL_JOURNAL");
            if (string.IsNullOrEmpty(journal))
                journal = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "serial-journal.log");
            Reset();
            var input = Console.OpenStandardInput();
            var output = Console.OpenStandardOutput();
            var line = new StringBuilder();
            int b;
            while ((b = input.ReadByte()) >= 0)
            {
                if (b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }
                string command = line.ToString().Trim('\r');
                line.Clear();
                File.AppendAllText(journal, command + Environment.NewLine);
                string reply = Obey(command);
                if (reply != null)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
                    output.Write(bytes, 0, bytes.Length);
                    output.Flush();
                }
            }
        }

        private static void Reset()
        {
            for (int channel = 0; channel < 4; channel++)
            {
                Pattern[channel] = 1;
                Brightness[channel] = 5;
                Speed[channel] = 1;
                Rainbow[channel] = 1;
            }
            Array.Clear(Palette, 0, Palette.Length);
            Palette[4] = 0x60;
            Palette[5] = 0xa0;
        }

        /// <summary>Applies one command; answers the queries and gives null for the others.</summary>
        private static string Obey(string command)
        {
            switch (command)
            {
                case "STA?":
                    return string.Join(",", Pattern.Concat(Palette).Concat(Brightness).Concat(Speed).Concat(Rainbow).Concat(new[] { _button }));
                case "ID?":
                    return Identifier;
                case "AUTONUM?":
                    return LedCounts;
                case "RST":
                    Reset();
                    return null;
                case "BTN:0":
                case "BTN:1":
                    _button = (byte)(command[4] - '0');
                    return null;
            }
            if (command.Length >= 3 && command[0] == 'C' && command[2] == ':' && byte.TryParse(command.Substring(3), out byte color) && command[1] >= '1' && command[1] <= '7')
            {
                Palette[command[1] - '1'] = color;
                return null;
            }
            int channel = command.Length > 2 ? command[0] - 'A' : -1;
            if (channel < 0 || channel > 3)
                return null;
            if (command[1] == 'P' && byte.TryParse(command.Substring(2), out byte pattern))
                SetPattern(channel, pattern);
            else if (command[2] == ':' && byte.TryParse(command.Substring(3), out byte value))
            {
                byte[] setting = command[1] == 'V' ? Brightness : command[1] == 'D' ? Speed : command[1] == 'R' ? Rainbow : null;
                if (setting != null)
                    setting[channel] = value;
            }
            return null;
        }

        /// <summary>
        /// Pattern 8 drives all channels; pattern 9 drives B to D while A keeps its own pattern.
        /// Leaving either mode puts every channel back on pattern 1 before the new pattern applies.
        /// </summary>
        private static void SetPattern(int channel, byte pattern)
        {
            bool inPattern8 = Pattern.All(p => p == 8);
            bool inPattern9 = Pattern.Skip(1).All(p => p == 9);
            if ((inPattern8 && pattern != 8) || (inPattern9 && channel != 0 && pattern != 9))
            {
                for (int i = 0; i < 4; i++)
                    Pattern[i] = 1;
            }
            if (pattern == 8)
            {
                for (int i = 0; i < 4; i++)
                    Pattern[i] = 8;
            }
            else if (pattern == 9)
            {
                Pattern[0] = 1;
                for (int i = 1; i < 4; i++)
                    Pattern[i] = 9;
            }
            else
                Pattern[channel] = pattern;
        }
    }
}
