/*
 * Button that resets every active InputField, Dropdown and FormattedInputField below a chosen
 * root. It then fires each control's end-edit or value-changed event, so dependent validators and
 * formulas recompute.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DorreMex.Framework.GUITools
{
    public class ClearFormButton : Button
    {
        public Transform m_RootObjectToReset;

        protected override void Awake()
        {
            base.Awake();
            this.onClick.AddListener(ResetForm);
        }

        public void ResetForm()
        {
            // Check for inputfields
            var inputFields = m_RootObjectToReset.GetComponentsInChildren<InputField>();
            foreach(var i in inputFields)
            {
                // Formatted fields are reset to 0 below; emptying them first would leave an empty
                // Value that their numeral validators cannot parse.
                if (!(i is FormattedInputField))
                    ResetInputField(i);
            }

            // Check for dropdowns
            var dropdowns = m_RootObjectToReset.GetComponentsInChildren<Dropdown>();
            foreach (var d in dropdowns)
            {
                ResetDropdown(d);
            }

            // Check for custom inputs
            var formatedInputs = m_RootObjectToReset.GetComponentsInChildren<FormattedInputField>();
            foreach (var f in formatedInputs)
            {
                ResetFormattedInputField(f);
            }

        }

        void ResetInputField(InputField f)
        {
            f.text = string.Empty;
            // Setting text alone does not raise onEndEdit, so the event is invoked here with the
            // new value.
            f.onEndEdit.Invoke(string.Empty);
        }

        void ResetDropdown(Dropdown d)
        {
            d.value = 0;
            d.onValueChanged.Invoke(0);
        }

        void ResetFormattedInputField(FormattedInputField f)
        {
            f.UpdateValue("0");
            f.onEndEdit.Invoke("0");
        }
    }
}
