// Stand-in for Velrilix.Legacy.VelrilixDevice (the maker's legacy library, not available here): the platform name the
// game reports to the server (the operating system this program runs on: "linux", "windows" or "osx").
using System.Runtime.InteropServices;

namespace Velrilix.Legacy
{
	public static class VelrilixDevice
	{
		public static string GetPlatform()
		{
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				return "windows";
			}
			if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
			{
				return "osx";
			}
			return "linux";
		}
	}
}
