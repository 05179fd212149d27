/*
 * Makes a GameObject a navigable screen. On Awake it loads a shared animator controller from
 * Resources, registers itself by GameObject name with the nearest flow controller above its
 * parent, and activates its Root child. Transitions are animator triggers named after the
 * Transition values. State machine behaviours on the animator call ShowScreen and HideScreen,
 * which relay to the registered listeners. OnEnable restarts the animator with the saved
 * visibility, and OnDisable records that visibility once the first frame has passed.
 */
using UnityEngine;
using DorreMex.Framework.EditorTools;
using System.Collections;
using System.Collections.Generic;

namespace DorreMex.Framework.GUITools
{
    [RequireComponent(typeof(Animator))]
    public class UIFlowScreen : MonoBehaviour
    {
        public bool m_InitiallyVisible = false;

        public enum Transition
        {
            None,
            Show,
            ShowFromLeft,
            ShowFromRight,
            ShowFromTop,
            ShowFromBottom,
            ShowScaleUp,
            Hide,
            HideToLeft,
            HideToRight,
            HideToTop,
            HideToBottom,
            HideScaleDown
        }

        List<IScreenStateListener> m_StateListeners = new List<IScreenStateListener>();

        #region Private properties
        private const string c_RootObjectString = "Root";
        private const string c_InitiallyVisibleString = "InitiallyVisible";
        private const string c_InitializationTriggerString = "Initialization";

        private Animator m_Animator;
        private UIFlowController m_FlowController;
        private Transform m_Root;
        private bool m_HasBeenInitialized;
        #endregion

        public void Awake()
        {
            m_Animator = GetComponent<Animator>();

            m_Animator.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("ScreenAnimationController");

            // Searches from the parent upward, skipping this GameObject itself.
            m_FlowController = transform.parent.GetComponentInParent<UIFlowController>();
            m_FlowController.RegisterScreen(name, this);
            // The screen needs a child named Root; it is forced active here whatever its state in
            // the scene.
            m_Root = transform.Find(c_RootObjectString);
            
            m_Root.gameObject.SetActive(true);
            // initializes the screens

            if (m_InitiallyVisible)
            {
                // An initially visible screen becomes current and is drawn above its siblings.
                m_FlowController.SetCurrentScreen(this);
                transform.SetAsLastSibling();
            }
        }

        public void OnEnable()
        {
            m_Animator.SetBool(c_InitiallyVisibleString, m_InitiallyVisible);
            m_Animator.SetTrigger(c_InitializationTriggerString);

            StartCoroutine(Initialize());
        }

        public void OnDisable()
        {
            // Root's state is copied only after the first end of frame since enabling, and the
            // next OnEnable passes it to the animator as InitiallyVisible.
            if (m_HasBeenInitialized)
            {
                // save the shown state if the screen has already been initialized
                m_InitiallyVisible = m_Root.gameObject.activeSelf;
            }
        }

        public void ApplyTransition(Transition transition)
        {
            // The trigger name is the enum name, so ShowFromLeft sets the trigger ShowFromLeft;
            // None sets nothing.
            if (transition != Transition.None)
                m_Animator.SetTrigger(transition.ToString());
        }

        public UIFlowController GetController()
        {
            return m_FlowController;
        }

        [EnumAction(typeof(Transition))]
        public void ApplyTransition(int transition)
        {
            // Casts by position in Transition: 0 is None, 1 is Show and 2 is ShowFromLeft.
            ApplyTransition((Transition)transition);
        }

        IEnumerator Initialize()
        {
            yield return new WaitForEndOfFrame();
            m_HasBeenInitialized = true;
        }

        public void AddListener(IScreenStateListener l)
        {
            m_StateListeners.Add(l);
        }

        public void RemoveListener(IScreenStateListener l)
        {
            m_StateListeners.Remove(l);
        }

        // CALLED BY STATEMACHINEBEHAVIOURS
        public void ShowScreen()
        {
            // Listeners are notified in the order they were added.
            for (int i = 0; i < m_StateListeners.Count; i++)
            {
                m_StateListeners[i].OnScreenShown(this);
            }
        }

        public void HideScreen()
        {
            for (int i = 0; i < m_StateListeners.Count; i++)
            {
                m_StateListeners[i].OnScreenHidden(this);
            }
        }
    }
}
