/*
 * Integer 2D grid vector with direction constants, addition, scaling and value equality; the
 * Vector2 constructor truncates each component.
 */
using UnityEngine;

namespace DorreMex.Framework.Math {

	public struct IntVector2 {

		public static readonly IntVector2 left		= new IntVector2( -1, 0 );
		public static readonly IntVector2 right		= new IntVector2( 1, 0 );
		public static readonly IntVector2 up		= new IntVector2( 0, 1 );
		public static readonly IntVector2 down		= new IntVector2( 0, -1 );
		public static readonly IntVector2 zero		= new IntVector2( 0, 0 );

		public int x;
		public int y;

		#region Initializations

		public IntVector2( int x, int y ) {
			this.x		= x;
			this.y		= y;
		}

		// Truncates toward zero, as an (int) cast does.
		public IntVector2( Vector2 v ) {
			x			= (int)v.x;
			y			= (int)v.y;
		}
		#endregion


		#region Operators

		public static IntVector2 operator +( IntVector2 a, IntVector2 b ) {
			return new IntVector2( a.x + b.x, a.y + b.y );
		}

		public static IntVector2 operator *( IntVector2 a, int factor ) {
			return new IntVector2( a.x * factor, a.y * factor );
		}

		public static bool operator ==( IntVector2 a, IntVector2 b ) {
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=( IntVector2 a, IntVector2 b ) {
			return !( a == b );
		}

		public override bool Equals( object other ) {
			// Only another IntVector2 compares equal; a boxed Vector2 with the same values does
			// not.
			return other is IntVector2 && this == (IntVector2)other;
		}

		public override int GetHashCode() {
			// Multiplying x by 397 keeps swapped pairs apart: (1, 0) hashes to 397, (0, 1) to 1.
			return ( x * 397 ) ^ y;
		}
		#endregion
	}
}
