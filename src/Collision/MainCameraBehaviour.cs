/*
 * Main orthographic view of the map, tilted 80° down. Reposition centres it over the map and sizes
 * it to the map's height. UpdateScreenshot renders one frame into a render texture and copies it
 * into a Texture2D for the secondary camera. PrepareTransition stores start and target sizes that
 * CoreTransitionUpdate lerps between as the base class advances progress.
 */
using System;
using UnityEngine;

namespace DorreMex.Collision {

	public class MainCameraBehaviour : BaseCameraBehaviour {

		private const float c_MinAddedTileWidth				= 0.75f;
		private const float c_ScreenReferenceRatio			= 16f/9f;
		private const float c_Angle							= 80f;
		private const float c_YCoordinate					= 20f;
		private const float c_UpperDeadZone					= 0.15f;
		private const float c_LowerDeadZone					= 0.15f;
		private const string c_GameLayerName				= "Game";
		private const string c_MaskLayerName				= "Mask";

		// Screenshot variables
		public GameObject				m_Water						= null;
		public Material					m_ScreenshotMaterial		= null;
		private RenderTexture 			m_ScreenshotRenderTexture	= null;
		private Texture2D				m_ScreenshotTexture			= null;

		// Transition variables
		private float m_StartingSize;
		private float m_TargetSize;



		#region Core

		public override void Awake() {
			base.Awake();

			m_Camera.transform.rotation	= Quaternion.Euler( c_Angle, 0f, 0f );

			// Sized from the screen once in Awake, with a 16-bit depth buffer.
			m_ScreenshotRenderTexture	= new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
			m_ScreenshotTexture 		= new Texture2D(m_ScreenshotRenderTexture.width,m_ScreenshotRenderTexture.height,TextureFormat.ARGB32,false);
			m_ScreenshotTexture.filterMode		= FilterMode.Bilinear;

			m_ScreenshotMaterial.SetTexture( "_MainTex",m_ScreenshotRenderTexture );
		}

		public Texture2D UpdateScreenshot() {

			// Render the screenshot in a texture
			
			m_Camera.targetTexture		= m_ScreenshotRenderTexture;
			// Clears to a solid colour for a complete image, then restores depth-only clearing for
			// normal rendering.
			m_Camera.clearFlags			= CameraClearFlags.SolidColor;
			m_Camera.Render();
			m_Camera.clearFlags			= CameraClearFlags.Depth;
			m_Camera.targetTexture		= null;

			// The previous active render texture is restored so later reads and draws are not
			// redirected.
			RenderTexture previous		= RenderTexture.active;
		    RenderTexture.active 		= m_ScreenshotRenderTexture;
		    m_ScreenshotTexture.ReadPixels(new Rect(0, 0, m_ScreenshotRenderTexture.width, m_ScreenshotRenderTexture.height), 0, 0);
    		m_ScreenshotTexture.Apply();
			RenderTexture.active		= previous;

			return m_ScreenshotTexture;
		}

		#endregion


		public void Reposition( Vector3 mapCenterPosition, int height ) {

			mapCenterPosition.y			= c_YCoordinate;
			// Tilt measured from vertical: 90 - 80 = 10°.
			float angle					= (90f - c_Angle) * Mathf.Deg2Rad;

			// Moves the camera back so its tilted view from height 20 looks at the map centre: 20
			// × tan 10° ≈ 3.53 units.
			mapCenterPosition.z		    -= c_YCoordinate * Mathf.Tan( angle );
			mapCenterPosition.z			+= TileBehaviour.c_TileDepth * Mathf.Tan( angle ) * 0.65f;
			m_Camera.orthographicSize	= ComputeCameraSize( height );
			transform.position			= mapCenterPosition;
		}

		private static float ComputeCameraSize( int height ) {
			
			float deadZones			= c_UpperDeadZone + c_LowerDeadZone;
			float usedSpace			= 1f - deadZones;

			// The orthographic size is half the view height, and the dead zones leave 70% of the
			// screen. Example: 10 rows give 10 × tileHeight × 0.5 / 0.7 ≈ 7.14 tile heights.
			return height * TileBehaviour.c_TileHeight * 0.5f / usedSpace;
		}

		#region Transition

		public void PrepareTransition( float startingSizeFactor, float targetSizeFactor, float duration, Action callback = null ) {

			// Both sizes are multiples of the current size, so a factor of 1 returns to the
			// framing set by Reposition.
			m_StartingSize			= m_Camera.orthographicSize * startingSizeFactor;
			m_TargetSize			= m_Camera.orthographicSize * targetSizeFactor;
			m_Callback				= callback;

			m_TransitionDuration	= duration;
			UpdateTransition();
		}

		protected override void CoreTransitionUpdate( float progress ) {
			m_Camera.orthographicSize			= Mathf.Lerp( m_StartingSize, m_TargetSize, progress );
		}

		#endregion
	}

}
