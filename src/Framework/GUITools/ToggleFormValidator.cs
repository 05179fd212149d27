/*
 * Validates that a Toggle on the same GameObject is checked or unchecked as required, and checks
 * again on every change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.Framework.GUITools
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleFormValidator : FormValidator
    {
        public enum ValidationType
        {
            Checked,
            Unchecked
        }

        public ValidationType m_ValidationType;

        Toggle m_Toggle;

        public void Awake()
        {
            m_Toggle = GetComponent<Toggle>();
            m_Toggle.onValueChanged.AddListener(ValidateInput);
        }

        public override bool IsValid()
        {
            var state = m_Toggle.isOn;
            // True only when the state matches the wanted one: on with Checked, or off with
            // Unchecked.
            return ((state && m_ValidationType == ValidationType.Checked) || (!state && m_ValidationType == ValidationType.Unchecked));
        }

        void ValidateInput(bool b)
        {
            ValidateInput();
        }
    }
}
