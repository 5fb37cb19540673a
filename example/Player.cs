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
			case "show": Show(); break;
			case "hover": if (Point(arg)) Engine.Step(); break;
			case "click":
				if (!Point(arg)) break;
				GUI.HostClick(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
				// one frame takes the click, the next lets the scripts answer it, the last draws the answer
				Engine.Frames(3);
				break;
			case "type": GUI.HostType(arg); Engine.Step(); break;
			case "portal": Portal(arg.Split(' ')); break;
			// the web page's call to the player
			case "page": LCGame.Inst.InstructionsVisible(arg == "instructions on"); Engine.Step(); break;
			default: Engine.Output("unknown command: " + words[0]); break;
		}
		return true;
	}

	// prints the screen size, what the last frame drew, front first, and the sounds playing
	static void Show()
	{
		Engine.Output("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : ""));
		foreach (GUI.Entry e in GUI.Screen)
			Engine.Output(string.Format(CultureInfo.InvariantCulture, "  {0,-6} {1}  at {2:0},{3:0} size {4:0}x{5:0}{6}",
				e.kind, e.kind == "text" || e.kind == "input" ? "\"" + e.content + "\"" : e.content, e.rect.x, e.rect.y, e.rect.width, e.rect.height,
				e.alpha < 0.99f ? string.Format(CultureInfo.InvariantCulture, "  alpha {0:0.##}", e.alpha) : ""));
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
		{
			AudioSource source = (AudioSource)o;
			if (source.isPlaying) Engine.Output("  sound  " + source.clip.name);
		}
	}

	// moves the mouse to the middle of the image drawn last frame under that name
	static bool Point(string name)
	{
		GUI.Entry entry = GUI.Screen.Find(e => (e.kind == "image" || e.kind == "button") && e.content == name);
		if (entry == null)
		{
			Engine.Output("nothing named " + name + " on the screen");
			return false;
		}
		Engine.SetMouse(entry.rect.x + entry.rect.width / 2, Screen.height - (entry.rect.y + entry.rect.height / 2));
		return true;
	}

	static void Portal(string[] words)
	{
		MinigameAPIWrapper portal = (MinigameAPIWrapper)UnityEngine.Object.FindObjectOfType(typeof(MinigameAPIWrapper));
		if (words[0] == "pause") portal.HostPause(words.Length > 1 && words[1] == "on");
		else if (words[0] == "volume") portal.HostVolume(float.Parse(words[1], CultureInfo.InvariantCulture));
		Engine.Step();
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
}
