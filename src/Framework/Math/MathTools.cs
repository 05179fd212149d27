/*
 * Random selection helpers over the global LehmerRandom: uniform picks without repetition by
 * drawing from a shrinking copy, and Gaussian-weighted picks that skip indexes already chosen.
 */
using System.Collections.Generic;

namespace DorreMex.Framework.Math {

	public static class MathTools {

		// Count distinct items of the list (at most all of them), in random order.
		public static List<T> GetRandomNonDuplicates<T>( List<T> list, int count ) {
			List<T> pool		= new List<T>( list );
			List<T> result		= new List<T>();
			count				= System.Math.Min( count, pool.Count );

			for( int i = 0; i < count; i++ ) {
				int index		= LehmerRandom.GlobalInstance.Range( 0, pool.Count );
				result.Add( pool[index] );
				// Removing each drawn item keeps picks distinct and leaves the caller's list
				// untouched.
				pool.RemoveAt( index );
			}
			return result;
		}

		// Distinct items, their indexes drawn with a Gaussian around the middle of the list.
		public static List<int> GetRandomGaussianNonDuplicates( List<int> list, int count ) {
			List<int> result		= new List<int>();
			HashSet<int> picked		= new HashSet<int>();
			double middle			= ( list.Count - 1 ) * 0.5;
			double sigma			= list.Count * 0.25;
			count					= System.Math.Min( count, list.Count );

			while( result.Count < count ) {
				// Box-Muller
				double u1			= System.Math.Max( LehmerRandom.GlobalInstance.Value, 1e-7 );
				double u2			= LehmerRandom.GlobalInstance.Value;
				double gaussian		= System.Math.Sqrt( -2.0 * System.Math.Log( u1 ) ) * System.Math.Cos( 2.0 * System.Math.PI * u2 );

				int index			= (int)System.Math.Round( middle + gaussian * sigma );
				// Out-of-range draws clamp to the ends; with 9 items the middle is 4 and sigma
				// 2.25, so a Gaussian of 1 gives round(6.25) = 6.
				index				= System.Math.Max( 0, System.Math.Min( list.Count - 1, index ) );
				if( picked.Add( index ) )
					result.Add( list[index] );
			}
			return result;
		}

		// Max inclusive.
		public static List<int> GetRandomNonDuplicateInts( int min, int max, int count ) {
			List<int> values		= new List<int>();
			for( int i = min; i <= max; i++ )
				values.Add( i );
			return GetRandomNonDuplicates( values, count );
		}
	}
}
