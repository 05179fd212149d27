/*
 * Turns input into commands for one character. Swipes snap to one of four directions and, unless
 * that direction is in the forbidden set, go to MoveIntent. Taps trigger Bump.
 * CharacterBehaviour.Awake creates an instance and registers it with ControlManager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorreMex.Collision {
	using DorreMex.Framework.Controls;
	using DorreMex.Framework.Math;

	public class Controls : Controllable {

		public enum Direction {
			None,
			Left,
			Right,
			Down,
			Up,
		}


		private CharacterBehaviour				m_LinkedCharacter						= null;
		private HashSet<Direction>				m_UnauthorizedDirections				= null;


		/// <summary>
		/// These defaults are passed to the base Controllable through SetSwipeThresholds in the
		/// constructor.
		/// </summary>
		private float		m_SwipeMinCmDistanceSqr			= 0.2f;		// cm
		private float		m_SwipeTimeThreshold			= 1f;		// sec
		private bool		m_SwipeOnMove					= true;

		////////////////////////////

		#region Initializations

		public Controls( CharacterBehaviour character ) {
			m_LinkedCharacter					= character;
			SetSwipeThresholds(m_SwipeMinCmDistanceSqr,m_SwipeTimeThreshold,m_SwipeOnMove);

			m_UnauthorizedDirections			= new HashSet<Direction>();
		}

		#endregion


		#region Helper

		/// <summary>
		/// None maps to the zero vector.
		/// </summary>
		static public IntVector2 DirectionToVector( Direction d ) {
			switch(d) {
        		case Direction.Left:	return IntVector2.left;
        		case Direction.Right:	return IntVector2.right;
        		case Direction.Down:	return IntVector2.down;
        		case Direction.Up:		return IntVector2.up;
        		default:				return IntVector2.zero;
    		}
		}

		/// <summary>
		/// None returns itself.
		/// </summary>
		static public Direction GetReverseDirection( Direction d ) {
			switch(d) {
        		case Direction.Left:	return Direction.Right;
        		case Direction.Right:	return Direction.Left;
        		case Direction.Down:	return Direction.Up;
        		case Direction.Up:		return Direction.Down;
        		default:				return d;
    		}
		}
		#endregion


		#region Input

		public override void NotifySwipeInput( Vector2 move ) {

			Vector2 n			= move.normalized;
			// sqrt(2)/2 is cos 45°. Example: a swipe of (3,1) normalises to (0.949,0.316), so x ≥
			// 0.707 gives Right. Horizontal is tested first, so an exact diagonal of (0.707,0.707)
			// counts as Right.
			float d				= Mathf.Sqrt(2)/2; // 0.707

			Direction direction = Direction.None;

			if( n.x >= d )			direction		= Direction.Right;
			else if( n.x <= -d )	direction		= Direction.Left;
			else if( n.y >= d )		direction		= Direction.Up;
			else if( n.y <= d )		direction		= Direction.Down;

			// A direction that resolves to None is never sent to the character.
			if( !m_UnauthorizedDirections.Contains(direction) && direction != Direction.None )
				m_LinkedCharacter.MoveIntent( direction );
		}


		public override void NotifyTapInput( Vector2 position ) {
			m_LinkedCharacter.Bump();
		}


		public void AllowAllDirections() {
			m_UnauthorizedDirections.Clear();
		}

		public void ForbidDirection( Direction d ) {
			m_UnauthorizedDirections.Add( d );
		}

		public void AllowDirection( Direction d ) {
			m_UnauthorizedDirections.Remove( d );
		}


		#endregion
	}
}
