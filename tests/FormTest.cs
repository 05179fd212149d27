/*
 * Tests for a form made of input fields, validators, formulas and toggles, run against the
 * UnityEngine stubs. Every test starts by calling Form, directly or through NewFormula; Form calls
 * Fresh.Engine and then builds a FormExample. The scenario tests drive that form with text
 * commands through Run, then read back its field texts, validator checkmarks, sent result and log.
 * The theories instead attach a single validator or Formula to a bare GameObject and check one
 * result. Components are attached through Add, which parents the new object before adding the
 * component, so whether the stub engine runs Awake right away depends on whether the parent is
 * active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DorreMex.Framework.GUITools;
using Xunit;
using V = DorreMex.Framework.GUITools.InputFieldFormValidator;

public class FormTest
{
	[Fact]
	public void Send_RunsOnlyWhenEveryValidatorPasses_ElseListsEveryError()
	{
		FormExample form = Form();
		Run(form, "type email bad", "click send");
		Assert.Equal("errors:\nThe e-mail is not valid\nThe name is missing\nOrder at least one\nThe terms are not accepted", form.m_Sent);
		Run(form, "type email ann@example.com", "type name Ann", "type quantity 1", "toggle terms", "click send");
		Assert.Equal("form sent", form.m_Sent);
	}

	[Fact]
	public void Validators_RecheckWhenTheirControlChanges_CheckmarkFollows()
	{
		FormExample form = Form();
		Assert.Equal("NOK NOK NOK NOK", Marks(form));
		Run(form, "type email ann@example.com", "type quantity 1", "toggle terms");
		Assert.Equal("OK NOK OK OK", Marks(form));
		// The email without a domain fails, the name now passes, and quantity 0 fails the
		// at-least-one rule. Terms was toggled twice in total, ending unchecked, so it fails.
		Run(form, "type email ann@", "type name Ann", "type quantity 0", "toggle terms");
		Assert.Equal("NOK OK NOK NOK", Marks(form));
	}

	[Fact]
	public void FormattedField_ShowsNumberFormatted_EditsRawValue()
	{
		FormExample form = Form();
		// The text shows two decimals with a space between thousands and a comma before the
		// decimals, while Value keeps the raw input. A pointer click swaps the raw value back into
		// the text for editing.
		Run(form, "type price 1234.5");
		FormattedInputField price = (FormattedInputField)form.m_Fields["price"];
		Assert.Equal("1 234,50", price.text);
		Assert.Equal("1234.5", price.Value);
		price.OnPointerClick(new PointerEventData());
		Assert.Equal("1234.5", price.text);
	}

	[Fact]
	public void Formula_RecomputesOnVariableEdit_AndFollowsAnotherFormula()
	{
		FormExample form = Form();
		// Total comes to 2.5 × 4 = 10. Taxed is computed from total rather than from the fields,
		// so one edit reaches it through two formulas.
		Run(form, "type price 2.5", "type quantity 4");
		Assert.Equal("10,00", form.m_Fields["total"].text);
		Assert.Equal("12,00", form.m_Fields["taxed"].text);
	}

	[Fact]
	public void ClearForm_ResetsControls_ValidatorsAndTotalRecompute()
	{
		FormExample form = Form();
		Dropdown country = Add<Dropdown>(Root(form), "country");
		country.value = 2;
		// The -1 start value lets the final assert prove that clearing fired onValueChanged with
		// 0, rather than leaving the listener untouched.
		int fired = -1;
		country.onValueChanged.AddListener(v => fired = v);
		Run(form, "type email ann@example.com", "type name Ann", "type price 2.5", "type quantity 4", "click clear");
		// Cleared text fields go empty and the numeric ones show zero in their display format. The
		// total and taxed results are recomputed from those zeros.
		Assert.Equal("||0,00|0|0,00|0,00", string.Join("|", Texts(form)));
		Assert.Equal("0", ((FormattedInputField)form.m_Fields["price"]).Value);
		Assert.Equal("NOK NOK NOK NOK", Marks(form));
		Assert.Equal(0, country.value);
		Assert.Equal(0, fired);
	}

	[Fact]
	public void CustomToggle_ShowsObjectWhileOn_FiresClickEventWhenLeftOn()
	{
		FormExample form = Form();
		Assert.False(form.m_TermsText.activeSelf);
		Run(form, "toggle terms");
		Assert.True(form.m_TermsText.activeSelf);
		// Of the two clicks, only the second lands while the toggle is on, so exactly one such log
		// line is expected.
		Run(form, "toggle terms");
		Assert.False(form.m_TermsText.activeSelf);
		Assert.Single(Fresh.Log.ToString().Split('\n'), line => line.Contains("[terms] clicked while on"));
	}

	[Fact]
	public void ScrollbarHack_KeepsHandleSize()
	{
		FormExample form = Form();
		Run(form, "scroll 0.5");
		Assert.Equal(0.5f, form.m_Scrollbar.value);
		Assert.Equal(0.2f, form.m_Scrollbar.size);
		// The size is set by hand and the object is disabled and re-enabled, which checks that
		// enabling restores the handle size to 0.2.
		form.m_Scrollbar.size = 0.9f;
		form.m_Scrollbar.gameObject.SetActive(false);
		form.m_Scrollbar.gameObject.SetActive(true);
		Assert.Equal(0.2f, form.m_Scrollbar.size);
	}

	[Fact]
	public void FormulaField_NullVariable_LoggedWithItsPath()
	{
		FormExample form = Form();
		FormulaInputField subtotal = Add<FormulaInputField>(Root(form), "subtotal");
		subtotal.GetComponent<Formula>().m_Variables = new List<FormattedInputField> { null, (FormattedInputField)form.m_Fields["price"] };
		// A single frame at 30 fps is enough for the formula field to evaluate and log the null
		// first variable, naming it by its hierarchy path under the form root.
		Host.RunFrame(1f / 30f);
		Assert.Contains("[Error] Variable #0 on formula input field /Form/subtotal is null", Fresh.Log.ToString());
	}

	[Theory]
	[InlineData(V.ValidationType.NotEqual, V.ValidationValueComputationMethod.None, "a", "b", true)]
	[InlineData(V.ValidationType.Equal, V.ValidationValueComputationMethod.None, "a", "A", false)]
	[InlineData(V.ValidationType.More, V.ValidationValueComputationMethod.Numeral, "3", "3", false)]
	[InlineData(V.ValidationType.MoreOrEqual, V.ValidationValueComputationMethod.Numeral, "3", "3", true)]
	[InlineData(V.ValidationType.Less, V.ValidationValueComputationMethod.Numeral, "3", "3", false)]
	[InlineData(V.ValidationType.LessOrEqual, V.ValidationValueComputationMethod.Numeral, "3", "3", true)]
	[InlineData(V.ValidationType.MoreOrEqual, V.ValidationValueComputationMethod.Numeral, "abc", "1", false)]
	[InlineData(V.ValidationType.MoreOrEqual, V.ValidationValueComputationMethod.FormattedFieldNumeral, "", "1", false)]
	[InlineData(V.ValidationType.Less, V.ValidationValueComputationMethod.FormattedFieldNumeral, "1234", "1235", true)]
	[InlineData(V.ValidationType.More, V.ValidationValueComputationMethod.CustomMethod, "abcd", "3", true)]
	public void InputCheck_TestsTheComputedValue(V.ValidationType type, V.ValidationValueComputationMethod method, string text, string value, bool valid)
	{
		// The parent stays inactive while the field and validator are set up: the stub engine runs
		// Awake only when the object is active in the hierarchy, so the validator wakes at
		// SetActive(true) with its settings already in place. Examples: "abcd" has 4 letters, and
		// 4 > 3 is valid; "abc" is not a number, so the check fails; "a" vs "A" shows that Equal
		// is case-sensitive.
		Form();
		GameObject root = Inactive();
		InputField field = method == V.ValidationValueComputationMethod.FormattedFieldNumeral ? Add<FormattedInputField>(root, "field") : Add<InputField>(root, "field");
		field.text = text;
		FormattedInputField formatted = field as FormattedInputField;
		if (formatted != null) {
			// The format and separator are set before UpdateValue so the raw text is parsed and
			// shown with them.
			formatted.Format = "{0:N2}";
			formatted.NumberGroupSeparator = " ";
			formatted.UpdateValue(text);
		}
		V check = field.gameObject.AddComponent<V>();
		check.m_ValidationType = type;
		check.m_ValueComputationMethodType = method;
		check.m_ValidationValue = value;
		// The custom method counts the letters.
		check.m_CustomComputationMethod.AddListener(c => c.SetNumeralValue(c.GetRawValue().Length));
		root.SetActive(true);
		Assert.Equal(valid, check.IsValid());
	}

	[Theory]
	[InlineData(ToggleFormValidator.ValidationType.Checked, false, false)]
	[InlineData(ToggleFormValidator.ValidationType.Unchecked, false, true)]
	public void ToggleCheck_PassesWhenStateMatches(ToggleFormValidator.ValidationType type, bool on, bool valid)
	{
		Form();
		ToggleFormValidator check = Add<ToggleFormValidator>(new GameObject("Checks"), "agree");
		check.m_ValidationType = type;
		check.GetComponent<Toggle>().isOn = on;
		Assert.Equal(valid, check.IsValid());
	}

	[Theory]
	[InlineData("{0} + {1} * {2}", 14f)]
	[InlineData("10 - {1} - {0}", 5f)]
	[InlineData("{0} ^ {1} ^ 2", 512f)]
	[InlineData("({0} + {1}) * {2}", 20f)]
	[InlineData("-{0} ^ 2 + {1} - -{2}", 3f)]
	[InlineData("{1} / {0}", 1.5f)]
	[InlineData("{3} + 1", 1f)]
	public void Formula_EvaluatesWithItsVariablesInListOrder(string text, float expected)
	{
		Assert.Equal(expected, NewFormula(text).EvaluateFormula());
	}

	[Theory]
	[InlineData("{0} +")]
	[InlineData("* {0}")]
	[InlineData("({0} + 1")]
	[InlineData("{0})")]
	[InlineData("{0} {1}")]
	[InlineData("{4}")]
	[InlineData("{0")]
	[InlineData("{0} % 2")]
	public void Formula_Malformed_ThrowsFormatException(string text)
	{
		Formula formula = NewFormula(text);
		Assert.Throws<FormatException>(() => formula.EvaluateFormula());
	}

	static FormExample Form()
	{
		Fresh.Engine();
		return FormExample.Build();
	}

	static void Run(FormExample form, params string[] lines)
	{
		// Each command must be accepted; the command text is the failure message, so a rejected
		// step names itself.
		foreach (string line in lines)
			Assert.True(form.Execute(line), line);
	}

	static string Marks(FormExample form)
	{
		return string.Join(" ", form.m_Validators.ConvertAll(v => v.m_ValidationGraphic.sprite.name));
	}

	static IEnumerable<string> Texts(FormExample form)
	{
		foreach (InputField field in form.m_Fields.Values)
			yield return field.text;
	}

	static GameObject Root(FormExample form)
	{
		// The terms toggle's parent serves as the form root, so children added under it are
		// reached by form-wide actions such as clearing, as the dropdown test shows.
		return form.m_Terms.transform.parent.gameObject;
	}

	static GameObject Inactive()
	{
		GameObject root = new GameObject("Checks");
		root.SetActive(false);
		return root;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		// The parent is set before AddComponent, so the component's Awake follows the parent's
		// activity; worldPositionStays false keeps the local position as created.
		child.transform.SetParent(parent.transform, false);
		return child.AddComponent<T>();
	}

	// Variables {0}..{3} hold 2, 3, 4 and an empty Value.
	static Formula NewFormula(string text)
	{
		// Form is called first, so the root is active and Formula's Awake runs before m_Formula
		// and the variables are set.
		Form();
		GameObject root = new GameObject("Checks");
		Formula formula = Add<Formula>(root, "formula");
		formula.m_Formula = text;
		foreach (string value in new[] { "2", "3", "4", "" }) {
			FormattedInputField variable = Add<FormattedInputField>(root, "variable");
			variable.Value = value;
			formula.m_Variables.Add(variable);
		}
		return formula;
	}
}
