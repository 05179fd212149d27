using System;
using System.Collections;
using UnityEngine;
using DorreMex.Framework.Math;

namespace DorreMex.Framework.Rendering {

	public static class ScreenshotHelper {

		public enum ScreenshotMethod {
			ReadScreenToTexture,
		}

		// At the end of the frame, reads the screen into a new texture of that size for the callback.
		public static IEnumerator TakeScreenshot( IntVector2 size, ScreenshotMethod method, Action<Texture2D> callback ) {
			yield return new WaitForEndOfFrame();

			Texture2D texture		= new Texture2D( size.x, size.y, TextureFormat.ARGB32, false );
			RenderTexture.active	= null;
			texture.ReadPixels( new Rect( 0, 0, size.x, size.y ), 0, 0 );
			texture.Apply();

			callback( texture );
		}
	}
}
