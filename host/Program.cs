using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The Unity player's part: the data folder, the registered prefab and scenes, Splash first, then frames at about
// 60 a second until Application.Quit; each line on standard input is the phone's part (`screen`, `tap <name>`, `back`, `pause`,
// `resume`) or a debug console command, `quit` or its end stops.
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
			while (lines.TryTake(out command)) Run(command);
			if (lines.IsCompleted) Application.Quit();

			next += FrameTime;
			double wait = next - clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		}
		// the player ends the process (the game's own threads, e.g. the database's, end with it)
		Environment.Exit(0);
		return 0;
	}

	// A typed line, between two frames: what the phone gives the game (the screen, a touch, the back key, the background) or a console command.
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(' ', 2);
		switch (words[0])
		{
			case "quit": Application.Quit(); break;
			case "screen": PrintScreen(); break;
			case "tap": Tap(words.Length > 1 ? words[1].Trim() : ""); break;
			case "back": Input.ReleaseKey(KeyCode.Escape); break;
			case "pause": Engine.ApplicationPause(true); break;
			case "resume": Engine.ApplicationPause(false); break;
			default: CommandHandlers.ExecuteCommand(line); break;
		}
	}

	// The plain renderer: each text shown and each button a tap reaches, one a line, by its path of object names.
	static void PrintScreen()
	{
		foreach (Component c in Object.FindObjectsOfType<Component>())
		{
			if (c is Text text && text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)) Console.Out.WriteLine(PathOf(c.transform) + ": " + text.text.Replace("\n", " / "));
			else if (c is Button button && button.isActiveAndEnabled) Console.Out.WriteLine(PathOf(c.transform) + (button.interactable ? " [button]" : " [button, not interactable]"));
		}
	}

	// A touch on the topmost (last drawn) button on screen whose path ends with the name: Unity's Button clicks only while
	// interactable, and a JButton's own click then asks its Interactable and UIInput.
	static void Tap(string name)
	{
		Button target = null;
		foreach (Button button in Object.FindObjectsOfType<Button>())
			if (button.isActiveAndEnabled && ("/" + PathOf(button.transform)).EndsWith("/" + name)) target = button;
		if (target == null) Console.Out.WriteLine("Nothing to tap: no button on screen ends with '" + name + "' (see `screen`)");
		else if (target.interactable) target.onClick.Invoke();
	}

	// Objects of one name under one parent (copies of a prefab: the lobby's tabs, the box cells) are told apart by their
	// order, as in NavigationBarCell(Clone)[2].
	static string PathOf(Transform t)
	{
		if (t.parent == null) return t.name;
		int same = 0, index = 0;
		foreach (Transform sibling in t.parent)
		{
			if (sibling == t) index = same;
			if (sibling.name == t.name) same++;
		}
		return PathOf(t.parent) + "/" + t.name + (same > 1 ? "[" + index + "]" : "");
	}
}
