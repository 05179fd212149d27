using System;

namespace DorreMex.Framework.EditorTools {

	// Marks an int method of a UnityEvent target as taking a value of the given enum.
	public class EnumActionAttribute : Attribute {

		public Type m_EnumType;

		public EnumActionAttribute( Type enumType ) {
			m_EnumType		= enumType;
		}
	}
}
