/*
 * Runs the game session. Awake loads the environment asset by name, builds the map and the
 * character, and leaves everything paused. Update advances a clock that is also sent to shaders,
 * and three pause flags gate input polling, character movement and the countdown. GoToLanding
 * seeds and builds the first level. Play unpauses input, and the first move starts the countdown.
 * A win runs VictoryCallback, which builds the next map under a zoom transition and resumes in
 * EndTransition. A loss runs DefeatCallback, which saves the best level, may show an ad or rating
 * prompt, and reseeds for the next try.
 */
using UnityEngine;

using DorreMex.Framework.Audio;
using DorreMex.Framework.Controls;
using DorreMex.Framework.NativeTools.Ads;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Math;

using Random = UnityEngine.Random;

namespace DorreMex.Collision {

	public class ApplicationController : SingletonMonoBehaviour<ApplicationController> {
		
		private const string c_Analytics_StartSession				= "StartSession";
		private const string c_Analytics_GameStarted				= "StartGame";
		private const string c_Analytics_GameOver					= "GameOver";
		private const string c_Analytics_TutorialCompleted			= "TutorialCompleted";

		/// <summary>
		/// DefeatCallback shows an interstitial when the try count is a multiple of this, e.g. on
		/// the 4th and 8th tries.
		/// </summary>
		private const int	c_InterstitialEvery						= 4;
		/// <summary>
		/// The rating popup is offered only when the try count equals this exactly, and only if the
		/// profile still allows it.
		/// </summary>
		private const int	c_AskRateAfter							= 10;


		public MainCameraBehaviour				m_Camera			= null;
		public SecondaryCameraBehaviour			m_SecondaryCamera	= null;
		public DifficultySettings				m_DifficultySettings= null;
		public UIBehaviour						m_UI				= null;
		public EnvironmentData					m_EnvironmentData	= null;

		private AdManager						m_AdManager			= null;
		private TutorialController				m_TutorialController= null;

		// Singleton References
		private ControlManager					m_ControlManager		= null;

		// Components
		private CharacterBehaviour				m_Character				= null;
		private MapBehaviour					m_Map					= null;
		private PlayerProfile					m_PlayerProfile			= null;
		private NativeToolsHelper				m_NativeHelper			= null;
		private SoundManager					m_SoundManager			= null;

		public string							m_EnvironmentName		= null;
		public string							m_CharacterName			= null;


		/// <summary>
		/// Starts at 0. CurrentScore reports it, and it is saved as the best score.
		/// </summary>
		private int		m_CurrentLevel;
		/// <summary>
		/// Counts down during play; dividing by m_LevelTime gives a progress from 1 down to 0.
		/// </summary>
		private float	m_TimeLeft;
		private float	m_LevelTime;                                         
		private float	m_GameClock;
		/// <summary>
		/// Each flag skips one branch of Update while set.
		/// </summary>
		private bool	m_PauseRules;
		private bool	m_PauseAnimations;
		private bool	m_PauseInputs;

		/// <summary>
		/// Incremented once per InitializeGeneration, at landing and after every defeat.
		/// </summary>
		private float	m_TryCount				= 0;

		///////////////////////////////////////////////////////////////////////

		#region Getters/Setters

		public CharacterBehaviour Character {
			get { return m_Character; }
		}

		public int CurrentScore {
			get { return m_CurrentLevel; }
		}

		public float GameClock {
			get { return m_GameClock; }
		}
		#endregion


		#region Core
		
		public void Awake() {
			m_ControlManager		= Singleton<ControlManager>.Instance;

			// The asset path is "Environments/" plus the name plus "Environment". Resources.Load
			// returns null when nothing is found, and the Map access below then fails.
			m_EnvironmentData		= (EnvironmentData)Resources.Load("Environments/"+m_EnvironmentName+"Environment");

			GameObject map			= Instantiate( m_EnvironmentData.Map );
			map.transform.SetParent(transform);
			m_Map					= map.GetComponent<MapBehaviour>();
			
			// This must come before CreateCharacter, which instantiates the prefab from the static
			// data set here.
			CharacterBehaviour.SetCharacter( m_CharacterName );
			m_Character				= CharacterBehaviour.CreateCharacter();
			m_Character.LinkToMap(m_Map);
			// Parenting to the map puts the character's localPosition in map space, the space
			// TileToWorldCoordinates results are compared in.
			m_Character.transform.SetParent(m_Map.transform);

			m_CurrentLevel			= 0;
			m_PauseRules			= true;
			m_PauseAnimations		= true;
			m_PauseInputs			= true;

			m_PlayerProfile			= SingletonMonoBehaviour<PlayerProfile>.Instance;
			// The profile is initialised before BestScore and SoundEnabled are read below.
			m_PlayerProfile.InitializeProfile();

			m_TutorialController	= GetComponent<TutorialController>();
			m_SoundManager			= GetComponent<SoundManager>();

			m_UI.SetBestLevel(m_PlayerProfile.BestScore);
			m_UI.SetSoundSettings(m_PlayerProfile.SoundEnabled);

			// Native tools
			m_AdManager				= GetComponent<AdManager>();
			m_NativeHelper			= GetComponent<NativeToolsHelper>();
		}

