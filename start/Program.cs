// The start program plays the Unity player's part: it builds the scene (GameScene), runs frames at a
// fixed step, passes the commands read from standard input as the player's input, one a line, and
// prints what the screen shows after each. The stand-ins print popups, ads, shares, URLs and
// analytics as they happen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using DorreMex.Collision;
using DorreMex.Framework.Math;

public static class Program
{
	/// <summary>
	/// Seconds of game time run after the scene is built and after each command that acts on the
	/// game, so its effects have settled before the screen is printed.
	/// </summary>
	private const float c_SettleTime = 2f;
	private const string c_Usage = "commands: swipe left|right|up|down, tap, back, click <button>, answer <button>, wait <seconds>, quit";

	public static void Main()
	{
		GameScene scene = GameScene.Build();
		GameScene.Run(c_SettleTime);
		Print(scene);

		string line;
		// Reading stops at the end of input or once Host.QuitRequested is set, which
		// Application.Quit does, whether the quit command or game code calls it.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Execute(scene, line.Trim());
			// After a quit the screen is not printed again.
			if (!Host.QuitRequested)
				Print(scene);
		}
		// At the end of input without a quit, Application.Quit still runs so player prefs are
		// saved as on an explicit quit.
		if (!Host.QuitRequested)
			Application.Quit();
	}

	private static void Execute(GameScene scene, string line)
	{
		// The command is everything before the first space and the argument is the trimmed rest:
		// "click  play" gives "click" and "play", while "tap" gives an empty argument.
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

		switch (command)
		{
			case "swipe":
				Vector2 direction;
				// An unknown direction prints the usage and returns before any frames run.
				if (!s_Directions.TryGetValue(argument, out direction))
				{
					Console.WriteLine(c_Usage);
					return;
				}
				GameScene.Swipe(direction);
				break;
			case "tap":
				GameScene.Tap();
				break;
			case "back":
				GameScene.Back();
				break;
			case "click":
				// An unknown name lists the known buttons, and a known one that scene.Click
				// refuses is reported; both return without running frames.
				if (!scene.m_Buttons.ContainsKey(argument))
				{
					Console.WriteLine("buttons: " + string.Join(", ", scene.m_Buttons.Keys));
					return;
				}
				if (!scene.Click(argument))
				{
					Console.WriteLine(argument + " is not on the screen");
					return;
				}
				break;
			case "answer":
				if (!MNPopup.Answer(argument))
					Console.WriteLine("no open popup has the button " + argument);
				break;
			case "wait":
				// Runs the given seconds and returns, so the settle run is skipped; the invariant
				// culture makes a dot the decimal point, as in "wait 0.5".
				GameScene.Run(float.Parse(argument, CultureInfo.InvariantCulture));
				return;
			case "quit":
				Application.Quit();
				return;
			default:
				Console.WriteLine(c_Usage);
				return;
		}
		// Reached only by swipe, tap, back, a successful click and answer, whether or not the
		// answer matched a button.
		GameScene.Run(c_SettleTime);
	}

	private static readonly Dictionary<string, Vector2> s_Directions = new Dictionary<string, Vector2> {
		{ "left", Vector2.left }, { "right", Vector2.right }, { "up", Vector2.up }, { "down", Vector2.down },
	};

	private static void Print(GameScene scene)
	{
		UIBehaviour ui = scene.m_UI;
		// Decides whether the map shows risen tiles instead of the level layout.
		bool gameOver = scene.m_Flow.GetCurrentScreen() == ui.m_GameOverScreen;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
			"[screen {0}] {1} | {2} | timer {3:0.00} | water {4:0.0} | volume {5} | {6}{7}",
			scene.m_Flow.GetCurrentScreen().name, ui.m_Level.text, ui.m_BestText.text, ui.m_Timer.fillAmount,
			Shader.GetGlobalFloat("g_WaterLevel"), AudioListener.volume, UnityEngine.Object.FindObjectOfType<DebugSeed>().text,
			ui.m_GrayFilter.activeSelf ? " | filter on" : string.Empty));

		MapBehaviour map = UnityEngine.Object.FindObjectOfType<MapBehaviour>();
		// Positions of tiles whose Animator reports "Rise"; the Animator's GetBool also counts a
		// "Rise" trigger that is still pending.
		HashSet<IntVector2> risen = new HashSet<IntVector2>();
		foreach (Transform child in map.GetTilesTransform())
		{
			TileBehaviour tile = child.GetComponent<TileBehaviour>();
			if (tile.GetComponent<Animator>().GetBool("Rise"))
				risen.Add(tile.GetLogic().Position);
		}

		IntVector2 penguinTile = scene.CharacterTile();
		StringBuilder text = new StringBuilder();
		// Rows print from y = Height + 1 down to 0, so larger y is higher on screen, and columns
		// run from 0 to Width + 1, so a map with Width 3 prints 5 characters a row.
		for (int y = map.Height + 1; y >= 0; y--)
		{
			for (int x = 0; x <= map.Width + 1; x++)
			{
				IntVector2 position = new IntVector2(x, y);
				// After game over only risen tiles show, as X; otherwise the penguin's P covers
				// whatever tile lies under it.
				if (gameOver)
					text.Append(risen.Contains(position) ? 'X' : ' ');
				else
					text.Append(position == penguinTile ? 'P' : TileChar(map.GetLogic().GetTile(x, y)));
			}
			text.Append('\n');
		}
		Console.Write(text.ToString());
	}

	/// <summary>
	/// Any tile type not listed prints as '.'.
	/// </summary>
	private static char TileChar(Tile tile)
	{
		switch (tile.GetTileType())
		{
			case Tile.TileType.Death: return '~';
			case Tile.TileType.Obstacle: return '#';
			case Tile.TileType.Objective: return 'G';
			case Tile.TileType.Start: return 'S';
			default: return '.';
		}
	}
}
