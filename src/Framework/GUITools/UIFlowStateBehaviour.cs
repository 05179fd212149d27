/*
 * Base for animator state behaviours; it finds the flow screen on the animator's own GameObject
 * and the flow controller on that GameObject or an ancestor.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public abstract class UIFlowStateBehaviour : StateMachineBehaviour
    {
        protected UIFlowController GetUIFlowController(Animator animator)
        {
            return animator.GetComponentInParent<UIFlowController>();
        }

        protected UIFlowScreen GetUIFlowScreen(Animator animator)
        {
            return animator.GetComponent<UIFlowScreen>();
        }
    }
}
