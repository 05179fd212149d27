/*
 * InputField that keeps the raw number in Value while displaying it through a format string. The
 * display uses invariant-culture numbers with a custom group separator and a comma as decimal
 * separator. Clicking swaps in the raw number for editing, and ending the edit stores the number
 * and formats it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.Framework.GUITools
{
    public class FormattedInputField : InputField
    {
        public string Value;
        public string Format;
        public string NumberGroupSeparator;
        


        protected override void Awake()
        {
            base.Awake();
            onEndEdit.AddListener(UpdateValue);
            
        }

        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (interactable)
                text = Value;
                
            base.OnPointerClick(eventData);
            SelectAll();
        }

        public void UpdateValue(string value)
        {
            UpdateValue(value, false);
        }

        public void UpdateValue(string value, bool triggerEvent)
        {
            Value = value;
            var nfi = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = NumberGroupSeparator;
            nfi.NumberDecimalSeparator = ",";

            if (value == string.Empty)
                value = "0";

            // With Format {0:N2} and a space as group separator, 1234.5 displays as 1 234,50; an
            // empty Value stays empty while 0 is shown.
            text = string.Format(nfi, Format, float.Parse(value));

            // The field's own UpdateValue listener receives this call with triggerEvent false, so
            // it does not recurse.
            if(triggerEvent)
                onEndEdit.Invoke(value);
        }

        public float GetFloatValue(string dummy)
        {
            return float.Parse(Value);
        }


    }
}
