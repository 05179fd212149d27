using UnityEngine;

namespace DorreMex.Framework.Save {

	// A value kept in PlayerPrefs under a key, stored as an int.
	public abstract class PlayerPrefsField<T> {

		private string	m_Key;
		private T		m_DefaultValue;
		private T		m_Value;

		#region Core

		protected PlayerPrefsField( string key, T defaultValue ) {
			m_Key			= key;
			m_DefaultValue	= defaultValue;
			m_Value			= defaultValue;
		}

		public void Load() {
			m_Value			= PlayerPrefs.HasKey( m_Key ) ? FromInt( PlayerPrefs.GetInt( m_Key ) ) : m_DefaultValue;
		}

		public T GetValue() {
			return m_Value;
		}

		public void SetValue( T value ) {
			m_Value			= value;
		}

		// saveNow writes the prefs to disk at once; otherwise Unity writes them on quit.
		public void Save( bool saveNow ) {
			PlayerPrefs.SetInt( m_Key, ToInt( m_Value ) );
			if( saveNow )
				PlayerPrefs.Save();
		}

		protected abstract T FromInt( int value );
		protected abstract int ToInt( T value );
		#endregion
	}
}
