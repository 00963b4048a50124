/*
 * Reads and sets the platform power limits by sending POWER_METHOD commands through
 * BiosCommands.Call and parsing the byte replies, with no state kept between calls. A failed call
 * or a reply too short to parse turns into a default value (false, a PowerSetting of zeros or an
 * empty list), not an exception. ApplyBiosPowerProfile reads the profile list again to turn a name
 * into the index the BIOS expects, so names and indexes follow the order of that reply.
 */
using System.Collections.Generic;
using System.Linq;

namespace PerformanceTuningLibrary
{
	//Reads and sets the platform power limits through the BIOS.
	public static class PowerLevelControl
	{
		public static bool PowerLevelControlSupported
		{
			get
			{
				byte[] reply = BiosCommands.Call(BiosCommands.POWER_METHOD, BiosCommands.POWER_GET_SUPPORT);
				// Byte 1 is the supported flag; any value other than 1, a one-byte reply or a
				// failed call reads as unsupported.
				return reply != null && reply.Length > 1 && reply[1] == 1;
			}
		}

		public static PowerSetting GetCurrentPowerSettings()
		{
			byte[] reply = BiosCommands.Call(BiosCommands.POWER_METHOD, BiosCommands.POWER_GET_CURRENT);
			// Length 4 covers the status and the three limit bytes; a shorter reply or a failed
			// call gives a PowerSetting whose fields all stay 0.
			return (reply == null || reply.Length < 4) ? new PowerSetting() : ToPowerSetting(reply, 1);
		}

		public static List<PowerProfile> GetSupportedPowerProfiles()
		{
			var profiles = new List<PowerProfile>();
			byte[] reply = BiosCommands.Call(BiosCommands.POWER_METHOD, BiosCommands.POWER_GET_PROFILES);
			if (reply == null || reply.Length < 2)
				return profiles;
			int offset = 2;
			// Each record is PL1, PL2, time window, name length, name, and offset + 3 < Length
			// makes sure the name-length byte exists before it is read. For example, reply {0, 1,
			// 15, 25, 28, 3, 'E', 'c', 'o'} gives one profile "Eco" with 15 W, 25 W and 28 s, and
			// offset moves from 2 to 9.
			for (int i = 0; i < reply[1] && offset + 3 < reply.Length; i++)
			{
				profiles.Add(new PowerProfile
				{
					Settings = ToPowerSetting(reply, offset),
					Name = System.Text.Encoding.ASCII.GetString(reply, offset + 4, reply[offset + 3])
				});
				offset += 4 + reply[offset + 3];
			}
			return profiles;
		}

		//Values outside 0 to 255 do not fit the command and are refused.
		public static bool SetCustomPowerSetting(PowerSetting setting)
		{
			// The byte casts below are lossless only because of this check; without it, 300 W
			// would be sent as 44.
			if (setting == null || new[] { setting.PowerLimit1, setting.PowerLimit2, setting.PowerLimit1TimeWindow }.Any(v => v < 0 || v > byte.MaxValue))
				return false;
			return BiosCommands.Call(BiosCommands.POWER_METHOD, BiosCommands.POWER_SET_CUSTOM,
				(byte)setting.PowerLimit1, (byte)setting.PowerLimit2, (byte)setting.PowerLimit1TimeWindow) != null;
		}

		//The profile is found by the name the BIOS reports; an unknown name gives false.
		public static bool ApplyBiosPowerProfile(string name)
		{
			// The position in this freshly read list is the index POWER_APPLY_PROFILE takes.
			// Matching is exact and case-sensitive, and a failed profile read gives an empty list
			// and so -1.
			int index = GetSupportedPowerProfiles().FindIndex(p => p.Name == name);
			if (index < 0)
				return false;
			return BiosCommands.Call(BiosCommands.POWER_METHOD, BiosCommands.POWER_APPLY_PROFILE, (byte)index) != null;
		}

		private static PowerSetting ToPowerSetting(byte[] reply, int offset)
		{
			// Reads three consecutive bytes from offset, so each limit is 0 to 255, and the caller
			// must ensure that offset + 2 is inside the reply.
			return new PowerSetting { PowerLimit1 = reply[offset], PowerLimit2 = reply[offset + 1], PowerLimit1TimeWindow = reply[offset + 2] };
		}
	}
}
