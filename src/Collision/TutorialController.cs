/*
 * Walks the player through a three-step tutorial by limiting the character's allowed directions.
 * StartTutorial fetches the Controls from the ApplicationController on the same GameObject, resets
 * the step and runs step 0. Each later NextStep call runs the current step and then advances, so
 * StartTutorial must come first. Step 0 shows the canvas and forbids Left, Up and Down. Step 1
 * re-allows Up, forbids Right and advances the tutorial animation. Step 2 allows every direction
 * and hides the canvas.
 */
namespace DorreMex.Collision
{
    using UnityEngine;

    public class TutorialController : MonoBehaviour 
    {
        public Canvas m_TutorialCanvas;
        public Animator m_TutorialAnimator;
        private Controls m_Controls;
        private int m_Step;

        public void StartTutorial()
        {
            m_Controls = GetComponent<ApplicationController>().Character.GetControls();
            m_Step = 0;
            NextStep();
        }

        public void NextStep()
        {
            switch(m_Step)
            {
                case 0:
                    m_TutorialCanvas.gameObject.SetActive(true);
                    m_Controls.ForbidDirection(Controls.Direction.Left);
                    m_Controls.ForbidDirection(Controls.Direction.Up);
                    m_Controls.ForbidDirection(Controls.Direction.Down);
                    break;
                case 1:
                    m_Controls.AllowDirection(Controls.Direction.Up);
                    m_Controls.ForbidDirection(Controls.Direction.Right);
                    m_TutorialAnimator.SetTrigger("NextStep");
                    break;
                case 2:
                    m_Controls.AllowAllDirections();
                    m_TutorialCanvas.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
            // The counter keeps increasing past 2, and any further calls fall into the default
            // case and do nothing.
            m_Step++;
        }
    }
}
