/*
 * Gates a Button's click on form validation. At Start it replaces the button's click event with
 * one that runs every FormValidator under the form root. The original click listeners run only if
 * all validators pass; otherwise the error event is raised with the collected messages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DorreMex.Framework.GUITools
{
    [RequireComponent(typeof(Button))]
    public class FormCheckValidation : MonoBehaviour
    {
        [System.Serializable]
        public class ErrorCallback : UnityEvent<string>
        {

        }

        public Transform m_FormRoot;
        public ErrorCallback m_NOKEvent;

        string m_LatestErrorMessage;

        Button.ButtonClickedEvent m_BaseButtonEvent;

        public void Start()
        {
            // Duplicating UnityEvent because "listener" events inside don't get persisted
            // ref : http://forum.unity3d.com/threads/my-editor-script-test-loses-onclick-objects.269134/#post-1784169
            Button btn = GetComponent<Button>();
            // Listeners already on the original event, including those set in the inspector, stay
            // there and run only on success.
            m_BaseButtonEvent = btn.onClick;
            Button.ButtonClickedEvent btnev = new Button.ButtonClickedEvent();
            btnev.AddListener(NewOnClick);
            btn.onClick = btnev;

        }

        void NewOnClick()
        {
            if (CheckValidation())
            {
                m_BaseButtonEvent.Invoke();
            }
            else
            {
                m_NOKEvent.Invoke(m_LatestErrorMessage);
            }
        }

        private bool CheckValidation()
        {
            m_LatestErrorMessage = string.Empty;
            bool finalState = true;
            // Find screens validator
            var validators = m_FormRoot.GetComponentsInChildren<FormValidator>();
            // Every validator is checked with no early exit, so each failing one adds its message;
            // failures with messages A and B give A, newline, B, newline.
            foreach (var val in validators)
            {
                if (!val.IsValid())
                {
                    finalState = false;
                    m_LatestErrorMessage += val.m_ErrorMessage + "\n";
                }
            }
            return finalState;
        }
    }
}
