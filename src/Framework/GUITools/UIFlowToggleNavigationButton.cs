/*
 * Navigation button that shows whether its target screen is the one displayed. It listens to that
 * screen's shown and hidden notifications and switches its on state. While on it disables itself
 * and restyles its graphic by tint or by sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.Framework.GUITools
{
    public class UIFlowToggleNavigationButton : UIFlowNavigationButton, IScreenStateListener
    {
        public enum ToggleType
        {
            NoChange,
            TintChange,
            SpriteChange
        }

        bool _m_IsOn;
        public bool m_IsOn
        {
            set
            { 
                _m_IsOn = value;
                // While its screen is shown the button cannot be clicked, so it never navigates to
                // the screen already on display.
                interactable = !value;

                if (targetGraphic != null)
                {
                    switch (m_ToggleType)
                    {
                        case ToggleType.TintChange:

                            targetGraphic.color = (_m_IsOn ? m_TintOn : m_TintOff);
                            break;

                        case ToggleType.SpriteChange:

                            ((Image)targetGraphic).sprite = (_m_IsOn ? m_SpriteOn : m_SpriteOff);
                            break;
                    }
                }
            }
            get { return _m_IsOn; }
        }

        public ToggleType m_ToggleType;

        public Sprite m_SpriteOn;
        public Sprite m_SpriteOff;

        public Color m_TintOn = Color.white;
        public Color m_TintOff = Color.white;

        protected override  void Awake()
        {
            base.Awake();

            // Only the inspector target screen is listened to; the listener is added after base
            // Awake has hooked the click.
            if (m_ScreenToShow != null)
            {
                m_ScreenToShow.AddListener(this);
            }
        }

        #region IScreenStateListener implementation

        public void OnScreenShown(UIFlowScreen screen)
        {
            m_IsOn = true;
        }

        public void OnScreenHidden(UIFlowScreen screen)
        {
            m_IsOn = false;
        }
        #endregion
    }
}
