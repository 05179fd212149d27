/*
 * Int preference stored as is; both conversions pass the value through unchanged.
 */
namespace DorreMex.Framework.Save {

	public class IntPlayerPrefsField : PlayerPrefsField<int> {

		public IntPlayerPrefsField( string key, int defaultValue ) : base( key, defaultValue ) {
		}

		protected override int FromInt( int value ) {
			return value;
		}

		protected override int ToInt( int value ) {
			return value;
		}
	}
}
