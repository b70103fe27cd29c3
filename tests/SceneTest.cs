using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game's scene fresh in its own data folder, as the example does, and plays it
/// through frames and presses.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

	protected static PlayerData Data { get { return Singletons.pl.data; } }

	protected void Start()
	{
		Scene.Build(folder);
		Frames(1);
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.RunFrame(0.05f);
	}

	protected static void Seconds(float seconds) { Frames((int)Math.Round(seconds * 20)); }

	protected static void Press(string name, int index = 0) { Assert.Null(Scene.Press(name, index)); }

	protected static void Background(bool pause)
	{
		Engine.SendMessage("OnApplicationPause", pause);
		Engine.SendMessage("OnApplicationFocus", !pause);
	}

	protected static bool Shown(string name) { return Scene.Visible().Any(go => go.name == name); }

	protected static string[] Texts(string name)
	{
		return Scene.Visible().Where(go => go.name == name).Select(go => go.GetComponent<TextMeshProUGUI>().text).ToArray();
	}

	protected static string Text(string name, int index = 0) { return Texts(name)[index]; }

	/// <summary>Sets item and crew levels, then refreshes the screen as a purchase would.</summary>
	protected static void Levels(int[] items, int[] crew = null, long cash = 100)
	{
		for (int i = 0; i < items.Length; i++)
			Data.CP.itemLevels[i] = items[i];
		for (int i = 0; crew != null && i < crew.Length; i++)
			Data.CP.crewLevels[i] = crew[i];
		Data.CP.cash = cash;
		Singletons.top.UpdateDisplay();
	}

	public void Dispose() { Directory.Delete(folder, true); }
}
