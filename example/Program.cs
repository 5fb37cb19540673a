// Starts the game: dotnet run --project example [--script FILE] [--save FILE] [--seed N] [--demo]
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string script = null, save = "portal.save";
		int seed = 0;
		bool demo = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--script": script = args[++i]; break;
				case "--save": save = args[++i]; break;
				case "--seed": seed = int.Parse(args[++i]); break;
				case "--demo": demo = true; break;
				// Any unrecognised argument ends startup with exit code 2, before the engine is
				// set up.
				default: Console.Error.WriteLine("unknown option: " + args[i]); return 2;
			}
		}
		// The save path is resolved against the current directory at launch.
		Player.Start(Path.GetFullPath(save), seed, demo);
		// Without --script, commands are read from standard input until "quit" or end of input.
		using (TextReader input = script != null ? File.OpenText(script) : Console.In) Player.Run(input);
		return 0;
	}
}