		public void Start() {

			UnityEngine.Analytics.Analytics.CustomEvent( c_Analytics_StartSession );

			GoToLanding();
		}

		public static EnvironmentData GetEnvironmentData() {
			return Instance.m_EnvironmentData;
		}
		#endregion


		#region Framework

		public void Update() {
			float dt					= Time.deltaTime;

			m_GameClock					+= dt;
			Shader.SetGlobalFloat( "g_GameClock", m_GameClock );

			// The order per frame is input first, then character movement, then the countdown.
			if( !m_PauseInputs )
				m_ControlManager.ManualUpdate();
			if( !m_PauseAnimations )
				m_Character.ManualUpdate( dt );
			if( !m_PauseRules )
				UpdateRules( dt );
		}


		public void GoToLanding() {
			InitializeGeneration();

			PrepareSession();
			// isFirstGeneration is true only here, for the first map of the session.
			NextLevel( true, true );
			m_AdManager.ShowAd( AdManager.AdType.Banner );
		}

		public void Play() {
			// The countdown stays paused until InputReceived runs on the first move, so time only
			// starts once the player acts.
			m_PauseRules								= true;
			m_PauseInputs								= false;
			m_PauseAnimations							= false;

			// Tutorial Level
			if( !m_PlayerProfile.TutorialDone ) {

				m_TutorialController.StartTutorial();

			}
		}

		private void PrepareSession()
		{
			TileBehaviour.ChangeWaterColor( true );
		}

		/// <summary>
		/// The seed set here is used by the next GenerateLevel. After a defeat, this runs ahead of
		/// RestartGame.
		/// </summary>
		private void InitializeGeneration() {
			
			// Increase try count
			m_TryCount++;

			// Generate seed
			LehmerRandom.GlobalInstance.SetSeedFromTime();

			UnityEngine.Analytics.Analytics.CustomEvent ( c_Analytics_GameStarted, new System.Collections.Generic.Dictionary<string, object>{
				{"TryCount",m_TryCount}
			});
		}

		/// <summary>
		/// Resets the countdown from the current difficulty, optionally generates the map,
		/// repositions both cameras and teleports the character to the start tile. The map is
		/// generated before the camera move because the camera needs the map's centre.
		/// </summary>
		public void NextLevel( bool isFirstGeneration = false, bool generate = true ) {

			// Update UI
			m_UI.SetLevel(m_CurrentLevel);

			// Actual system reboot to smooth transition
			DifficultyLevel difficulty		= m_DifficultySettings.GetDifficulty( m_CurrentLevel );
			m_TimeLeft						= difficulty.Time;
			m_LevelTime						= difficulty.Time;
			// Full time left, so the timer is full and the water position is 1-1 = 0.
			UpdateTimeFeedback(1f);

			// Generate map
			if( generate )
				GenerateLevel( isFirstGeneration );

			// Move camera to center the map (generation must have been called before to know the map size)
			// Move shot camera at the same place
			m_Camera.Reposition( m_Map.GetCenterPosition(), difficulty.Height );
			m_SecondaryCamera.Reposition();

			// Place character on the start tile
			m_Character.SetCurrentTile( m_Map.GetLogic().GetStartingTile(), true );
			// Clears any pending destination and buffered swipe from the previous level.
			m_Character.Reset();
		}

		public void RestartLevel() {
			m_Character.SetCurrentTile( m_Map.GetLogic().GetStartingTile(), true );
		}

		/// <summary>
		/// Does not reseed; it uses the seed DefeatCallback already set through
		/// InitializeGeneration.
		/// </summary>
		public void RestartGame() {

			PrepareSession ();

			m_CurrentLevel					= 0;
			m_GameClock						= 0f;

			NextLevel( false, true );
			m_PauseRules					= true;
			m_PauseInputs					= false;
			m_PauseAnimations				= false;
		}

		private void GenerateLevel( bool isFirstGeneration ) {

			DifficultyLevel difficulty		= m_DifficultySettings.GetDifficulty( m_CurrentLevel );
			// Until the tutorial is done, the fixed tutorial layout is used whatever the
			// difficulty.
			if( m_PlayerProfile.TutorialDone )
				m_Map.Generate( difficulty.Width, difficulty.Height, difficulty.MinMove, difficulty.MaxMove, difficulty.FakeCount, isFirstGeneration );
			else
				m_Map.GenerateTutorialLevel();
		}

		/// <summary>
		/// Called by the character at the start of every move.
		/// </summary>
		public void InputReceived() {

			// Next step
			if( !m_PlayerProfile.TutorialDone ) {
				m_TutorialController.NextStep();
			}

			// Release hole
			else {
				// In normal play the first move releases the countdown.
				m_PauseRules					= false;
				m_Map.EnableRelevantParticles();
			}
		}

