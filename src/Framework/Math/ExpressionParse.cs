/*
 * Evaluates arithmetic formula strings to a float in a single pass. Tokenize splits the text into
 * numerals, {n} variables, operators and parentheses. Evaluate pushes operands onto a value stack
 * and operators onto an operator stack, and it applies stacked operators whenever precedence and
 * associativity say they bind first. An expectOperand flag tracks whether the next token must be
 * an operand. That flag both rejects malformed input and decides when a '-' is unary. Every syntax
 * problem raises a FormatException that quotes the whole formula.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;


namespace DorreMex.Framework.Math
{
	enum ExpressionOperatorAssociativity
	{
		Left,
		/// <summary>
		/// Right-associative operators group from the right, so 2^3^2 means 2^(3^2).
		/// </summary>
		Right
	};
	
	
	enum ExpressionTokenType
	{
		Variable,
		Operator,
		Numeral,
		OpenParentheses,
		CloseParentheses,
		String,
	}
	
	
	/// <summary>
	/// Binary shape; unary minus also uses it and ignores its first argument.
	/// </summary>
	delegate float Operation(float f1, float f2);


	// Shunting-yard evaluation of numbers, variables {0}, {1}... (indexes into variables),
	// + - * / ^ (^ right-associative), parentheses and unary minus.
	public static class ExpressionEvaluator
	{
		/// <summary>
		/// Stack-only marker for unary minus; Tokenize rejects '~' in input, so it never clashes
		/// with a real operator.
		/// </summary>
		private const char c_UnaryMinus = '~';

		private class Operator
		{
			public int m_Precedence;
			public ExpressionOperatorAssociativity m_Associativity;
			public Operation m_Operation;

			public Operator(int precedence, ExpressionOperatorAssociativity associativity, Operation operation)
			{
				m_Precedence = precedence;
				m_Associativity = associativity;
				m_Operation = operation;
			}
		}

		/// <summary>
		/// Higher precedence binds tighter. Unary minus (3) sits below ^ (4), so -2^2 evaluates to
		/// -(2^2) = -4.
		/// </summary>
		private static readonly Dictionary<char, Operator> s_Operators = new Dictionary<char, Operator>
		{
			{ '+', new Operator(1, ExpressionOperatorAssociativity.Left, (a, b) => a + b) },
			{ '-', new Operator(1, ExpressionOperatorAssociativity.Left, (a, b) => a - b) },
			{ '*', new Operator(2, ExpressionOperatorAssociativity.Left, (a, b) => a * b) },
			{ '/', new Operator(2, ExpressionOperatorAssociativity.Left, (a, b) => a / b) },
			{ c_UnaryMinus, new Operator(3, ExpressionOperatorAssociativity.Right, (a, b) => -b) },
			{ '^', new Operator(4, ExpressionOperatorAssociativity.Right, (a, b) => (float)System.Math.Pow(a, b)) },
		};

		public static float Evaluate(string formula, float[] variables)
		{
			Stack<float> values = new Stack<float>();
			Stack<char> operators = new Stack<char>();
			// True at the start and after an operator or '('; false after a number, a variable or
			// ')'.
			bool expectOperand = true;

			foreach (KeyValuePair<ExpressionTokenType, string> token in Tokenize(formula))
			{
				switch (token.Key)
				{
					case ExpressionTokenType.Numeral:
					case ExpressionTokenType.Variable:
						if (!expectOperand)
							throw Error(formula, "missing operator before '" + token.Value + "'");
						values.Push(token.Key == ExpressionTokenType.Numeral ? ParseNumber(formula, token.Value) : GetVariable(formula, token.Value, variables));
						expectOperand = false;
						break;

					case ExpressionTokenType.OpenParentheses:
						if (!expectOperand)
							throw Error(formula, "missing operator before '('");
						operators.Push('(');
						break;

					case ExpressionTokenType.CloseParentheses:
						if (expectOperand)
							throw Error(formula, "missing operand before ')'");
						// Applies everything back to the matching '(' and then discards that '('.
						while (operators.Count > 0 && operators.Peek() != '(')
							Apply(values, operators.Pop());
						if (operators.Count == 0)
							throw Error(formula, "a ')' has no matching '('");
						operators.Pop();
						break;

					case ExpressionTokenType.Operator:
						// A '-' where an operand is expected is a unary minus: it takes no left operand.
						if (expectOperand)
						{
							if (token.Value != "-")
								throw Error(formula, "missing operand before '" + token.Value + "'");
							// expectOperand stays true, so "--3" stacks two markers and evaluates
							// to 3, and "2*-3" gives -6.
							operators.Push(c_UnaryMinus);
							break;
						}
						Operator current = s_Operators[token.Value[0]];
						// In 8-3-2, when the second '-' arrives, the stacked '-' has equal
						// precedence and is left-associative, so 8-3=5 is applied first and then
						// 5-2=3.
						while (operators.Count > 0 && operators.Peek() != '(' && Precedes(s_Operators[operators.Peek()], current))
							Apply(values, operators.Pop());
						operators.Push(token.Value[0]);
						expectOperand = true;
						break;
				}
			}

			// An empty or whitespace-only formula also fails here, because no operand ever
			// arrived.
			if (expectOperand)
				throw Error(formula, "an operand is missing at the end");
			while (operators.Count > 0)
			{
				char op = operators.Pop();
				if (op == '(')
					throw Error(formula, "a '(' is never closed");
				Apply(values, op);
			}
			return values.Pop();
		}

		private static bool Precedes(Operator top, Operator current)
		{
			// The stacked operator is popped when it binds tighter, or binds equally while the
			// incoming one is left-associative. For 2^3^2, both ^ stay stacked, giving 3^2=9 and
			// then 2^9=512.
			return top.m_Precedence > current.m_Precedence
				|| (top.m_Precedence == current.m_Precedence && current.m_Associativity == ExpressionOperatorAssociativity.Left);
		}

		private static void Apply(Stack<float> values, char op)
		{
			float right = values.Pop();
			// Unary minus pops only its one operand, and 0 fills the unused left argument.
			float left = op == c_UnaryMinus ? 0f : values.Pop();
			values.Push(s_Operators[op].m_Operation(left, right));
		}

		private static List<KeyValuePair<ExpressionTokenType, string>> Tokenize(string formula)
		{
			List<KeyValuePair<ExpressionTokenType, string>> tokens = new List<KeyValuePair<ExpressionTokenType, string>>();
			int i = 0;
			while (i < formula.Length)
			{
				char c = formula[i];
				// start marks the token's first character, and i already points past it, so
				// skipped whitespace still advances.
				int start = i++;
				ExpressionTokenType type;

				if (char.IsWhiteSpace(c))
					continue;
				else if (char.IsDigit(c) || c == '.')
				{
					// Digits and dots are gathered greedily, so "1.2.3" becomes one token that
					// ParseNumber then rejects.
					while (i < formula.Length && (char.IsDigit(formula[i]) || formula[i] == '.'))
						i++;
					type = ExpressionTokenType.Numeral;
				}
				else if (c == '{')
				{
					// The token runs to the first '}' after the '{'. IndexOf returns -1 when there
					// is none, which makes i zero.
					i = formula.IndexOf('}', start) + 1;
					if (i == 0)
						throw Error(formula, "a '{' is never closed");
					type = ExpressionTokenType.Variable;
				}
				else if (c == '(')
					type = ExpressionTokenType.OpenParentheses;
				else if (c == ')')
					type = ExpressionTokenType.CloseParentheses;
				else if ("+-*/^".IndexOf(c) >= 0)
					type = ExpressionTokenType.Operator;
				else
					throw Error(formula, "unexpected character '" + c + "'");

				tokens.Add(new KeyValuePair<ExpressionTokenType, string>(type, formula.Substring(start, i - start)));
			}
			return tokens;
		}

		private static float ParseNumber(string formula, string text)
		{
			float value;
			// Invariant culture makes '.' the decimal separator whatever the device locale.
			if (!float.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
				throw Error(formula, "'" + text + "' is not a number");
			return value;
		}

		private static float GetVariable(string formula, string text, float[] variables)
		{
			int index;
			// The text between the braces must be bare digits under NumberStyles.None, so "{ 1}"
			// and "{-1}" fail. An index at or past the array length is refused as well.
			if (!int.TryParse(text.Substring(1, text.Length - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index) || index >= variables.Length)
				throw Error(formula, "variable " + text + " is not one of the " + variables.Length + " variables");
			return variables[index];
		}

		private static FormatException Error(string formula, string reason)
		{
			return new FormatException("Cannot evaluate formula \"" + formula + "\": " + reason + ".");
		}
	}
}
