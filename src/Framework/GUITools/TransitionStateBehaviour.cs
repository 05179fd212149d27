/*
 * Brackets an animator state. Entering it registers the screen as in transit with its flow
 * controller, and leaving it removes the screen again, so the controller's canvas stays
 * non-interactable while the state plays.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public class TransitionStateBehaviour : UIFlowStateBehaviour
    {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            UIFlowController controller = GetUIFlowController(animator);
            controller.GetNotifiedScreenInTransition(GetUIFlowScreen(animator));
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

            UIFlowController controller = GetUIFlowController(animator);
            controller.GetNotifiedScreenOutOfTransition(GetUIFlowScreen(animator));
        }
    }
}
