/*
 * Singleton view layer for the game's screens: it holds inspector-assigned references to the
 * landing, game, game-over and option screens, and it writes level, best-level, timer and sound
 * state into their widgets. Awake caches the UIFlowController on the same object, so the screen
 * checks and transitions below depend on Awake having run first. Each frame, Escape is handled
 * only while this object's CanvasGroup is interactable. On the landing or game-over screen it asks
 * whether to quit, and on the option screen it presses the back button. A sound change updates the
 * mute buttons, the global volume and the saved profile together.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.Math;
using DorreMex.Framework.PatternsAndStructures;
using DorreMex.Framework.Audio;
using DorreMex.Framework.GUITools;

namespace DorreMex.Collision
{
	public class UIBehaviour : SingletonMonoBehaviour<UIBehaviour>
	{
		/// <summary>
		/// Hashed once so that SetTimer and StopTimer set the animator parameter without hashing
		/// the name again on each call.
		/// </summary>
		static readonly int s_TimerProgressFloatID = Animator.StringToHash("TimerProgress");
		
		[Header("Landing Screen")]
		public UIFlowScreen m_LandingScreen;

		[Header("Game UI")]
		public UIFlowScreen m_GameUI;
		public Text m_Level;
		public Image m_Timer;
		
		[Header("Game Over Screen")]
		public UIFlowScreen m_GameOverScreen;
		public Text m_BestText;
		
		[Header("Option Screen")]
		public UIFlowScreen m_OptionScreen;
		public Text m_OptionBestText;
		public MultiStateButton[] m_MuteButton;
		public UIFlowNavigationButton m_OptionBackButton;
		public GameObject m_RestorePurchasesButton;
		
		[Header("Other")]
		public GameObject m_GrayFilter;

		private UIFlowController m_FlowController;



		public void Awake()
		{
			m_FlowController = GetComponent<UIFlowController>();
		}



		public void Update()
		{
			if(GetComponent<CanvasGroup>().interactable && Input.GetKeyDown(KeyCode.Escape))
			{
				UIFlowScreen currentScreen = m_FlowController.GetCurrentScreen();
                if (currentScreen == m_LandingScreen || currentScreen == m_GameOverScreen)
                {
                    SingletonMonoBehaviour<NativeToolsHelper>.Instance.ShowDialogPopup("Quit the game?", "Do you want to leave the game? Penguin will miss you...", "Yes", "No", () =>
                    {
                        Application.Quit();
                    },
                        () =>
                        {
                            // The "No" choice does nothing, so the game stays on the current
                            // screen.
                            return;
                        });
				}
                else if(currentScreen == m_OptionScreen)
                    m_OptionBackButton.onClick.Invoke();
			}
		}



		public void SetLevel(int level)
		{
			m_Level.text = "level " + level;
		}


		public void SetBestLevel(int level)
		{
			m_BestText.text = "BEST: " + level;
			m_OptionBestText.text = level.ToString();
		}


		public void SetTimer(float progress)
		{
			// Unity clamps fillAmount to 0..1, but the animator gets the raw progress value.
			m_Timer.fillAmount = progress;
			m_Timer.GetComponent<Animator>().SetFloat(s_TimerProgressFloatID, progress);
		}


		public void StopTimer()
		{
			// Only the animator is set to a full timer here; the image fill keeps whatever value
			// it had last.
			m_Timer.GetComponent<Animator>().SetFloat(s_TimerProgressFloatID, 1.0f);
		}
		
		public void SetSoundSettings(bool value)
		{
			// true maps to state 1 and false to 0, which becomes both the button state and the
			// global volume.
			SetSoundSettings(value ? 1 : 0);
		}

		public void SetSoundSettings(int value)
		{
			for(int i = 0; i < m_MuteButton.Length; i++)
			{
				m_MuteButton[i].m_ButtonState = value;
				m_MuteButton[i].OnButtonStateChange(false);
			}
			
			SoundManager.Instance.SetGlobalVolume(value);

			// Any value above zero is saved as sound on, so only 0 counts as muted.
			PlayerProfile.Instance.SetAndSaveSoundPreferences(value > 0);

		}



		public void GoToGameOverScreen()
		{
			m_FlowController.ChangeScreen(m_GameUI, UIFlowScreen.Transition.Hide, 
			                              m_GameOverScreen, UIFlowScreen.Transition.Show,
			                              true, true);
		}
		
		
		public void ShowFilter()
		{
			m_GrayFilter.SetActive(true);
			// Moving the filter to the last sibling draws it above the other children of its
			// parent.
			m_GrayFilter.transform.SetAsLastSibling();
		}
		
		
		public void HideFilter()
		{
			m_GrayFilter.SetActive(false);
		}

	}
}
