/*
 * Lazily created shared instance of T, made with its parameterless constructor on first access.
 */
namespace DorreMex.Framework.PatternsAndStructures {

	public class Singleton<T> where T : new() {

		private static T s_Instance;

		#region Getters/Setters

		public static T Instance {
			get {
				if( s_Instance == null )
					s_Instance = new T();
				return s_Instance;
			}
		}
		#endregion
	}
}
