// Stand-in for the VelrilixServices library's FileSystem helper (the maker's library, not available here):
// SetNoBackupFlag keeps a file out of the device's cloud backup (iOS); there is no such backup on this platform,
// so it does nothing.
namespace VelrilixServices
{
	public static class FileSystem
	{
		public static void SetNoBackupFlag(string path)
		{
		}
	}
}
