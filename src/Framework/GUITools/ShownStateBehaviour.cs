/*
 * When the animator enters the state carrying this behaviour, notifies the flow controller and
 * then raises OnScreenShown on every listener registered with the screen.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public class ShownStateBehaviour : UIFlowStateBehaviour
    {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            UIFlowController controller = GetUIFlowController(animator);
            UIFlowScreen screen = GetUIFlowScreen(animator);

            controller.GetNotifiedScreenShown(screen);
            screen.ShowScreen();
        }
    }
}
