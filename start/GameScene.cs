// The engine's part of the start: builds the game's scene and assets from the real classes, as the
// Unity scene and asset files would, under an inactive root that it then activates, and passes the
// player's input to the frames it runs. Art is blank placeholders; nothing here is game logic.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorreMex.Collision;
using DorreMex.Framework.Audio;
using DorreMex.Framework.GUITools;
using DorreMex.Framework.Math;
using DorreMex.Framework.NativeTools.Ads;

/// <summary>
/// Builds the game's scene and assets, keeps its main components and each button by name, and plays
/// the player's side: frames, touches, the back key and button clicks.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Length of every frame that Run, Touch and Back advance.
	/// </summary>
	public const float c_FrameStep = 1f / 30f;
	/// <summary>
	/// Names the character prefab object, its resource path and the controller's character, so all
	/// three stay in agreement.
	/// </summary>
	public const string c_CharacterName = "Penguin";

	public ApplicationController m_Controller;
	public UIBehaviour m_UI;
	public UIFlowController m_Flow;
	public AdManager m_Ads;
	public GameIAPManager m_Purchases;
	public NativeToolsHelper m_NativeTools;
	/// <summary>
	/// Filled by AddButton; a later button with the same name would replace an earlier one, and
	/// Click looks names up here.
	/// </summary>
	public Dictionary<string, Button> m_Buttons = new Dictionary<string, Button>();

	#region Scene

	/// <summary>
	/// Assets first, under their own holder, then the scene; both stay inactive while references
	/// are wired, so no component starts with fields unset.
	/// </summary>
	public static GameScene Build()
	{
		GameObject holder = new GameObject("Prefabs");
		// The holder is never activated, so the template objects under it do not run their
		// components.
		holder.SetActive(false);
		RegisterAssets(holder);

		GameScene scene = new GameScene();
		GameObject root = new GameObject("Scene");
		root.SetActive(false);

		GameObject mainCameraObject = Child(root, "Main Camera");
		// Camera.main finds the camera by this tag.
		mainCameraObject.tag = "MainCamera";
		mainCameraObject.AddComponent<Camera>().orthographic = true;
		MainCameraBehaviour mainCamera = mainCameraObject.AddComponent<MainCameraBehaviour>();
		mainCamera.m_ScreenshotMaterial = new Material();

		GameObject secondaryCameraObject = Child(root, "Secondary Camera");
		secondaryCameraObject.AddComponent<Camera>();
		SecondaryCameraBehaviour secondaryCamera = secondaryCameraObject.AddComponent<SecondaryCameraBehaviour>();
		GameObject screenshot = Child(secondaryCameraObject, "Screenshot");
		secondaryCamera.m_ScreenshotObject = screenshot.AddComponent<SpriteRenderer>();
		// The screenshot object starts hidden.
		screenshot.SetActive(false);

		GameObject app = Child(root, "Application");
		app.AddComponent<SoundManager>();
		scene.m_Ads = app.AddComponent<AdManager>();
		scene.m_Ads.m_LoadAtStartup = true;
		scene.m_Ads.m_EnableBanners = true;
		scene.m_Ads.m_EnableInterstitials = true;
		scene.m_Ads.m_InterstitialCount = 1;
		scene.m_NativeTools = app.AddComponent<NativeToolsHelper>();
		scene.m_Purchases = app.AddComponent<GameIAPManager>();
		TutorialController tutorial = app.AddComponent<TutorialController>();
		ApplicationController controller = scene.m_Controller = app.AddComponent<ApplicationController>();
		controller.m_EnvironmentName = "Ice";
		controller.m_CharacterName = c_CharacterName;
		controller.m_Camera = mainCamera;
		controller.m_SecondaryCamera = secondaryCamera;
		controller.m_DifficultySettings = Difficulty();

		GameObject tutorialCanvas = Child(root, "Tutorial");
		tutorial.m_TutorialCanvas = tutorialCanvas.AddComponent<Canvas>();
		tutorial.m_TutorialAnimator = tutorialCanvas.AddComponent<Animator>();
		tutorialCanvas.SetActive(false);

		controller.m_UI = scene.BuildUI(root);
		// Moves the Application object after the Canvas that BuildUI added, making it the root's
		// last child.
		app.transform.SetAsLastSibling();

		root.SetActive(true);
		return scene;
	}

	/// <summary>
	/// Four flow screens, Landing the only one initially visible, each filled with its buttons and
	/// texts; every button is registered in m_Buttons for Click.
	/// </summary>
	private UIBehaviour BuildUI(GameObject root)
	{
		GameObject canvas = Child(root, "Canvas");
		canvas.AddComponent<Canvas>();
		m_Flow = canvas.AddComponent<UIFlowController>();
		UIBehaviour ui = m_UI = canvas.AddComponent<UIBehaviour>();
		ApplicationController controller = m_Controller;

		// The UIFlowScreen sits on the screen object while content goes under its Root child;
		// Click finds the screen from a button by searching upward.
		GameObject landing = FlowScreen(canvas, "Landing", true, out ui.m_LandingScreen);
		GameObject game = FlowScreen(canvas, "GameUI", false, out ui.m_GameUI);
		GameObject gameOver = FlowScreen(canvas, "GameOver", false, out ui.m_GameOverScreen);
		GameObject options = FlowScreen(canvas, "Options", false, out ui.m_OptionScreen);

		UIFlowNavigationButton play = AddButton<UIFlowNavigationButton>(landing, "Play");
		play.m_ScreenToShow = ui.m_GameUI;
		play.onClick.AddListener(controller.Play);
		AddButton<UIFlowToggleNavigationButton>(landing, "Options").m_ScreenToShow = ui.m_OptionScreen;
		AddButton<Button>(landing, "Rate").onClick.AddListener(m_NativeTools.Rate);
		AddButton<Button>(landing, "ShareGame").onClick.AddListener(m_NativeTools.ShareGame);
		Button removeAds = AddButton<Button>(landing, "RemoveAds");
		// Listeners run in the order added, so the gray filter is shown before the purchase is
		// requested; restoring purchases does the same.
		removeAds.onClick.AddListener(ui.ShowFilter);
		removeAds.onClick.AddListener(() => m_Purchases.BuyProduct("removeads"));
		// The RemoveAds button is the only element AdManager treats as tied to the no-ads state.
		m_Ads.m_NoAdsElements = new List<GameObject> { removeAds.gameObject };

		ui.m_Level = AddText(game, "Level");
		ui.m_Timer = Child(game, "Timer").AddComponent<Image>();
		ui.m_Timer.gameObject.AddComponent<Animator>();
		Child(game, "Seed").AddComponent<DebugSeed>();
		AddButton<Button>(game, "RestartLevel").onClick.AddListener(controller.RestartLevel);

		ui.m_BestText = AddText(gameOver, "Best");
		UIFlowNavigationButton restart = AddButton<UIFlowNavigationButton>(gameOver, "Restart");
		restart.m_ScreenToShow = ui.m_GameUI;
		restart.onClick.AddListener(controller.RestartGame);
		AddButton<Button>(gameOver, "ShareScore").onClick.AddListener(m_NativeTools.ShareScreenshot);

		ui.m_OptionBestText = AddText(options, "OptionBest");
		MultiStateButton mute = AddButton<MultiStateButton>(options, "Mute");
		mute.m_AffectedImage = mute.GetComponent<Image>();
		// State 0 sets the sound setting to 0 and state 1 sets it to 1; the image switched is the
		// button's own, added by AddButton.
		mute.m_ButtonEvents = new List<UnityEvent> { Event(() => ui.SetSoundSettings(0)), Event(() => ui.SetSoundSettings(1)) };
		ui.m_MuteButton = new MultiStateButton[] { mute };
		UIFlowNavigationButton back = ui.m_OptionBackButton = AddButton<UIFlowNavigationButton>(options, "Back");
		back.m_IsBackButton = true;
		AddButton<Button>(options, "Contact").onClick.AddListener(m_NativeTools.ContactMail);
		AddButton<Button>(options, "Website").onClick.AddListener(m_NativeTools.OpenWebsite);
		Button restore = AddButton<Button>(options, "RestorePurchases");
		restore.onClick.AddListener(ui.ShowFilter);
		restore.onClick.AddListener(m_Purchases.RestorePurchases);
		ui.m_RestorePurchasesButton = restore.gameObject;

		// Starts hidden; the RemoveAds and RestorePurchases buttons call ShowFilter.
		ui.m_GrayFilter = Child(canvas, "GrayFilter");
		ui.m_GrayFilter.AddComponent<Image>();
		ui.m_GrayFilter.SetActive(false);
		return ui;
	}

	private static GameObject FlowScreen(GameObject canvas, string name, bool visible, out UIFlowScreen screen)
	{
		GameObject screenObject = Child(canvas, name);
		screen = screenObject.AddComponent<UIFlowScreen>();
		screen.m_InitiallyVisible = visible;
		return Child(screenObject, "Root");
	}

	/// <summary>
	/// The Image is added before the button component, so the object already has the graphic that
	/// MultiStateButton reads back with GetComponent.
	/// </summary>
	private T AddButton<T>(GameObject parent, string name) where T : Button
	{
		GameObject buttonObject = Child(parent, name);
		buttonObject.AddComponent<Image>();
		T button = buttonObject.AddComponent<T>();
		m_Buttons[name] = button;
		return button;
	}

	private static Text AddText(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<Text>();
	}

	private static UnityEvent Event(UnityAction action)
	{
		UnityEvent e = new UnityEvent();
		e.AddListener(action);
		return e;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	#endregion

	#region Assets

	/// <summary>
	/// Six levels, 0 to 5, growing in size, moves, fakes and time; level 2, for example, is 7 by 10
	/// with 3 to 5 moves, 2 fakes and time 100.
	/// </summary>
	private static DifficultySettings Difficulty()
	{
		DifficultySettings settings = ScriptableObject.CreateInstance<DifficultySettings>();
		settings.Levels = new List<DifficultyLevel> {
			Level(0, 5, 8, 2, 3, 0, 90f),
			Level(1, 6, 9, 2, 4, 1, 90f),
			Level(2, 7, 10, 3, 5, 2, 100f),
			Level(3, 8, 11, 3, 6, 3, 110f),
			Level(4, 10, 12, 4, 7, 4, 120f),
			Level(5, 12, 14, 4, 8, 5, 140f),
		};
		return settings;
	}

	/// <summary>
	/// Arguments map by position to the level's fields.
	/// </summary>
	private static DifficultyLevel Level(int level, int width, int height, int minMove, int maxMove, int fakes, float time)
	{
		return new DifficultyLevel { Level = level, Width = width, Height = height, MinMove = minMove, MaxMove = maxMove, FakeCount = fakes, Time = time };
	}

	/// <summary>
	/// Registers three resources: the ice environment with its map, tiles, obstacles and water
	/// gradients, the character, and the screen animation controller.
	/// </summary>
	private static void RegisterAssets(GameObject holder)
	{
		EnvironmentData environment = ScriptableObject.CreateInstance<EnvironmentData>();
		environment.Map = Child(holder, "IceMap");
		environment.Map.AddComponent<IceMapBehaviour>();
		// Empty and objective tiles are built with m_Above true, the death tile with false.
		environment.EmptyTile = TilePrefab(holder, "EmptyTile", true);
		environment.ObjectiveTile = TilePrefab(holder, "ObjectiveTile", true);
		environment.DeathTile = TilePrefab(holder, "DeathTile", false);
		environment.Obstacles = new List<GameObject> { Obstacle(holder, "Rock"), Obstacle(holder, "Snowman") };
		environment.Gradients = new List<WaterGradient> {
			Gradient(new Color(0.2f, 0.6f, 0.9f), new Color(0f, 0.2f, 0.5f)),
			Gradient(new Color(0.3f, 0.8f, 0.7f), new Color(0f, 0.3f, 0.3f)),
			Gradient(new Color(0.5f, 0.4f, 0.9f), new Color(0.1f, 0f, 0.4f)),
		};
		environment.SurfaceMaterial = new Material();
		environment.WaterMaterial = new Material();
		environment.NextWaterMaterial = new Material();
		Host.RegisterResource("Environments/IceEnvironment", environment);

		GameObject penguin = Child(holder, c_CharacterName);
		penguin.AddComponent<Animator>().runtimeAnimatorController = Controller(
			new AnimatorState { name = "Idle" },
			new AnimatorState { name = "Win", length = 0.5f, eventName = "Victory", next = "Idle" });
		penguin.AddComponent<CharacterBehaviour>();
		Child(penguin, "Trail").AddComponent<TrailRenderer>();
		CharacterData character = ScriptableObject.CreateInstance<CharacterData>();
		character.CharacterPrefab = penguin;
		Host.RegisterResource("Characters/" + c_CharacterName, character);

		TransitionStateBehaviour transition = ScriptableObject.CreateInstance<TransitionStateBehaviour>();
		// Initialization goes to Shown when InitiallyVisible holds and to Hidden otherwise; Show
		// and Hide each last 0.25, end in Shown or Hidden, and share one TransitionStateBehaviour
		// instance.
		Host.RegisterResource("ScreenAnimationController", Controller(
			new AnimatorState { name = "Initialization", next = "Shown", condition = "InitiallyVisible", nextIfFalse = "Hidden" },
			new AnimatorState { name = "Show", length = 0.25f, next = "Shown", behaviours = { transition } },
			new AnimatorState { name = "Shown", behaviours = { ScriptableObject.CreateInstance<ShownStateBehaviour>() } },
			new AnimatorState { name = "Hide", length = 0.25f, next = "Hidden", behaviours = { transition } },
			new AnimatorState { name = "Hidden", behaviours = { ScriptableObject.CreateInstance<HiddenStateBehaviour>() } }));
	}

	private static RuntimeAnimatorController Controller(params AnimatorState[] states)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.states = new List<AnimatorState>(states);
		return controller;
	}

	private static GameObject TilePrefab(GameObject holder, string name, bool above)
	{
		GameObject tile = Child(holder, name);
		tile.AddComponent<Animator>();
		TileBehaviour behaviour = tile.AddComponent<TileBehaviour>();
		behaviour.m_Above = above;
		behaviour.m_ContentTransform = Child(tile, "Content").transform;
		behaviour.m_TopSide = Child(tile, "TopSide");
		behaviour.m_FrontSide = Child(tile, "FrontSide");
		behaviour.m_Particles = Child(tile, "Particles").AddComponent<ParticleSystem>();
		behaviour.m_Particles.gameObject.SetActive(false);
		return tile;
	}

	private static GameObject Obstacle(GameObject holder, string name)
	{
		GameObject obstacle = Child(holder, name);
		obstacle.AddComponent<SpriteRenderer>();
		// Two blank sprites for SetRandomSprite to choose from.
		obstacle.AddComponent<SetRandomSprite>().m_SpriteList = new List<Sprite> { BlankSprite(), BlankSprite() };
		return obstacle;
	}

	private static Sprite BlankSprite()
	{
		return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
	}

	private static WaterGradient Gradient(Color start, Color end)
	{
		return new WaterGradient { StartColor = start, EndColor = end };
	}

	#endregion

	#region Input

	/// <summary>
	/// Runs one c_FrameStep frame for each step starting below seconds; 0.05 runs the frames
	/// starting at 0 and 1/30, then stops at 2/30.
	/// </summary>
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += c_FrameStep)
			Host.RunFrame(c_FrameStep);
	}

	/// <summary>
	/// One touch of finger 0 per call, each with its own frame, so each phase arrives in a separate
	/// frame.
	/// </summary>
	private static void Touch(TouchPhase phase, Vector2 position)
	{
		Host.Touches.Add(new Touch { fingerId = 0, phase = phase, position = position });
		Host.RunFrame(c_FrameStep);
	}

	public static void Swipe(Vector2 direction)
	{
		Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
		// Scales direction by pixels per centimetre, the same dpi / 2.54 that Controllable uses,
		// so a unit direction travels 1 cm, a squared distance of 1.
		Vector2 end = start + direction * (Screen.dpi / 2.54f);
		Touch(TouchPhase.Began, start);
		Touch(TouchPhase.Moved, end);
		Touch(TouchPhase.Ended, end);
	}

	public static void Tap()
	{
		// Pressed and released at the same spot, so no swipe threshold above zero is reached and
		// the release counts as a tap.
		Vector2 position = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Touch(TouchPhase.Began, position);
		Touch(TouchPhase.Ended, position);
	}

	public static void Back()
	{
		// Presses Escape, the back key, for one frame.
		Host.KeysDown.Add(KeyCode.Escape);
		Host.RunFrame(c_FrameStep);
	}

	// The map tile the character stands on (or slides over).
	public IntVector2 CharacterTile()
	{
		// x and z of the local position rounded to whole tiles; (2.6, 0, 3.4) gives (3, 3).
		Vector3 position = m_Controller.Character.transform.localPosition;
		return new IntVector2(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
	}

	// The player presses only what the current screen shows.
	public bool Click(string name)
	{
		// An unknown name throws KeyNotFoundException.
		Button button = m_Buttons[name];
		// GetComponentInParent checks the button's object and its ancestors, finding the flow
		// screen above the Root child; a button off the current screen is refused with false.
		if (button.GetComponentInParent<UIFlowScreen>() != m_Flow.GetCurrentScreen())
			return false;
		button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
		return true;
	}

	#endregion
}
