/*
 * Base for form validators. Subclasses define IsValid and call ValidateInput when their control
 * changes; in Checkmark mode the validation graphic then shows the OK or NOK sprite.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component class which is used to validate the input of a form
/// </summary>
/// 
namespace DorreMex.Framework.GUITools
{
    public abstract class FormValidator : MonoBehaviour
    {

        public enum ValidationCallback
        {
            DoNothing,
            Checkmark
        }

        public ValidationCallback m_ValidationCallback;
        public Image m_ValidationGraphic;
        public Sprite m_ValidationOKSprite;
        public Sprite m_ValidationNOKSprite;

        public string m_ErrorMessage;


        public abstract bool IsValid();

        public void OnEnable()
        {
            // Shows the initial state when enabled; subclasses fetch their control in Awake, which
            // runs before this.
            ValidateInput();
        }


        protected void ValidateInput()
        {
            bool state = IsValid();

            switch (m_ValidationCallback)
            {
                case ValidationCallback.Checkmark:

                    // Checkmark mode needs m_ValidationGraphic assigned.
                    m_ValidationGraphic.sprite = state ? m_ValidationOKSprite : m_ValidationNOKSprite;

                    break;

                case ValidationCallback.DoNothing:

                    break;
            }
        }
    }
}
