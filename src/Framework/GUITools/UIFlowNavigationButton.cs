/*
 * Button that, on click, asks a flow controller to hide one screen and show another with
 * transitions chosen in the inspector, or to go back through the history instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DorreMex.Framework.GUITools
{
    public class UIFlowNavigationButton : Button
    {

        // TO BE SET IN INSPECTOR
        public bool m_HideCurrentScreen = true;
        public UIFlowScreen m_ScreenToHide;
        public UIFlowScreen.Transition m_ScreenToHideTransition = UIFlowScreen.Transition.Hide;

        public bool m_IsBackButton = false;

        public UIFlowScreen m_ScreenToShow;
        public UIFlowScreen.Transition m_ScreenToShowTransition = UIFlowScreen.Transition.Show;

        public bool m_IsChildScreen = false;
        // EO TO BE SET IN INSPECTOR

        protected UIFlowController m_FlowController;

        protected override void Awake()
        {
            base.Awake();
            m_FlowController = GetComponentInParent<UIFlowController>();
            onClick.AddListener(DoNavigation);
        }


        void DoNavigation()
        {
            // A back button replaces the inspector target with the most recent history entry,
            // which must exist.
            if(m_IsBackButton)
                m_ScreenToShow = m_FlowController.PopLastScreenInHistory();

            // Uses the controller that owns the target screen, which may differ from the one found
            // above this button.
            UIFlowController currentController = m_ScreenToShow.GetController();
            if (m_HideCurrentScreen)
            {
                m_ScreenToHide = currentController.GetCurrentScreen();
            }

            // Back moves are not pushed again, so the history shrinks; child screens are shown
            // without replacing the current screen.
            currentController.ChangeScreen(m_ScreenToHide, m_ScreenToHideTransition, m_ScreenToShow, m_ScreenToShowTransition, !m_IsBackButton, !m_IsChildScreen);
        }
    }
}
