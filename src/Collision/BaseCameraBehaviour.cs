/*
 * Base for camera components that play a timed transition. StartTransition runs a coroutine that,
 * each frame, adds the frame time and passes progress clamped to 0..1 to the subclass's
 * CoreTransitionUpdate. When the duration is reached it resets the elapsed time and calls
 * m_Callback, so subclasses set m_TransitionDuration and m_Callback before starting.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DorreMex.Collision {

	public abstract class BaseCameraBehaviour : MonoBehaviour {

		protected Camera		m_Camera				= null;

		// Transition variables
		protected Action		m_Callback				= null;
		protected float			m_TransitionDuration;
		private float			m_ElapsedTime;

		///////////////////////////////////////////////////////////////////////

		#region Core

		public virtual void Awake() {
			m_Camera				= GetComponent<Camera>();
		}
		#endregion


		#region Transition

		// Plays the transition over m_TransitionDuration seconds, then calls m_Callback.
		public void StartTransition() {
			StartCoroutine( PlayTransition() );
		}

		protected void UpdateTransition() {
			CoreTransitionUpdate( Mathf.Clamp01( m_ElapsedTime / m_TransitionDuration ) );
		}

		protected abstract void CoreTransitionUpdate( float progress );

		private IEnumerator PlayTransition() {
			while( m_ElapsedTime < m_TransitionDuration ) {
				yield return null;
				m_ElapsedTime		+= Time.deltaTime;
				UpdateTransition();
			}

			// Resetting here lets the next transition start from zero progress.
			m_ElapsedTime			= 0f;
			if( m_Callback != null )
				m_Callback();
		}
		#endregion
	}
}
