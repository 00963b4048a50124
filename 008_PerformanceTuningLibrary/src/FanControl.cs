using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PerformanceTuningLibrary
{
	//Fan modes, fan curves and fan speeds through the BIOS, and temperatures from the embedded
	//controller.
	public static class FanControl
	{
		//Custom curves for each fan type; each FanProfile's Name is a fan type the BIOS reports.
		[DataContract]
		public class AllFanSettings
		{
			[DataMember]
			public List<FanProfile> FanSettings { get; set; } = new List<FanProfile>();
		}

		public static bool FanEcSupported => SupportFlag(1);

		public static bool FanProfilesSupported => SupportFlag(2);

		public static List<string> SupportedFanModes => BiosCommands.Names(BiosCommands.FAN_METHOD, BiosCommands.FAN_GET_MODES);

		public static ECVersion CurrentEcVersion => (ECVersion)ReadWriteControl.ReadEc(BiosCommands.EC_REGISTER_VERSION);

		public static string GetCurrentBiosFanModeName()
		{
			byte[] reply = BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_GET_CURRENT_MODE);
			List<string> modes = SupportedFanModes;
			return (reply != null && reply.Length > 1 && reply[1] < modes.Count) ? modes[reply[1]] : string.Empty;
		}

		//Modes are found by the names the BIOS reports; an unknown name gives false.
		public static bool SetFanMode(string fanMode)
		{
			int index = SupportedFanModes.IndexOf(fanMode);
			return index >= 0 && BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_SET_MODE, (byte)index) != null;
		}

		public static bool SetFanOffConfiguration(string fanMode, bool isFanOff)
		{
			int index = SupportedFanModes.IndexOf(fanMode);
			return index >= 0 && BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_SET_FAN_OFF, (byte)index, (byte)(isFanOff ? 1 : 0)) != null;
		}

		//An unknown mode name gives an empty profile.
		public static FanProfile GetSelectedFanProfile(string fanMode)
		{
			int index = SupportedFanModes.IndexOf(fanMode);
			byte[] reply = index < 0 ? null : BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_GET_PROFILE, (byte)index);
			if (reply == null || reply.Length < 6)
				return new FanProfile();
			return new FanProfile
			{
				Name = fanMode,
				MinTemperature = reply[1],
				MaxTemperature = reply[2],
				MinDutyCycle = reply[3],
				MaxDutyCycle = reply[4],
				FanOff = reply[5] == 1
			};
		}

		public static List<string> SupportedFanTypes()
		{
			return BiosCommands.Names(BiosCommands.FAN_METHOD, BiosCommands.FAN_GET_TYPES);
		}

		//Each value of each fan's curve is one command; an unknown fan type or a refused command
		//gives false.
		public static bool SetFanCustom(AllFanSettings fanSettings)
		{
			if (fanSettings?.FanSettings == null || fanSettings.FanSettings.Count == 0)
				return false;
			List<string> fanTypes = SupportedFanTypes();
			foreach (FanProfile fan in fanSettings.FanSettings)
			{
				int index = fanTypes.IndexOf(fan.Name);
				if (index < 0)
					return false;
				int[] values = { fan.MinTemperature, fan.MaxTemperature, fan.MinDutyCycle, fan.MaxDutyCycle };
				for (byte parameter = BiosCommands.FAN_PARAM_MIN_TEMPERATURE; parameter <= BiosCommands.FAN_PARAM_MAX_DUTY_CYCLE; parameter++)
				{
					if (BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_SET_CUSTOM, (byte)index, parameter, (byte)values[parameter]) == null)
						return false;
				}
			}
			return true;
		}

		//One entry per fan, named by its fan type.
		public static List<FanSpeed> GetFanSpeed()
		{
			var speeds = new List<FanSpeed>();
			byte[] reply = BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_GET_SPEED);
			if (reply == null || reply.Length < 2)
				return speeds;
			List<string> fanTypes = SupportedFanTypes();
			for (int i = 0; i < reply[1] && 3 + 2 * i < reply.Length; i++)
			{
				speeds.Add(new FanSpeed
				{
					Name = i < fanTypes.Count ? fanTypes[i] : string.Empty,
					Speed = reply[2 + 2 * i] | (reply[3 + 2 * i] << 8)
				});
			}
			return speeds;
		}

		public static int GetCPUTemprature() => ReadWriteControl.ReadEc(BiosCommands.EC_REGISTER_CPU_TEMPERATURE);

		public static int GetIntegratedGPUTemprature() => ReadWriteControl.ReadEc(BiosCommands.EC_REGISTER_IGPU_TEMPERATURE);

		public static int GetDiscreteGPUTemprature() => ReadWriteControl.ReadEc(BiosCommands.EC_REGISTER_DGPU_TEMPERATURE);

		private static bool SupportFlag(int offset)
		{
			byte[] reply = BiosCommands.Call(BiosCommands.FAN_METHOD, BiosCommands.FAN_GET_SUPPORT);
			return reply != null && reply.Length > offset && reply[offset] == 1;
		}
	}
}
