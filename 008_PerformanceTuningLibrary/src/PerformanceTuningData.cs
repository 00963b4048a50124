using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PerformanceTuningLibrary
{
	//Platform power limits: PL1 and PL2 in watts, and the PL1 time window in seconds.
	[DataContract]
	public class PowerSetting
	{
		[DataMember]
		public int PowerLimit1 { get; set; }
		[DataMember]
		public int PowerLimit2 { get; set; }
		[DataMember]
		public int PowerLimit1TimeWindow { get; set; }
	}

	//A power profile as the BIOS names it, with its settings.
	[DataContract]
	public class PowerProfile
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public PowerSetting Settings { get; set; }
	}

	//A fan curve: temperatures in degrees Celsius and duty cycles in percent; Name is a fan mode,
	//or a fan type inside AllFanSettings.
	[DataContract]
	public class FanProfile
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public int MinTemperature { get; set; }
		[DataMember]
		public int MaxTemperature { get; set; }
		[DataMember]
		public int MinDutyCycle { get; set; }
		[DataMember]
		public int MaxDutyCycle { get; set; }
		[DataMember]
		public bool FanOff { get; set; }
	}

	//A fan's name and its speed in RPM.
	[DataContract]
	public class FanSpeed
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public int Speed { get; set; }
	}
}
