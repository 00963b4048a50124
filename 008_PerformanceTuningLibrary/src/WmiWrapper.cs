using System;
using System.Management;
using System.Linq;

namespace PerformanceTuningLibrary
{
	//Helper class that handles creation of WMI requests and then parsing of results.
	static class WmiWrapper
	{
		private const string WMI_SCOPE = @"root\WMI";
		private const string CISD_WMI_PATH = "CISD_WMI";
		private const string SYSTEM_INFORMATION_QUERY = "SELECT * FROM MS_SystemInformation";
		private const string BIOS_VERSION_KEY = "BIOSVersion";
		//Creates a new WMI request, executes it, and returns the result as a byte array.
		public static byte[] WmiCall(string CommandName, byte[] Parameters)
		{
			object[] PCommand = new object[1];
			ManagementClass mclass = null;
			try
			{
				// Only the first four bytes of Parameters are sent, read in machine byte order;
				// fewer than four bytes throws, and the catch turns that into an empty result.
				PCommand[0] = BitConverter.ToUInt32(Parameters, 0);
                ConnectionOptions options = new ConnectionOptions();
				ManagementScope scope = new ManagementScope(WMI_SCOPE, options); //Set WMI query scope to root\WMI
				ManagementPath path = new ManagementPath(CISD_WMI_PATH); //Set class path to CISD_WMI (stored in ACPI table by BIOS, needs to be
																		 //registered with Windows for access.
                mclass = new ManagementClass(scope, path, null); //Create Managament object using class path and scope defined above
				ManagementBaseObject inParams = mclass.Methods[CommandName].InParameters; //Get input parameters, which is one 32 bit integer.
				inParams["Cmd"] = PCommand[0]; //Assign input parameter
					// Only the first instance is used; with no instances the loop never runs and
					// the method falls through to the empty result below.
					foreach (ManagementObject managementObject in mclass.GetInstances().OfType<ManagementObject>())
					{                         //Execute query and return parsed results.
						return ParseResult(managementObject.InvokeMethod(CommandName, inParams, null));
					}
			}
			catch
			{
				return new byte[0];
			}
			finally
			{
				//Make sure to dispose class whether query succeeds or fails to avoid locking out other requests.
				if (mclass != null)
				{
					// This runs after the return value inside the try has already been computed,
					// so the reply is parsed before the class is released.
					mclass.Dispose();
				}
			}
			return new byte[0]; //If query fails, return empty byte array.
		}

		//Parses results, extracting the 'Data' class and then the byte array that contains the desired response.
		private static byte[] ParseResult(ManagementBaseObject result)
		{
			// Empty means the reply had no Data property or no Bytes array, so callers cannot tell
			// this apart from a failed call.
			foreach (PropertyData PD in result.Properties)
			{
				if (PD.Name.Equals("Data"))
				{
					foreach (PropertyData bytesProperty in ((ManagementBaseObject)PD.Value).Properties)
					{
						if (bytesProperty.Name.Equals("Bytes"))
						{
							// A Bytes value of any other type, or null, which makes GetType throw,
							// does not yield data.
							if (bytesProperty.Value.GetType() == typeof(byte[]))
							{
								return (byte[])bytesProperty.Value;
							}
							return new byte[0];
						}
					}
					return new byte[0];
				}
			}
			return new byte[0];
		}
		//Helper function to return the string of the current BIOS version.
		public static string GetBiosString()
		{
			try
			{
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMI_SCOPE, SYSTEM_INFORMATION_QUERY))
				{
					// The first MS_SystemInformation instance wins; a null BIOSVersion throws and
					// yields the empty string.
					foreach (ManagementObject mgmObj in searcher.Get().OfType<ManagementObject>())
						return mgmObj[BIOS_VERSION_KEY].ToString();
				}
			}
			catch
			{
			}
			return string.Empty;
		} //if query fails, return empty string.
	}
}
