/*
 * Formatted field whose value is recomputed from its Formula whenever a variable field finishes
 * editing.
 */
using UnityEngine;
using UnityEngine.Events;


namespace DorreMex.Framework.GUITools
{
    [RequireComponent(typeof(Formula))]
    public class FormulaInputField : FormattedInputField
    {
        Formula m_Formula;

        protected override void Awake()
        {
            base.Awake();
            m_Formula = GetComponent<Formula>();
        }

        protected override void Start()
        {
            base.Start();
            m_Formula.AddListener(Evaluate);
        }

        void Evaluate(string v = "")
        {
            // Raising its own onEndEdit lets formulas that use this field as a variable recompute
            // in turn.
            UpdateValue(m_Formula.EvaluateFormula().ToString(), true);
        }
    }
}
