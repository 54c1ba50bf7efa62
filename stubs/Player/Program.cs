// Stand-in for Unity's player (the engine is not rebuilt): the program's start. Options, then the game's first scene, then commands from stdin or --script; stdout holds only the commands' output.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextWriter output = Console.Out;
			Console.SetOut(Console.Error);
			string script = null;
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--script": script = value; i++; break;
					case "--data": EngineHost.DataPath = value; i++; break;
					case "--resources": EngineHost.ResourceOverlays.Add(value); i++; break;
					case "--frame": Commands.FrameTime = float.Parse(value, CultureInfo.InvariantCulture); i++; break;
					default: Console.Error.WriteLine("usage: Player [--script FILE] [--data DIR] [--resources DIR]... [--frame SECONDS]"); return 2;
				}
			}
			Commands.Boot();
			using (TextReader input = script != null ? new StreamReader(script) : Console.In)
			{
				string line;
				while (!Commands.Quit && (line = input.ReadLine()) != null)
				{
					string result = Commands.Run(line);
					if (result == null) continue;
					output.WriteLine(result);
					output.Flush();
				}
			}
			return 0;
		}
	}
}
