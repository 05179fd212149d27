using UnityEngine;

namespace DorreMex.Framework.Extensions {

	public static class ExtensionMethods {

		#region Transform

		public static void ClearChildren( this Transform transform ) {
			// From the last child: Destroy may detach a child at once.
			for( int i = transform.childCount - 1; i >= 0; i-- )
				Object.Destroy( transform.GetChild( i ).gameObject );
		}

		// "/Root/Child/Leaf"
		public static string GetPath( this Transform transform ) {
			string path		= "/" + transform.name;
			for( Transform parent = transform.parent; parent != null; parent = parent.parent )
				path		= "/" + parent.name + path;
			return path;
		}
		#endregion


		#region Array

		public static void Populate<T>( this T[] array, T value ) {
			for( int i = 0; i < array.Length; i++ )
				array[i]	= value;
		}
		#endregion


		#region Camera

		// x and y in 0..1 over the camera's view.
		public static Vector3 GetNormalizedScreenPosition( this Camera camera, Vector3 worldPosition ) {
			return camera.WorldToViewportPoint( worldPosition );
		}
		#endregion
	}
}
