using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

// The Unity player's part: the data folder, the registered prefab and scenes, Splash first, then frames at about
// 60 a second until Application.Quit; each line on standard input is a debug console command, `quit` or its end stops.
public static class Program
{
	const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
		Directory.CreateDirectory(Application.persistentDataPath);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Scenes.Register(name => Console.Out.WriteLine("Scene: " + name));
		SceneManager.LoadScene("Splash");

		Stopwatch clock = Stopwatch.StartNew();
		double next = 0;
		while (!Application.QuitRequested)
		{
			Engine.Step(FrameTime);

			string command;
			while (lines.TryTake(out command))
			{
				if (command.Trim() == "quit") Application.Quit();
				else CommandHandlers.ExecuteCommand(command);
			}
			if (lines.IsCompleted) Application.Quit();

			next += FrameTime;
			double wait = next - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		}
		// the player ends the process (the game's own threads, e.g. the database's, end with it)
		Environment.Exit(0);
		return 0;
	}
}
