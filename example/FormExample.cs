// An example caller of the framework's form controls: one form built from the real classes on the
// stand-in UI, under an inactive root that it then activates, driven by typed commands.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DorreMex.Framework.GUITools;

/// <summary>
/// Builds one form of named input fields, a terms toggle, send and clear buttons and a scrollbar,
/// then drives it by text commands and reports its state as text; Build must be called first, as
/// the constructor leaves these references unset.
/// </summary>
public class FormExample
{
	public const string c_Usage = "commands: type <field> <text>, click send|clear, toggle terms, scroll <value>, quit";

	/// <summary>
	/// Every field by its name, numeric and formula fields included; Execute's type command looks
	/// names up here and Describe prints each entry.
	/// </summary>
	public Dictionary<string, InputField> m_Fields = new Dictionary<string, InputField>();
	/// <summary>
	/// Filled by Mark in build order; Describe prints each validator's object name with the name of
	/// the sprite its graphic shows, OK or NOK.
	/// </summary>
	public List<FormValidator> m_Validators = new List<FormValidator>();
	public Dictionary<string, Button> m_Buttons = new Dictionary<string, Button>();
	public CustomToggle m_Terms;
	public GameObject m_TermsText;
	public Scrollbar m_Scrollbar;
	/// <summary>
	/// Last message passed to Report; stays empty until the send button or a failed check reports.
	/// </summary>
	public string m_Sent = string.Empty;

	/// <summary>
	/// 1×1 placeholder sprites told apart only by their names, which are what Describe prints for a
	/// validator's mark.
	/// </summary>
	private static readonly Sprite s_OK = Blank("OK");
	private static readonly Sprite s_NOK = Blank("NOK");

	public static FormExample Build()
	{
		FormExample form = new FormExample();
		GameObject root = new GameObject("Form");
		// Components added below an inactive root do not run Awake or OnEnable until the root is
		// activated, so each one starts with every field set here already.
		root.SetActive(false);

		form.Validate(form.Field<InputField>(root, "email"), InputFieldFormValidator.ValidationType.Email, "The e-mail is not valid");
		form.Validate(form.Field<InputField>(root, "name"), InputFieldFormValidator.ValidationType.NotEmpty, "The name is missing");
		FormattedInputField price = form.Number<FormattedInputField>(root, "price", "{0:N2}");
		FormattedInputField quantity = form.Number<FormattedInputField>(root, "quantity", "{0:N0}");
		// Requires quantity to be at least 1, with the value taken through the
		// FormattedFieldNumeral computation method.
		InputFieldFormValidator atLeastOne = form.Validate(quantity, InputFieldFormValidator.ValidationType.MoreOrEqual, "Order at least one");
		atLeastOne.m_ValueComputationMethodType = InputFieldFormValidator.ValidationValueComputationMethod.FormattedFieldNumeral;
		atLeastOne.m_ValidationValue = "1";
		// Formulas chain: total multiplies price by quantity, {0} and {1} standing for the
		// variables in the order passed, and taxed reads total as its {0}.
		FormulaInputField total = form.Formula(root, "total", "{0} * {1}", price, quantity);
		form.Formula(root, "taxed", "{0} * 1.2", total);

		GameObject terms = Child(root, "terms");
		form.m_TermsText = Child(terms, "TermsText");
		form.m_Terms = terms.AddComponent<CustomToggle>();
		form.m_Terms.TargetObject = form.m_TermsText;
		form.m_Terms.onClickEvent.AddListener(() => Debug.Log("[terms] clicked while on"));
		ToggleFormValidator accepted = terms.AddComponent<ToggleFormValidator>();
		accepted.m_ValidationType = ToggleFormValidator.ValidationType.Checked;
		form.Mark(accepted, "The terms are not accepted");

		Button send = form.AddButton<Button>(root, "send");
		send.onClick.AddListener(() => form.Report("form sent"));
		FormCheckValidation check = send.gameObject.AddComponent<FormCheckValidation>();
		check.m_FormRoot = root.transform;
		// TrimEnd drops any trailing newlines from the errors text, so the report ends on the last
		// message.
		check.m_NOKEvent.AddListener(errors => form.Report("errors:\n" + errors.TrimEnd('\n')));
		form.AddButton<ClearFormButton>(root, "clear").m_RootObjectToReset = root.transform;

		GameObject scroll = Child(root, "scroll");
		form.m_Scrollbar = scroll.AddComponent<Scrollbar>();
		scroll.AddComponent<ScrollbarHandleSizeHack>().m_ForcedSize = 0.2f;

		root.SetActive(true);
		// One frame after activation lets the newly started components update once before the form
		// is returned.
		Host.RunFrame(1f / 30f);
		return form;
	}

