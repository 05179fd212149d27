/*
 * Validates the text of an InputField on the same GameObject and checks again whenever editing
 * ends. IsValid can first derive a number from the text, from a FormattedInputField's raw Value,
 * or through a custom callback. It then applies one test: text presence, the e-mail pattern, text
 * equality with m_ValidationValue, or a numeric comparison of that number against
 * m_ValidationValue parsed as a float.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text.RegularExpressions;

namespace DorreMex.Framework.GUITools
{
    [RequireComponent(typeof(InputField))]
    public class InputFieldFormValidator : FormValidator
    {
        [System.Serializable]
        public class CustomValueComputationMethod : UnityEvent<InputFieldFormValidator>
        {

        }

        public enum ValidationType
        {
            NotEmpty,
            Email,
            NotEqual,
            Equal,
            MoreOrEqual,
            More,
            LessOrEqual,
            Less
        }

        public enum ValidationValueComputationMethod
        {
            None,
            Numeral,
            FormattedFieldNumeral,
            CustomMethod
        }

        public ValidationType m_ValidationType;
        public ValidationValueComputationMethod m_ValueComputationMethodType;
        public string m_ValidationValue;

        /// <summary>
        /// Receives this validator, so a handler can read GetRawValue and store a result with
        /// SetNumeralValue.
        /// </summary>
        public CustomValueComputationMethod m_CustomComputationMethod;

        InputField m_InputField;
        /// <summary>
        /// Kept between calls; with method None it keeps its last value, starting at 0.
        /// </summary>
        float m_NumeralValue;

        public void Awake()
        {
            m_InputField = GetComponent<InputField>();
            m_InputField.onEndEdit.AddListener(ValidateInput);
        }

        public override bool IsValid()
        {
            string raw = m_InputField.text;

            switch (m_ValueComputationMethodType)
            {
                case ValidationValueComputationMethod.Numeral:
                    // Empty or non-numeric text is invalid.
                    if (!float.TryParse(raw, out m_NumeralValue))
                        return false;
                    break;

                case ValidationValueComputationMethod.FormattedFieldNumeral:
                    // The InputField must be a FormattedInputField, otherwise the cast throws
                    // InvalidCastException; its Value is the unformatted number, invalid when empty.
                    if (!float.TryParse(((FormattedInputField)m_InputField).Value, out m_NumeralValue))
                        return false;
                    break;

                case ValidationValueComputationMethod.CustomMethod:
                    m_CustomComputationMethod.Invoke(this);
                    break;
            }

            // Text tests use the raw text, and numeric tests parse m_ValidationValue on every
            // call; Numeral with text 5 and MoreOrEqual against 3 returns true.
            switch (m_ValidationType)
            {
                case ValidationType.NotEmpty:

                    return raw != string.Empty;

                case ValidationType.Email:

                    return ValidateEmail(raw);

                case ValidationType.NotEqual:

                    return raw != m_ValidationValue;

                case ValidationType.Equal:

                    return raw == m_ValidationValue;

                case ValidationType.MoreOrEqual:

                    return m_NumeralValue >= float.Parse(m_ValidationValue);

                case ValidationType.More:

                    return m_NumeralValue > float.Parse(m_ValidationValue);

                case ValidationType.LessOrEqual:

                    return m_NumeralValue <= float.Parse(m_ValidationValue);

                case ValidationType.Less:

                    return m_NumeralValue < float.Parse(m_ValidationValue);

                default:

                    throw new System.Exception("Unknown validation type");


            }
        }

        void ValidateInput(string s)
        {
            ValidateInput();
        }

        public string GetRawValue()
        {
            return m_InputField.text;
        }

        public void SetNumeralValue(float value)
        {
            m_NumeralValue = value;
        }

        bool ValidateEmail(string v)
        {
            const string regexEmail =
              @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";

            // The pattern must span the whole string and is matched ignoring case.
            return Regex.IsMatch(v, regexEmail, RegexOptions.IgnoreCase);
        }

    }
}
