namespace PerformanceTuningLibrary
{
	//The CISD_WMI methods and command codes used by the library, in one place. A command is four
	//bytes: the function code, then up to three argument bytes. Every reply starts with a status
	//byte, 0 meaning success; the layout after it is given with each function code.
	static class BiosCommands
	{
		public const byte STATUS_OK = 0;

		//Power limits, in watts and seconds.
		public const string POWER_METHOD = "PowerLevelControl";
		public const byte POWER_GET_SUPPORT = 0x01;		//reply: status, supported (0/1)
		public const byte POWER_GET_CURRENT = 0x02;		//reply: status, PL1, PL2, PL1 time window
		public const byte POWER_GET_PROFILES = 0x03;	//reply: status, count, then per profile: PL1, PL2, time window, name length, name
		public const byte POWER_APPLY_PROFILE = 0x04;	//args: profile index; reply: status
		public const byte POWER_SET_CUSTOM = 0x05;		//args: PL1, PL2, time window; reply: status

		//Fans; modes and fan types are named by the BIOS and addressed by their index.
		public const string FAN_METHOD = "FanControl";
		public const byte FAN_GET_SUPPORT = 0x01;		//reply: status, EC fan control (0/1), fan profiles (0/1)
		public const byte FAN_GET_MODES = 0x02;			//reply: status, count, then per mode: name length, name
		public const byte FAN_GET_CURRENT_MODE = 0x03;	//reply: status, mode index
		public const byte FAN_SET_MODE = 0x04;			//args: mode index; reply: status
		public const byte FAN_SET_FAN_OFF = 0x05;		//args: mode index, fan off (0/1); reply: status
		public const byte FAN_GET_TYPES = 0x06;			//reply: status, count, then per fan type: name length, name
		public const byte FAN_GET_PROFILE = 0x07;		//args: mode index; reply: status, min temp, max temp, min duty, max duty, fan off
		public const byte FAN_SET_CUSTOM = 0x08;		//args: fan type index, parameter (FAN_PARAM_*), value; reply: status
		public const byte FAN_GET_SPEED = 0x09;			//reply: status, count, then per fan (in fan type order): rpm low byte, rpm high byte

		public const byte FAN_PARAM_MIN_TEMPERATURE = 0;
		public const byte FAN_PARAM_MAX_TEMPERATURE = 1;
		public const byte FAN_PARAM_MIN_DUTY_CYCLE = 2;
		public const byte FAN_PARAM_MAX_DUTY_CYCLE = 3;

		//Embedded controller registers.
		public const string EC_METHOD = "EcReadWrite";
		public const byte EC_READ = 0x01;				//args: register; reply: status, value
		public const byte EC_REGISTER_VERSION = 0x00;	//value: ECVersion
		public const byte EC_REGISTER_CPU_TEMPERATURE = 0x10;	//value: degrees Celsius
		public const byte EC_REGISTER_IGPU_TEMPERATURE = 0x11;
		public const byte EC_REGISTER_DGPU_TEMPERATURE = 0x12;

		//Sends one command; an empty reply or a non-zero status gives null.
		public static byte[] Call(string method, byte function, byte arg1 = 0, byte arg2 = 0, byte arg3 = 0)
		{
			byte[] reply = WmiWrapper.WmiCall(method, new byte[] { function, arg1, arg2, arg3 });
			return (reply.Length > 0 && reply[0] == STATUS_OK) ? reply : null;
		}

		//Reads a list of names: count at offset 1, then a length byte and ASCII text per name.
		public static System.Collections.Generic.List<string> Names(string method, byte function)
		{
			var names = new System.Collections.Generic.List<string>();
			byte[] reply = Call(method, function);
			if (reply == null || reply.Length < 2)
				return names;
			int offset = 2;
			for (int i = 0; i < reply[1] && offset < reply.Length; i++)
			{
				names.Add(System.Text.Encoding.ASCII.GetString(reply, offset + 1, reply[offset]));
				offset += reply[offset] + 1;
			}
			return names;
		}
	}
}
