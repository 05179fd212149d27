/*
 * Tracks the screens under one canvas and drives navigation between them. Screens register
 * themselves by name. ChangeScreen fires hide and show animator triggers and raises the shown
 * screen to the top of the draw order. It can also record the hidden screen in a back history and
 * the shown one as current. Animator state behaviours report when screens enter and leave
 * transition states, and while any screen is in transit the CanvasGroup refuses input, so a click
 * cannot start another navigation mid-animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DorreMex.Framework.GUITools
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIFlowController : MonoBehaviour
    {
        /// <summary>
        /// Created at declaration rather than in Awake, so screens can register from their own
        /// Awake whichever Awake runs first; the history and transit set only exist after this
        /// controller's Awake.
        /// </summary>
        Dictionary<string, UIFlowScreen> m_ManagedScreens = new Dictionary<string, UIFlowScreen>();
        private CanvasGroup m_CanvasGroup;
        /// <summary>
        /// A set rather than a list, so a screen notified twice counts once and removing a screen
        /// that is absent does nothing.
        /// </summary>
        private HashSet<UIFlowScreen> m_ScreensInTransit;

        private Stack<UIFlowScreen> m_History;
        private UIFlowScreen m_CurrentScreen;

        public void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_ScreensInTransit = new HashSet<UIFlowScreen>();
            m_History = new Stack<UIFlowScreen>();


        }

        void AddScreenInTransit(UIFlowScreen screen)
        {
            m_ScreensInTransit.Add(screen);
            m_CanvasGroup.interactable = false;
        }

        void RemoveScreenInTransit(UIFlowScreen screen)
        {
                m_ScreensInTransit.Remove(screen);
                // Input comes back only when the last screen leaves transit; with two screens
                // animating, the first exit leaves a count of 1 and the canvas stays locked until
                // the second exits.
                if (m_ScreensInTransit.Count == 0)
                {
                    m_CanvasGroup.interactable = true;
                }
            
        }

        public void GetNotifiedScreenShown(UIFlowScreen screen)
        {
        }

        public void GetNotifiedScreenHidden(UIFlowScreen screen)
        {
        }

        public void GetNotifiedScreenInTransition(UIFlowScreen screen)
        {
            AddScreenInTransit(screen);
        }

        public void GetNotifiedScreenOutOfTransition(UIFlowScreen screen)
        {
            RemoveScreenInTransit(screen);
        }

        public void AddScreenToHistory(UIFlowScreen screen)
        {
            m_History.Push(screen);
        }

        public UIFlowScreen PopLastScreenInHistory()
        {
            // Stack.Pop throws InvalidOperationException when the history is empty, so a back
            // navigation needs a screen pushed by an earlier forward move.
            return m_History.Pop();
        }

        public void SetCurrentScreen(UIFlowScreen screen)
        {

            m_CurrentScreen = screen;
        }

        public UIFlowScreen GetCurrentScreen()
        {
            return m_CurrentScreen;
        }

        #region low level navigation functions
        /// <summary>
        /// Instructs the controller to transitionaly hide a screen and show another one. This method will set currentscreen attribute of the manager with specified parameters.
        /// </summary>
        /// <param name="screenToHide">The screen to hide.</param>
        /// <param name="screenToHideTransition">The transiton to apply to the screen to hide.</param>
        /// <param name="screenToShow">The screen to show.</param>
        /// <param name="screenToShowTransition">The transition to apply to the screen to show.</param>
        /// <param name="insertInHistory">Boolean flag indicating if the screen to hide should be added to the history or not.</param>
        /// <param name="setCurrentScreen">Boolean flag indicating if the screen to show should be set as the current screen or not.</param>
        public void ChangeScreen(UIFlowScreen screenToHide, UIFlowScreen.Transition screenToHideTransition, UIFlowScreen screenToShow, UIFlowScreen.Transition screenToShowTransition, bool insertInHistory, bool setCurrentScreen)
        {
            // Only warns; the triggers below are still set on an inactive screen.
            if (!screenToShow.gameObject.activeInHierarchy || !screenToHide.gameObject.activeInHierarchy)
            {
               Debug.LogWarning("The screen to show or hide is disabled, behaviour will be undetermined"); 
            }
            // Apply the transition to the screen to hide.
            screenToHide.ApplyTransition(screenToHideTransition);
            // Apply the transition to the screen to show.
            screenToShow.ApplyTransition(screenToShowTransition);

            // Always set the screen to show on the last sibling to that it shows above other screens
            screenToShow.transform.SetAsLastSibling();

            if(insertInHistory)
                AddScreenToHistory(screenToHide);

            if (setCurrentScreen)
                SetCurrentScreen(screenToShow);
        }


        /// <summary>
        /// Hides the current screen with the plain Hide trigger and shows the given one with Show.
        /// </summary>
        public void ChangeScreen(UIFlowScreen screenToShow, bool insertInHistory, bool setCurrentScreen)
        {
            ChangeScreen(m_CurrentScreen, UIFlowScreen.Transition.Hide, screenToShow, UIFlowScreen.Transition.Show, insertInHistory, setCurrentScreen);
        }

        #endregion


        // INTERFACES :
        public void RegisterScreen(string screenName, UIFlowScreen screen)
        {
            // Throws ArgumentException if the name is already registered; UIFlowScreen passes its
            // GameObject name, so screens under one controller need distinct names.
            m_ManagedScreens.Add(screenName, screen);
        }

        public UIFlowScreen GetScreen(string screenName)
        {
            // Throws KeyNotFoundException for a name that was never registered.
            return m_ManagedScreens[screenName];
        }
    }
}
