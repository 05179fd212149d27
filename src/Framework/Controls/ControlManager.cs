/*
 * Feeds the frame's touches to registered controllables. ManualUpdate, called by its owner once a
 * frame, reads each touch and maps its phase to the matching notification on every controllable.
 * Ended and Canceled both count as a release.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Framework.Controls {

	// Passes the frame's touches to every controllable.
	public class ControlManager {

		private List<IControllable>		m_Controllables		= new List<IControllable>();

		#region Core

		public void AddControllable( IControllable controllable ) {
			m_Controllables.Add( controllable );
		}

		public void ManualUpdate() {
			// One timestamp shared by all touches of the frame.
			float time			= Time.time;

			for( int i = 0; i < Input.touchCount; i++ ) {
				Touch touch		= Input.GetTouch( i );

				foreach( IControllable controllable in m_Controllables ) {
					switch( touch.phase ) {
						case TouchPhase.Began:		controllable.NotifyInputPressed( touch.fingerId, touch.position, time ); break;
						case TouchPhase.Moved:		controllable.NotifyInputMoved( touch.fingerId, touch.position, time ); break;
						case TouchPhase.Stationary:	controllable.NotifyInputHeld( touch.fingerId, touch.position, time ); break;
						case TouchPhase.Ended:
						case TouchPhase.Canceled:	controllable.NotifyInputReleased( touch.fingerId, touch.position, time ); break;
					}
				}
			}
		}
		#endregion
	}
}
