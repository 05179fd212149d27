using UnityEngine;

namespace DorreMex.Framework.PatternsAndStructures {

	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

		private static T s_Instance = null;

		#region Getters/Setters

		// The live component of type T, created on a new GameObject when no scene holds one.
		public static T Instance {
			get {
				if( s_Instance == null ) {
					s_Instance = FindObjectOfType<T>();
					if( s_Instance == null )
						s_Instance = new GameObject( typeof(T).Name ).AddComponent<T>();
				}
				return s_Instance;
			}
		}
		#endregion
	}
}
