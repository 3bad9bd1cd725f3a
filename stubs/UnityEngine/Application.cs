// Stand-in for UnityEngine.Application (Unity engine, not available here): the data folder (set by the host), version, identifier, platform (the host is an Android device), Quit (sets QuitRequested) and OpenURL (printed).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string version { get { return "1.0.0"; } }
		public static string identifier { get { return "com.velrilix.millionaire"; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		// Off-line with MILLIONAIRE_OFFLINE=1, as the server stand-in is; tests may set it.
		public static NetworkReachability internetReachability { get; set; } = Environment.GetEnvironmentVariable("MILLIONAIRE_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

		// Set by Quit(); the host stops its frame loop when it sees it.
		public static bool QuitRequested { get; set; }

		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			Engine.ApplicationQuit();
			PlayerPrefs.Save();
		}

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}
}