		/// <summary>
		/// Pauses rules and input but not animations. Advancing the level is left to
		/// VictoryCallback.
		/// </summary>
		public void Victory() {
			if( !m_PlayerProfile.TutorialDone ) {
				m_PlayerProfile.TutorialCleared();
				UnityEngine.Analytics.Analytics.CustomEvent( c_Analytics_TutorialCompleted );
			}

			m_UI.StopTimer();

			m_PauseRules			= true;
			m_PauseInputs			= true;
		}

		public void Defeat() {
			m_PauseRules			= true;
			m_PauseInputs			= true;

			// WaitForSecondsRealtime makes the game-over delay ignore Time.timeScale.
			StartCoroutine( DefeatCallback() );
			m_Map.StartDeathAnimation();

			m_UI.StopTimer();

			UnityEngine.Analytics.Analytics.CustomEvent ( c_Analytics_GameOver, new System.Collections.Generic.Dictionary<string, object>{
				{ "TryCount", m_TryCount },
				{ "Seed", GetSeed() },
				{ "LevelReached", m_CurrentLevel },
			});
		}

		///////////////////////////////////////////////////////////////////////

		private void UpdateRules( float dt ) {

			// Decrease countdown
			m_TimeLeft -= dt;
			// Example: a 10 s level with 2.5 s left gives 0.25, so the timer shows 0.25 and the
			// water is at 0.75.
			UpdateTimeFeedback( m_TimeLeft / m_LevelTime );

			// Perform defeat if needed
			if( m_TimeLeft < 0 ) {
				m_Character.Death();
			}
		}

		private void UpdateTimeFeedback( float progress ) {

			m_UI.SetTimer( progress );
			m_Map.SetWaterPosition( 1-progress );

		}

		/// <summary>
		/// Takes a screenshot of the finished level for the secondary camera, then increments the
		/// level and generates the new map behind it. The main camera's size is then lerped from 8
		/// times its current value down to 1 times over 0.5 s, while the secondary camera moves
		/// toward the hole. EndTransition finishes the switch.
		/// </summary>
		public System.Collections.IEnumerator VictoryCallback() {

			// Save screenshot to set it on the camera
			Texture2D screenshot		= m_Camera.UpdateScreenshot();
			// The objective's screen position gives the point the secondary camera travels to.
			m_SecondaryCamera.UpdateScreenshot( screenshot, m_Map.GetObjectiveScreenPosition() );
			m_SecondaryCamera.ShowScreenshot();

			// Change colors
			TileBehaviour.ChangeWaterColor( false );

			// Prepare new map
			m_CurrentLevel 				++;
			// The level is incremented first so the new map uses the next difficulty entry.
			GenerateLevel( false );

			// Start transitions
			float duration				= 0.5f;
			// The factors multiply the orthographic size, which is still set for the finished
			// level until EndTransition's NextLevel calls Reposition.
			m_Camera.PrepareTransition( 8f, 1f, duration, EndTransition );
			m_SecondaryCamera.PrepareTransition( duration, null );

			// Needed, can't know why Unity.
			yield return new WaitForEndOfFrame();

			yield return new WaitForEndOfFrame();	// Needed, can't know why Unity.
			m_Camera.StartTransition();
			m_SecondaryCamera.StartTransition();
		}

		private System.Collections.IEnumerator DefeatCallback() {
			yield return new WaitForSecondsRealtime( 1.3f );

			m_Map.ShowGameOver( m_CurrentLevel );

			// The best-level label is refreshed from the profile after saving, not from
			// m_CurrentLevel.
			m_PlayerProfile.SetAndSaveBestScore( m_CurrentLevel );
			m_UI.SetBestLevel( m_PlayerProfile.BestScore );

			m_UI.GoToGameOverScreen();

			// Ad
			if( m_TryCount%c_InterstitialEvery == 0 )
				m_AdManager.ShowAd( AdManager.AdType.Interstitial );

			// Rate
			if( m_PlayerProfile.ShouldAskToRate && m_TryCount == c_AskRateAfter )
				m_NativeHelper.ShowRateAppPopup();

			// Reseeds and counts the next try now, so RestartGame generates from a fresh seed.
			InitializeGeneration();
		}

		/// <summary>
		/// Passed as the main camera's transition callback. Unlike Play, it unpauses the countdown
		/// straight away.
		/// </summary>
		private void EndTransition() {
			m_SecondaryCamera.HideScreenshot();

			m_PauseRules			= false;
			m_PauseInputs			= false;

			// Generate map if not already generated by transition
			NextLevel( false, false );

			m_Map.EnableRelevantParticles();
		}


		/// <summary>
		/// Reported with the GameOver analytics event.
		/// </summary>
		public uint GetSeed() {
			return LehmerRandom.GlobalInstance.Seed;
		}
		#endregion
	}
}
