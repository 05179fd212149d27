/*
 * End-to-end tests drive a started game scene with clicks, swipes, taps and simulated frame time,
 * then check screens, the character's tile, saved profile values and the lines the game prints to
 * the captured log. Saved, Tutorial and Level1 build the starting state, and Lose forces a defeat
 * from the landing or game-over screen. Slide, Find and Solve replay the ice rule on the map
 * logic, so a test can pick a swipe whose outcome it already knows. Every test restarts the shared
 * static engine through Fresh, so tests depend on the assembly-wide setting that stops them
 * running in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using DorreMex.Collision;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Math;
using Xunit;

public class GameJobsTest
{
	/// <summary>
	/// Find and Solve try the directions in this fixed order, so when several swipes fit, Find
	/// returns the first one in this list.
	/// </summary>
	static readonly Vector2[] s_Swipes = { Vector2.left, Vector2.right, Vector2.up, Vector2.down };

	#region Helpers

	// A started game whose save holds the tutorial as done and these values.
	static GameScene Saved(int best = 0, int sound = 1, int askToRate = 1)
	{
		// Fresh.Engine starts an empty save file of its own, so the values have to be written
		// after it. They are saved before Fresh.Started builds the scene, because the profile
		// reads them at start.
		Fresh.Engine();
		PlayerPrefs.SetInt("TutorialDone", 1);
		PlayerPrefs.SetInt("BestScore", best);
		PlayerPrefs.SetInt("SoundEnabled", sound);
		PlayerPrefs.SetInt("ShouldAskToRate", askToRate);
		PlayerPrefs.Save();
		return Fresh.Started();
	}

	/// <summary>
	/// The save has no tutorial flag, so Play opens the scripted tutorial level. The extra second
	/// of simulated time lets that level appear before the test checks it.
	/// </summary>
	static GameScene Tutorial()
	{
		GameScene s = Fresh.Game();
		Assert.True(s.Click("Play"));
		GameScene.Run(1f);
		return s;
	}

	/// <summary>
	/// One simulated second after the swipe is enough, in these tests, for a slide to finish before
	/// the next check or swipe.
	/// </summary>
	static void Step(Vector2 swipe)
	{
		GameScene.Swipe(swipe);
		GameScene.Run(1f);
	}

	/// <summary>
	/// Checks done before each frame, so nothing runs if it already holds. The result is checked
	/// once more after the loop, so a condition that turns true on the last frame still counts.
	/// </summary>
	static bool Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += GameScene.c_FrameStep)
			Host.RunFrame(GameScene.c_FrameStep);
		return done();
	}

	/// <summary>
	/// The map is looked up again on every call, so it follows whatever level the scene shows after
	/// a restart or a victory.
	/// </summary>
	static Map Map() => UnityEngine.Object.FindObjectOfType<MapBehaviour>().GetLogic();

	static bool Screen(GameScene s, UIFlowScreen screen) => s.m_Flow.GetCurrentScreen() == screen;

	static bool Canvas(GameScene s) => s.m_Controller.GetComponent<TutorialController>().m_TutorialCanvas.gameObject.activeSelf;

	/// <summary>
	/// Splitting gives one more piece than there are matches, so one is subtracted. For example, "x
	/// A y A" split on "A" gives three pieces, which means two matches.
	/// </summary>
	static int Count(string text) => Fresh.Log.ToString().Split(text).Length - 1;

	// The ice's rule: a slide stops before an obstacle, or ends in water or on the goal.
	static Tile Slide(Map map, Tile from, Vector2 swipe)
	{
		// The loop looks one tile ahead and moves only when that tile is not an obstacle, so the
		// slide stops on the tile just before it. A water or goal tile ends the slide on that
		// tile. If the first neighbour is an obstacle, the starting tile itself is returned.
		IntVector2 step = new IntVector2(swipe);
		Tile t = from;
		while (!map.GetTile(t.Position + step).IsObstacle) {
			t = map.GetTile(t.Position + step);
			if (t.IsDeath || t.IsObjective)
				break;
		}
		return t;
	}

	// The swipe from the start whose slide ends on a matching tile, on a new level until one has it.
	static Vector2 Find(GameScene s, Func<Tile, bool> match, out Tile end)
	{
		// Each pass tries every swipe from the start of the current level, and end holds the tile
		// where the last tried slide stopped. When no swipe matches, the loop asks for another
		// level and tries again. It keeps going until some level matches.
		while (true) {
			Map map = Map();
			foreach (Vector2 swipe in s_Swipes) {
				end = Slide(map, map.GetStartingTile(), swipe);
				if (match(end))
					return swipe;
			}
			// Restarting makes the scene show another level, and the next pass reads that level
			// through Map().
			s.m_Controller.RestartGame();
		}
	}

	// The fewest swipes from the start to the goal, by the ice's rule.
	static List<Vector2> Solve(Map map)
	{
		// Breadth-first search. from maps each reached tile to the tile and swipe that reached it.
		// The start's null parent marks where the walk back ends. Because the search goes level by
		// level, the first time the goal is dequeued it was reached with the fewest swipes.
		Dictionary<Tile, (Tile, Vector2)> from = new Dictionary<Tile, (Tile, Vector2)> { [map.GetStartingTile()] = (null, default) };
		Queue<Tile> queue = new Queue<Tile>(from.Keys);
		while (queue.Count > 0) {
			Tile t = queue.Dequeue();
			if (t.IsObjective) {
				List<Vector2> path = new List<Vector2>();
				// The walk goes back from the goal and puts each swipe at the front, so the list
				// runs from start to goal. Example: start right to A, then A up to the goal, gives
				// from[goal]=(A,up) and from[A]=(start,right), so the path is [right, up].
				for (; from[t].Item1 != null; t = from[t].Item1)
					path.Insert(0, from[t].Item2);
				return path;
			}
			// Water tiles are dequeued but not expanded, because a slide into water loses. TryAdd
			// skips tiles already reached, including a slide that does not move at all. So each
			// tile is queued once, and null comes back when the goal cannot be reached.
			if (!t.IsDeath)
				foreach (Vector2 swipe in s_Swipes) {
					Tile next = Slide(map, t, swipe);
					if (from.TryAdd(next, (t, swipe)))
						queue.Enqueue(next);
				}
		}
		return null;
	}

	// Plays a generated level from landing or game over into the water, or out of time.
	static void Lose(GameScene s)
	{
		// The || stops at the first click that works: Play from landing, or Restart from game
		// over. The chosen slide only avoids the goal. If it ends on ice instead of water, the
		// timer, which started with the swipe, brings game over within the 200 s allowed.
		Assert.True(s.Click("Play") || s.Click("Restart"));
		GameScene.Run(0.5f);
		GameScene.Swipe(Find(s, t => !t.IsObjective, out _));
		Assert.True(Until(() => Screen(s, s.m_UI.m_GameOverScreen), 200f));
		GameScene.Run(1f);
	}

	/// <summary>
	/// Plays the tutorial's two slides, right and then up to the goal, and waits out the transition
	/// so the scene is on level 1.
	/// </summary>
	static GameScene Level1()
	{
		GameScene s = Tutorial();
		Step(Vector2.right);
		Step(Vector2.up);
		GameScene.Run(1f);
		return s;
	}

	#endregion

	#region Jobs

	[Fact]
	public void Start_ShowsLandingOverGeneratedLevel_WithBannerAndSavedProfile()
	{
		// Sound 0 in the save should mute the listener and leave the mute button in state 0. A
		// best of 7 should show on the landing screen.
		GameScene s = Saved(best: 7, sound: 0);
		Assert.True(Screen(s, s.m_UI.m_LandingScreen));
		Assert.NotNull(Map().GetStartingTile());
		// Level 0 is 5 tiles wide (see the restart test) and 8 high, so its tile transform holds 5
		// * 8 = 40 children.
		Assert.Equal(5 * 8, UnityEngine.Object.FindObjectOfType<MapBehaviour>().GetTilesTransform().childCount);
		Assert.Contains("[Ad] banner shown", Fresh.Log.ToString());
		Assert.Contains("[Analytics] StartSession", Fresh.Log.ToString());
		Assert.Equal("BEST: 7", s.m_UI.m_BestText.text);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(0, s.m_UI.m_MuteButton[0].m_ButtonState);
	}

	[Fact]
	public void Tutorial_FirstPlay_GuidesToGoal_AndSavesItDone()
	{
		GameScene s = Tutorial();
		// The tutorial layout is fixed. Right from (2,3) stops at (4,3) because of the obstacle at
		// (5,3), and up from there reaches the goal at (4,6).
		Assert.Equal(new IntVector2(2, 3), Map().GetStartingTile().Position);
		Assert.Equal(new IntVector2(4, 6), Map().GetObjectiveTile().Position);
		Assert.True(Canvas(s));
		Step(Vector2.right);
		Assert.Equal(new IntVector2(4, 3), s.CharacterTile());
		Step(Vector2.up);
		Assert.False(Canvas(s));
		GameScene.Run(1f);
		Assert.Equal("level 1", s.m_UI.m_Level.text);
		Assert.Contains("[Analytics] TutorialCompleted", Fresh.Log.ToString());
		// Quitting and restarting on the same save file checks that the tutorial flag was stored:
		// Play no longer shows the tutorial overlay.
		Application.Quit();
		Fresh.Restart();
		s = Fresh.Started();
		s.Click("Play");
		GameScene.Run(1f);
		Assert.False(Canvas(s));
	}

	[Fact]
	public void Swipe_SlidesToObstacle_AndTapBumps()
	{
		GameScene s = Tutorial();
		Step(Vector2.right);
		Assert.Equal(new IntVector2(4, 3), s.CharacterTile());
		Assert.True(Map().GetTile(5, 3).IsObstacle);
		Animator animator = s.m_Controller.Character.GetComponent<Animator>();
		Assert.False(animator.GetBool("Bump"));
		// A tap while the character stands still only sets the Bump animator flag. The tile stays
		// (4,3).
		GameScene.Tap();
		Assert.True(animator.GetBool("Bump"));
		Assert.Equal(new IntVector2(4, 3), s.CharacterTile());
	}

	[Fact]
	public void Victory_TransitionsToNextLevel_WithItsDifficultyAndNewWaterColour()
	{
		GameScene s = Tutorial();
		Step(Vector2.right);
		// The tint is read before the winning swipe so it can be compared after the next level is
		// built.
		Color water = Shader.GetGlobalColor("g_WaterTint");
		Camera camera = s.m_Controller.m_Camera.GetComponent<Camera>();
		GameObject shot = s.m_Controller.m_SecondaryCamera.m_ScreenshotObject.gameObject;
		GameScene.Swipe(Vector2.up);
		// The screenshot object is visible only during the level transition. The camera size read
		// while it shows must be more than four times the settled size after it hides.
		Assert.True(Until(() => shot.activeSelf, 2f));
		float zoomed = camera.orthographicSize;
		Assert.True(Until(() => !shot.activeSelf, 2f));
		Assert.True(zoomed > 4 * camera.orthographicSize);
		Assert.Equal("level 1", s.m_UI.m_Level.text);
		MapBehaviour map = UnityEngine.Object.FindObjectOfType<MapBehaviour>();
		// Level 1 is 6 wide, 9 high and has 1 fake, against level 0's 5 by 8. Level 2 in the
		// victory rule test is (7, 10, 2).
		Assert.Equal((6, 9, 1), (map.Width, map.Height, map.FakeCount));
		Assert.Equal(map.GetLogic().GetStartingTile().Position, s.CharacterTile());
		Assert.NotEqual(water, Shader.GetGlobalColor("g_WaterTint"));
	}

	[Fact]
	public void Time_RunsAfterFirstMove_WaterRises_AndPenguinDiesAtZero()
	{
		GameScene s = Saved();
		s.Click("Play");
		GameScene.Run(3f);
		// No move has been made yet, so after three seconds the timer bar is still full.
		Assert.Equal(1f, s.m_UI.m_Timer.fillAmount);
		float water = Shader.GetGlobalFloat("g_WaterLevel");
		// The first slide must neither drown nor win, so only time can end this level.
		GameScene.Swipe(Find(s, t => !t.IsDeath && !t.IsObjective, out _));
		GameScene.Run(45f);
		// At 45 s the bar is about half empty and the water has risen. By 93 s in all, time has
		// run out and game over shows.
		Assert.InRange(s.m_UI.m_Timer.fillAmount, 0.4f, 0.6f);
		Assert.True(Shader.GetGlobalFloat("g_WaterLevel") > water);
		Assert.False(Screen(s, s.m_UI.m_GameOverScreen));
		GameScene.Run(48f);
		Assert.True(Screen(s, s.m_UI.m_GameOverScreen));
	}

	[Fact]
	public void Defeat_ShowsLevelInTiles_SavesBest_LogsSeed_AndDrawsNewSeed()
	{
		GameScene s = Level1();
		uint seed = s.m_Controller.GetSeed();
		// No move is made on level 1, so the level is lost by waiting until time runs out.
		Assert.True(Until(() => Screen(s, s.m_UI.m_GameOverScreen), 100f));
		GameScene.Run(1f);
		int risen = UnityEngine.Object.FindObjectOfType<MapBehaviour>().GetTilesTransform().Cast<Transform>()
			.Count(t => t.GetComponent<Animator>().GetBool("Rise"));
		// After a defeat, more than three tile animators have their Rise flag set.
		Assert.True(risen > 3);
		Assert.Equal("BEST: 1", s.m_UI.m_BestText.text);
		Assert.Contains("[Analytics] GameOver {TryCount=1, Seed=" + seed + ", LevelReached=1}", Fresh.Log.ToString());
		// The analytics line carries the old seed, and the controller has drawn a new one for the
		// next try. After a restart, the best level of 1 is still loaded from the save.
		Assert.NotEqual(seed, s.m_Controller.GetSeed());
		Fresh.Restart();
		s = Fresh.Started();
		Assert.Equal("BEST: 1", s.m_UI.m_BestText.text);
	}

	[Fact]
	public void Restart_LevelPutsPenguinBack_GameStartsAgainAtLevelZero()
	{
		GameScene s = Level1();
		Tile end;
		Tile start = Map().GetStartingTile();
		// The start tile is excluded so the character really moves, and RestartLevel then has
		// something to undo.
		GameScene.Swipe(Find(s, t => !t.IsDeath && !t.IsObjective && t != start, out end));
		GameScene.Run(1f);
		Assert.Equal(end.Position, s.CharacterTile());
		Assert.True(s.Click("RestartLevel"));
		// RestartLevel puts the character back at the start at once, without simulated time
		// passing.
		Assert.Equal(start.Position, s.CharacterTile());
		Assert.True(Until(() => Screen(s, s.m_UI.m_GameOverScreen), 100f));
		GameScene.Run(1f);
		Assert.True(s.Click("Restart"));
		GameScene.Run(1f);
		// Restart from game over goes straight to the game UI on level 0: 5 wide, with the
		// character on the new start tile and the timer full.
		Assert.True(Screen(s, s.m_UI.m_GameUI));
		Assert.Equal("level 0", s.m_UI.m_Level.text);
		Assert.Equal(5, UnityEngine.Object.FindObjectOfType<MapBehaviour>().Width);
		Assert.Equal(Map().GetStartingTile().Position, s.CharacterTile());
		Assert.Equal(1f, s.m_UI.m_Timer.fillAmount);
	}

	[Fact]
	public void Sound_MuteButton_SwitchesVolume_AndSavesIt()
	{
		GameScene s = Fresh.Game();
		Assert.True(s.Click("Options"));
		GameScene.Run(1f);
		// On a fresh save the sound is on, so the first Mute click sets the volume to 0. That
		// value is still in effect after a quit and restart, and a second click turns the sound
		// back on.
		Assert.True(s.Click("Mute"));
		Assert.Equal(0f, AudioListener.volume);
		Application.Quit();
		Fresh.Restart();
		s = Fresh.Started();
		Assert.Equal(0f, AudioListener.volume);
		s.Click("Options");
		GameScene.Run(1f);
		s.Click("Mute");
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void Sound_MuteButton_TakesOnlyTheClicksItsButtonTakes_AndColorsOnlyAnImage()
	{
		GameScene s = Fresh.Game();
		s.Click("Options");
		GameScene.Run(1f);
		MultiStateButton mute = s.m_UI.m_MuteButton[0];
		// A right-button click leaves the button in state 1, and so does any click while the
		// button is not interactable.
		mute.OnPointerClick(new UnityEngine.EventSystems.PointerEventData { button = UnityEngine.EventSystems.PointerEventData.InputButton.Right });
		Assert.Equal(1, mute.m_ButtonState);
		mute.interactable = false;
		s.Click("Mute");
		Assert.Equal(1, mute.m_ButtonState);
		Assert.Equal(1f, AudioListener.volume);
		mute.interactable = true;
		// With a Text rather than an Image in the affected slot and two colours set, the click
		// still switches the sound off.
		mute.m_AffectedImage = new GameObject("Label").AddComponent<UnityEngine.UI.Text>();
		mute.m_ButtonColors = new List<Color> { Color.white, Color.black };
		s.Click("Mute");
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void Navigation_OptionsAndBack_BackKeyAsksToQuit()
	{
		GameScene s = Saved();
		Assert.True(s.Click("Options"));
		GameScene.Run(1f);
		Assert.True(Screen(s, s.m_UI.m_OptionScreen));
		// Back on the options screen returns to landing without opening a popup. Back on landing
		// opens the quit dialog: No keeps the game running.
		GameScene.Back();
		GameScene.Run(1f);
		Assert.True(Screen(s, s.m_UI.m_LandingScreen));
		Assert.Empty(MNPopup.Open);
		GameScene.Back();
		Assert.True(MNPopup.Answer("No"));
		Assert.False(Host.QuitRequested);
		Lose(s);
		// After a defeat, Back on the game-over screen opens the quit dialog again, and Yes asks
		// the host to quit.
		GameScene.Back();
		Assert.True(MNPopup.Answer("Yes"));
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void RateShareContactWebsite_ReachStoreShareAndUrls()
	{
		GameScene s = Saved();
		Assert.True(s.Click("Rate"));
		Assert.True(s.Click("ShareGame"));
		GameScene.Run(3f);
		Assert.True(s.Click("Options"));
		GameScene.Run(1f);
		Assert.True(s.Click("Contact"));
		Assert.True(s.Click("Website"));
		string log = Fresh.Log.ToString();
		Assert.Contains("[OpenURL] market://details?id=YOUR_PLAY_STORE_APP_ID", log);
		Assert.Contains("[Analytics] GameRated {Answer=10}", log);
		Assert.Matches(@"\[Share\] I discovered #\w+ ! Come check out this game: http://apps\.studio\.example/android", log);
		Assert.Matches(@"\[OpenURL\] mailto:contact@studio\.example\?subject=Question%20about%20\w+%20\w+&body=%0a%0aSent%20from%20the%20\w+%20\w+%20application", log);
		Assert.Contains("[OpenURL] http://www.studio.example", log);
		// After rate, share, contact and website, the grey filter is hidden again.
		Assert.False(s.m_UI.m_GrayFilter.activeSelf);
		GameScene.Back();
		GameScene.Run(1f);
		Lose(s);
		Assert.True(s.Click("ShareScore"));
		GameScene.Run(3f);
		Assert.Matches(@"\[Share\] I have scored 0 in #\w+ ! Can you beat me\?", Fresh.Log.ToString());
		Fresh.Restart();
		Fresh.Started();
		// Using Rate once turns asking to rate off in the save, so the flag is false after a
		// restart.
		Assert.False(PlayerProfile.Instance.ShouldAskToRate);
	}

	[Fact]
	public void RemoveAds_Unpaid_ShowsFailure_AndAdsStay()
	{
		GameScene s = Fresh.Game();
		Assert.True(s.Click("RemoveAds"));
		// With no payment the failure popup prints, the ads stay, the RemoveAds button stays
		// visible and the banner is never hidden.
		Assert.Contains("[Popup] Purchase failed | Your payment method was refused.", Fresh.Log.ToString());
		Assert.False(s.m_Ads.AdsRemoved);
		Assert.False(s.m_UI.m_GrayFilter.activeSelf);
		Assert.True(s.m_Buttons["RemoveAds"].gameObject.activeSelf);
		Assert.DoesNotContain("[Ad] banner hidden", Fresh.Log.ToString());
	}

	[Fact]
	public void DebugSeed_ShowsCurrentSeed()
	{
		GameScene s = Saved();
		DebugSeed text = UnityEngine.Object.FindObjectOfType<DebugSeed>();
		Assert.Equal("Seed = " + s.m_Controller.GetSeed(), text.text);
		Lose(s);
		// Each defeat draws a new seed, and the debug text follows it.
		Assert.Equal("Seed = " + s.m_Controller.GetSeed(), text.text);
	}

	[Fact]
	public void Purchase_Paid_RemovesAds_AndKeepsThemRemovedAfterRestart()
	{
		GameScene s = Fresh.Game();
		// A paid purchase is fed straight into the purchase handler with the removeads product id.
		s.m_Purchases.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("removeads", ProductType.NonConsumable))));
		Assert.True(s.m_Ads.AdsRemoved);
		Assert.Contains("[Ad] banner hidden", Fresh.Log.ToString());
		Assert.False(s.m_Buttons["RemoveAds"].gameObject.activeSelf);
		Fresh.Restart();
		s = Fresh.Started();
		Assert.True(s.m_Ads.AdsRemoved);
		// After a restart the removal comes back from the save, the ad manager stays disabled and
		// no banner is shown.
		Assert.False(s.m_Ads.enabled);
		Assert.DoesNotContain("[Ad] banner shown", Fresh.Log.ToString());
		Assert.False(s.m_Buttons["RemoveAds"].gameObject.activeSelf);
	}

	#endregion

	#region Rules

	[Fact]
	public void Tutorial_ForbiddenDirectionDoesNothing()
	{
		GameScene s = Tutorial();
		// Each tutorial step accepts only its scripted direction and ignores the others. The
		// overlay stays up until the goal is reached.
		foreach (Vector2 swipe in new[] { Vector2.left, Vector2.up, Vector2.down })
			Step(swipe);
		Assert.Equal(new IntVector2(2, 3), s.CharacterTile());
		Step(Vector2.right);
		foreach (Vector2 swipe in new[] { Vector2.left, Vector2.down, Vector2.right })
			Step(swipe);
		Assert.Equal(new IntVector2(4, 3), s.CharacterTile());
		Assert.True(Canvas(s));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Slide_FallsInWater_OrStopsBeforeObstacle(bool water)
	{
		GameScene s = Saved();
		s.Click("Play");
		GameScene.Run(1f);
		Tile end;
		// The start tile is excluded so the slide really moves. water chooses whether the slide
		// must end in water or on ice.
		GameScene.Swipe(Find(s, t => t.IsDeath == water && !t.IsObjective && t != Map().GetStartingTile(), out end));
		GameScene.Run(1f);
		Assert.Equal(end.Position, s.CharacterTile());
		GameScene.Run(2f);
		// Only a slide into water leads to game over within the two extra seconds.
		Assert.Equal(water, Screen(s, s.m_UI.m_GameOverScreen));
	}

	[Fact]
	public void Victory_OnGeneratedLevel_ReachedByItsSlides_RaisesToNextDifficulty()
	{
		GameScene s = Level1();
		// The path comes from Solve's search, so winning proves the level can be won with the
		// slides the ice rule allows.
		List<Vector2> path = Solve(Map());
		Assert.NotNull(path);
		foreach (Vector2 swipe in path)
			Step(swipe);
		Assert.True(Until(() => s.m_UI.m_Level.text == "level 2", 2f));
		MapBehaviour map = UnityEngine.Object.FindObjectOfType<MapBehaviour>();
		Assert.Equal((7, 10, 2), (map.Width, map.Height, map.FakeCount));
		Assert.NotNull(Solve(map.GetLogic()));
		// The next level can also be solved, and its timer starts close to full.
		Assert.InRange(s.m_UI.m_Timer.fillAmount, 0.95f, 1f);
	}

	[Fact]
	public void Slide_SwipeNearItsEnd_IsBufferedAndPlayedOnArrival()
	{
		GameScene s = Tutorial();
		Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		// A finger goes down while the right slide is still moving, so the character has not
		// reached (4,3) yet.
		Host.Touches.Add(new Touch { fingerId = 1, phase = TouchPhase.Began, position = centre });
		GameScene.Swipe(Vector2.right);
		Assert.NotEqual(new IntVector2(4, 3), s.CharacterTile());
		// Moving that finger up is a swipe made before the slide ends. The goal is only reached if
		// the swipe is kept and played when the character arrives.
		Host.Touches.Add(new Touch { fingerId = 1, phase = TouchPhase.Moved, position = centre + Vector2.up * 100 });
		Assert.True(Until(() => s.m_UI.m_Level.text == "level 1", 2f));
	}

	[Theory]
	[InlineData(1)]
	[InlineData(0)]
	public void Defeats_InterstitialEveryFourthTry_RatePopupOnTenthWhileNotRated(int askToRate)
	{
		GameScene s = Saved(askToRate: askToRate);
		for (int tries = 1; tries <= 10; tries++) {
			Lose(s);
			// tries / 4 uses integer division: no interstitial for tries 1–3, one for tries 4–7,
			// two for tries 8–10. The rate popup appears only on the tenth try, and only when the
			// save still asks to rate.
			Assert.Equal(tries / 4, Count("[Ad] interstitial shown"));
			Assert.Equal(tries == 10 ? askToRate : 0, Count("[Popup] Help us improve the game!"));
		}
	}

	[Fact]
	public void Defeat_WorseTry_KeepsBestLevel()
	{
		GameScene s = Saved(best: 5);
		// Lose ends on the first level (shown as "level 0"), which is below the saved best of 5,
		// so the best stays 5 on screen and after a restart.
		Lose(s);
		Assert.Equal("BEST: 5", s.m_UI.m_BestText.text);
		Fresh.Restart();
		Assert.Equal("BEST: 5", Fresh.Started().m_UI.m_BestText.text);
	}

	[Theory]
	[InlineData("Rate", 1, false)]
	[InlineData("Later", 0, true)]
	[InlineData("No thanks", -1, false)]
	public void RatePopup_EachAnswer_LogsAndSavesItsState(string answer, int code, bool askAgain)
	{
		GameScene s = Fresh.Game();
		s.m_NativeTools.ShowRateAppPopup();
		// Only the Rate answer (code 1) opens the store URL. Only Later keeps asking to rate after
		// a restart.
		Assert.True(MNPopup.Answer(answer));
		Assert.Contains("[Analytics] GameRated {Answer=" + code + "}", Fresh.Log.ToString());
		Assert.Equal(code == 1, Fresh.Log.ToString().Contains("[OpenURL] http://apps.studio.example/android"));
		Fresh.Restart();
		Fresh.Started();
		Assert.Equal(askAgain, PlayerProfile.Instance.ShouldAskToRate);
	}

	#endregion
}
