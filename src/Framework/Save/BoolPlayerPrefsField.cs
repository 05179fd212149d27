/*
 * Bool preference stored as an int: any nonzero value reads as true, and writing stores 1 or 0.
 */
namespace DorreMex.Framework.Save {

	public class BoolPlayerPrefsField : PlayerPrefsField<bool> {

		public BoolPlayerPrefsField( string key, bool defaultValue ) : base( key, defaultValue ) {
		}

		protected override bool FromInt( int value ) {
			return value != 0;
		}

		protected override int ToInt( bool value ) {
			return value ? 1 : 0;
		}
	}
}
