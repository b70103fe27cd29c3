using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene with the data folder set to the current folder, runs frames, then
/// reads one command a line from standard input and prints the screen after each.
/// </summary>
public static class Program
{
	static void Run(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds * 20); i++)
		{
			Thread.Sleep(50);
			Engine.RunFrame(0.05f);
		}
	}

	static void Background(bool pause)
	{
		Engine.SendMessage("OnApplicationPause", pause);
		Engine.SendMessage("OnApplicationFocus", !pause);
	}

	public static void Main()
	{
		Scene.Build(Directory.GetCurrentDirectory());
		Run(0.5f);
		Console.WriteLine(Scene.Screen());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "wait")
				Run(float.Parse(words[1], CultureInfo.InvariantCulture));
			else if (words[0] == "pause" || words[0] == "resume")
				Background(words[0] == "pause");
			else
				Console.WriteLine(Scene.Press(words[0], words.Length > 1 ? int.Parse(words[1]) : 0) ?? "");
			Console.WriteLine(Scene.Screen());
		}
		Background(true);
	}
}
