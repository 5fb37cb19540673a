// The Unity player's part: it sets the engine up, loads the first scene, and runs the commands a
// user types (see shared/DESIGN.md "The example").
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Player
{
	// sets up a fresh engine with the game's scenes and loads the first one
	public static void Start(string saveFile, int seed, bool demo)
	{
		Engine.Reset();
		UnityEngine.Random.seed = seed;
		Application.dataPath = Path.Combine(AppContext.BaseDirectory, "data");
		MinigameAPIWrapper.StorageFile = saveFile;
		Scenes.Register(demo);
		Engine.LoadFirstLevel(Scenes.First);
	}

	// runs commands until quit or the end of the input
	public static void Run(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null)
			if (!Command(line)) break;
	}

	// runs one command; false at quit
	public static bool Command(string line)
	{
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		line = line.Trim();
		if (line.Length == 0) return true;
		Engine.Output("> " + line);
		string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "quit": return false;
			case "wait": Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "frames": Engine.Frames(int.Parse(arg)); break;
			case "key": Engine.PressKey(Key(arg)); Engine.Step(); break;
			case "hold": Engine.SetKey(Key(arg), true); break;
			case "release": Engine.SetKey(Key(arg), false); break;
			default: Engine.Output("unknown command: " + words[0]); break;
		}
		return true;
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
}
