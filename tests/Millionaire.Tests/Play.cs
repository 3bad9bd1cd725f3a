using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the host does, through the host's own registration of the prefab and scenes, stepping frames
// as fast as they go. One data folder serves the whole test run, as the game keeps its paths once read.
public static class Play
{
	public const float Frame = 1f / 60f;
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "millionaire-tests-" + Guid.NewGuid().ToString("N"));

	static Play()
	{
		Application.persistentDataPath = DataPath;
		AppDomain.CurrentDomain.ProcessExit += (sender, args) => { try { Directory.Delete(DataPath, true); } catch (IOException) { } };
	}

	// Starts the program at Splash. fresh: as a first start on this machine (no player data, prefs or server state).
	public static void Start(bool fresh = true)
	{
		Stop();
		if (fresh) Forget();
		Directory.CreateDirectory(DataPath);
		Scenes.Register();
		SceneManager.LoadScene("Splash");
	}

	// Ends the program: every object goes, the database's writes end, no guided step stays on and the sign-in providers
	// the game registered at its start go with the credentials read for them, as when the process ends.
	public static void Stop()
	{
		Engine.Reset();
		Drain();
		FTUEManager.ClearCallbacks();
		FTUEManager.Abort();
		((List<IAuthProvider>)typeof(AuthenticationStore).GetField("providers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		typeof(AuthenticationStore).GetField("state", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// What a first start finds: the game keeps its database open across starts in one process, so its rows go.
	static void Forget()
	{
		if (File.Exists(Database.DBPath))
		{
			List<string> tables = new List<string>();
			using (var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Database.DBPath + ";Pooling=False"))
			{
				connection.Open();
				var command = connection.CreateCommand();
				command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'";
				using (var reader = command.ExecuteReader()) while (reader.Read()) tables.Add(reader.GetString(0));
			}
			foreach (string table in tables)
				if (!table.Contains("migration")) Database.NonQuery("DELETE FROM \"" + table + "\"");
			// a new database holds the bundled question packs (a migration stores them)
			QuestionStore.LoadInitialQuestions(false);
			Drain();
		}
		Directory.CreateDirectory(DataPath);
		foreach (string file in Directory.GetFiles(DataPath))
			if (Path.GetFileName(file) != Path.GetFileName(Database.DBPath)) File.Delete(file);
		PlayerPrefs.DeleteAll();
		Facebook.Unity.FB.LogOut();
	}

	static void Drain()
	{
		while (Database.QueueLength > 0) System.Threading.Thread.Sleep(1);
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step(Frame);
	}

	// Steps frames until the condition holds; fails the test after the given game time.
	public static void Until(Func<bool> condition, float seconds = 120f, string what = null)
	{
		for (float t = 0; t < seconds; t += Frame)
		{
			if (condition()) return;
			Engine.Step(Frame);
		}
		Assert.Fail("timed out waiting for " + (what ?? "the condition") + " (scene " + Scene + ")");
	}

	// A first start, signed in as a guest, up to the Lobby (or, not fresh, the next start on this machine).
	public static void ToLobby(bool fresh = true)
	{
		Start(fresh);
		UntilLobby();
	}

	// Steps frames until the Lobby is on screen, then half a second more.
	public static void UntilLobby()
	{
		Until(() => Scene == "Lobby" && Object.FindObjectOfType<LobbyController>() != null, what: "the Lobby");
		Frames(30);
	}
}
