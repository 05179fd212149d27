using UnityEngine;

namespace DorreMex.Collision {

	public class SecondaryCameraBehaviour : BaseCameraBehaviour {

		private const int c_PixelsPerUnit	= 100;	// Pixels per Unity unit
		
		public SpriteRenderer m_ScreenshotObject		= null;


		// Used for Screenshots
		private float m_SpriteWidth						= 0;
		private float m_SpriteHeight					= 0;

		// Used to hide everything around the hole
		private Vector3 m_FirstCameraPosition			= Vector3.zero;
		private Vector3 m_HoleLocalPosition				= Vector3.zero;

		///////////////////////////////////////////////////////////////////////

		#region Core

		public void Reposition() {

			// Convert pixel distances to our scale system
			m_SpriteWidth				= (float)Screen.width/c_PixelsPerUnit;
			m_SpriteHeight				= (float)Screen.height/c_PixelsPerUnit;

			// Get the distance necessary for the camera to make coincide
			// the view of the screenshot, by aligning the camera over the sprite
			transform.localPosition		=	new Vector3( 0, 0, -(m_SpriteHeight*0.5f) / Mathf.Tan( Mathf.Deg2Rad*m_Camera.fieldOfView/2f ) );

			// Cache camera position for transition
			m_FirstCameraPosition		= transform.localPosition;
		}

		public void UpdateScreenshot( Texture2D texture, Vector2 holeScreenPosition )
		{
			// Update screenshot sprite
			m_ScreenshotObject.sprite	= Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0.5f,0.5f));

			// Convert screenPosition to localPosition
			Vector2 relativePos			= holeScreenPosition-Vector2.one*0.5f;
			m_HoleLocalPosition			= new Vector3(relativePos.x*m_SpriteWidth,relativePos.y*m_SpriteHeight,0f);
		}

		public void ShowScreenshot() {
			m_ScreenshotObject.gameObject.SetActive( true );
		}

		public void HideScreenshot() {
			m_ScreenshotObject.gameObject.SetActive( false );
		}

		#endregion

		#region Transition

		public void PrepareTransition( float duration, System.Action callback = null ) {

			m_Callback				= callback;

			m_TransitionDuration	= duration;
			UpdateTransition();
		}

		protected override void CoreTransitionUpdate( float progress ) {
			m_Camera.transform.localPosition			= Vector3.Lerp( m_FirstCameraPosition, m_HoleLocalPosition, progress );
		}

		#endregion
	}

}
