/*
 * When the animator enters the state carrying this behaviour, tells the screen's flow controller
 * and then every listener on the screen that the screen is now hidden.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
    public class HiddenStateBehaviour : UIFlowStateBehaviour
    {

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            UIFlowController controller = GetUIFlowController(animator);
            UIFlowScreen screen = GetUIFlowScreen(animator);

            controller.GetNotifiedScreenHidden(screen);
            screen.HideScreen();
        }
    }
}
