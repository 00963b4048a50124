namespace PerformanceTuningLibrary
{
	//Embedded controller firmware generations, as the EC version register reports them.
	public enum ECVersion
	{
		V0 = 0,
		V1 = 1,
		V4 = 4,
		NSS = 0x10,
		NF = 0x20
	}

	//Reads embedded controller registers through the BIOS.
	public static class ReadWriteControl
	{
		//Set by each read: true when the reply carried data.
		public static bool isDataFound;

		public static byte ReadEc(byte register)
		{
			byte[] reply = BiosCommands.Call(BiosCommands.EC_METHOD, BiosCommands.EC_READ, register);
			isDataFound = reply != null && reply.Length > 1;
			return isDataFound ? reply[1] : (byte)0;
		}
	}
}