	/// <summary>
	/// Runs one command and then one frame; returns false for an unknown command or an unknown
	/// field or button name, which Program answers by printing c_Usage.
	/// </summary>
	public bool Execute(string line)
	{
		// At most three parts, so typed text keeps its spaces: "type name a b" gives type, name
		// and "a b".
		string[] words = line.Trim().Split(new[] { ' ' }, 3);
		string argument = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "type":
				InputField field;
				if (!m_Fields.TryGetValue(argument, out field))
					return false;
				string text = words.Length > 2 ? words[2] : string.Empty;
				// Clicks into the field, sets the text, then fires onEndEdit, the order a user's
				// edit takes, so end-of-edit listeners see the new text.
				field.OnPointerClick(new PointerEventData());
				field.text = text;
				field.onEndEdit.Invoke(text);
				break;
			case "click":
				Button button;
				if (!m_Buttons.TryGetValue(argument, out button))
					return false;
				button.OnPointerClick(new PointerEventData());
				break;
			case "toggle":
				m_Terms.OnPointerClick(new PointerEventData());
				break;
			case "scroll":
				// A scroll view resizes the handle to the visible part of its content as it scrolls.
				m_Scrollbar.size = 0.9f;
				// A malformed or missing value throws FormatException, which Program catches and
				// prints.
				m_Scrollbar.value = float.Parse(argument, CultureInfo.InvariantCulture);
				break;
			default:
				return false;
		}
		Host.RunFrame(1f / 30f);
		return true;
	}

	public string Describe()
	{
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, InputField> field in m_Fields)
			text.AppendFormat("{0}: \"{1}\"\n", field.Key, field.Value.text);
		foreach (FormValidator validator in m_Validators)
			text.AppendFormat("{0} check: {1}\n", validator.name, validator.m_ValidationGraphic.sprite.name);
		text.AppendFormat(CultureInfo.InvariantCulture, "terms: {0} (text {1}) | scrollbar value {2:0.00} size {3:0.00}\n",
			m_Terms.isOn ? "on" : "off", m_TermsText.activeSelf ? "shown" : "hidden", m_Scrollbar.value, m_Scrollbar.size);
		text.Append("send: " + m_Sent);
		return text.ToString();
	}

	private void Report(string message)
	{
		m_Sent = message;
		Debug.Log("[send] " + message);
	}

	/// <summary>
	/// A second field under the same name replaces the first in m_Fields.
	/// </summary>
	private T Field<T>(GameObject root, string name) where T : InputField
	{
		T field = Child(root, name).AddComponent<T>();
		m_Fields[name] = field;
		return field;
	}

	private T Number<T>(GameObject root, string name, string format) where T : FormattedInputField
	{
		T field = Field<T>(root, name);
		field.Format = format;
		field.NumberGroupSeparator = " ";
		// Gives the field a starting value of 0 before anything is typed.
		field.UpdateValue("0");
		return field;
	}

	private FormulaInputField Formula(GameObject root, string name, string formula, params FormattedInputField[] variables)
	{
		FormulaInputField field = Number<FormulaInputField>(root, name, "{0:N2}");
		field.interactable = false;
		// The Formula logic is read from the field's own object rather than added here.
		Formula logic = field.GetComponent<Formula>();
		logic.m_Formula = formula;
		logic.m_Variables = new List<FormattedInputField>(variables);
		return field;
	}

	private InputFieldFormValidator Validate(InputField field, InputFieldFormValidator.ValidationType type, string message)
	{
		InputFieldFormValidator validator = field.gameObject.AddComponent<InputFieldFormValidator>();
		validator.m_ValidationType = type;
		Mark(validator, message);
		return validator;
	}

	private void Mark(FormValidator validator, string message)
	{
		validator.m_ErrorMessage = message;
		// Checkmark shows the OK or NOK sprite on the Mark image child created below.
		validator.m_ValidationCallback = FormValidator.ValidationCallback.Checkmark;
		validator.m_ValidationGraphic = Child(validator.gameObject, "Mark").AddComponent<Image>();
		validator.m_ValidationOKSprite = s_OK;
		validator.m_ValidationNOKSprite = s_NOK;
		m_Validators.Add(validator);
	}

	private T AddButton<T>(GameObject root, string name) where T : Button
	{
		T button = Child(root, name).AddComponent<T>();
		m_Buttons[name] = button;
		return button;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// worldPositionStays false keeps the child's local transform as created instead of
		// adjusting it to preserve a world position.
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	private static Sprite Blank(string name)
	{
		Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}
}
