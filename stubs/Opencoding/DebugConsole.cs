// Stand-in for the Opencoding debug console's DebugConsole (Opencoding.Console, a Unity store asset, not available here): there is no on-screen console, so what it shows goes to standard output.
namespace Opencoding.Console
{
	public static class DebugConsole
	{
		public static void Log(string message)
		{
			System.Console.WriteLine(message);
		}
	}
}
