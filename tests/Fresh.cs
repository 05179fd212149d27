using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using DorreMex.Framework.Controls;
using DorreMex.Framework.PatternsAndStructures;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a test on a new engine: no objects, a save file of its own, no open popup, a new control
// manager (a plain singleton that outlives scenes), what the stand-ins print kept in Log, and numbers
// read with '.' as the game's texts write them.
public static class Fresh
{
	public static StringWriter Log;

	public static void Engine(RuntimePlatform platform = RuntimePlatform.Android)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Host.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		Restart(platform);
	}

	// A new run of the program on the same save file.
	public static void Restart(RuntimePlatform platform = RuntimePlatform.Android)
	{
		Host.Reset();
		Host.Platform = platform;
		MNPopup.Open.Clear();
		typeof(Singleton<ControlManager>).GetField("s_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Log = new StringWriter();
		Console.SetOut(Log);
	}

	public static GameScene Game(RuntimePlatform platform = RuntimePlatform.Android)
	{
		Engine(platform);
		return Started();
	}

	// Builds the start program's scene and lets it reach the landing screen.
	public static GameScene Started()
	{
		GameScene scene = GameScene.Build();
		GameScene.Run(1f);
		return scene;
	}
}
