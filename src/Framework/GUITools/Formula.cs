/*
 * Evaluates a formula string with ExpressionEvaluator over the Values of a list of formatted
 * fields, passed in list order. Callers can subscribe to the end of editing on every variable
 * field.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.Math;

namespace DorreMex.Framework.GUITools
{
    public class Formula : MonoBehaviour
    {
        public List<FormattedInputField> m_Variables;
        public string m_Formula;

        public float EvaluateFormula()
        {
            float[] vars = new float[m_Variables.Count];
            for (int i = 0; i < m_Variables.Count; i++)
            {
                // A null entry, reported by AddListener, or an empty Value counts as 0.
                if (m_Variables[i] == null || m_Variables[i].Value == string.Empty)
                    vars[i] = 0;
                else
                    vars[i] = float.Parse(m_Variables[i].Value);
            }

            return ExpressionEvaluator.Evaluate(m_Formula, vars);
        }

        public void AddListener(UnityAction<string> listener)
        {
            for (int i = 0; i < m_Variables.Count; i++)
            {
                var curVar = m_Variables[i];
                // A null entry is skipped with an error naming this object's path, so the other
                // variables still notify.
                if(curVar != null)
                    curVar.onEndEdit.AddListener(listener);
                else
                    Debug.LogError("Variable #"+i+" on formula input field "+transform.GetPath()+" is null");
            }
        }
    }
}
