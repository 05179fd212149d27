/*
 * Seeded pseudo-random generator with a shared global instance seeded from the clock at creation;
 * Value and both Range overloads all advance the same state through Next.
 */
namespace DorreMex.Framework.Math {

	// Park-Miller Lehmer generator: state = state * 48271 mod (2^31 - 1), the state never 0.
	public class LehmerRandom {

		private const ulong c_Multiplier				= 48271;
		private const uint c_Modulus					= 2147483647;

		private static LehmerRandom s_GlobalInstance	= new LehmerRandom();

		private uint m_Seed;
		private uint m_State;

		///////////////////////////////////////////////////////////////////////

		#region Getters/Setters

		public static LehmerRandom GlobalInstance {
			get { return s_GlobalInstance; }
		}

		// Setting the seed restarts the sequence from it.
		public uint Seed {
			get { return m_Seed; }
			set {
				m_Seed		= value;
				// A state of 0 would stay 0 forever, so a seed of 0 or 2147483647 starts from 1.
				m_State		= value % c_Modulus;
				if( m_State == 0 )
					m_State	= 1;
			}
		}

		// In [0, 1].
		public float Value {
			// Next returns 1 to modulus − 1, so subtracting 1 and dividing by modulus − 2 spans
			// exactly 0 to 1.
			get { return ( Next() - 1 ) / (float)( c_Modulus - 2 ); }
		}
		#endregion


		#region Core

		public LehmerRandom() {
			SetSeedFromTime();
		}

		public void SetSeedFromTime() {
			Seed			= (uint)System.DateTime.Now.Ticks;
		}

		// Max exclusive.
		public int Range( int min, int max ) {
			if( max <= min )
				return min;
			return min + (int)( Next() % (uint)( max - min ) );
		}

		public float Range( float min, float max ) {
			return min + ( max - min ) * Value;
		}

		private uint Next() {
			// The ulong multiplier keeps the product, under 2^31 × 48271, from overflowing.
			m_State			= (uint)( m_State * c_Multiplier % c_Modulus );
			return m_State;
		}
		#endregion
	}
}
