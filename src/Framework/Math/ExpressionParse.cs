using UnityEngine;
using System;


namespace DorreMex.Framework.Math
{
	enum ExpresionOperatorAssociativity
	{
		Left,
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
	
	
	delegate float Operation(float f1, float f2);
}
