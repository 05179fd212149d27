/*
 * Moves the player character from tile to tile. SetCharacter loads CharacterData from
 * "Characters/" by name, and CreateCharacter instantiates its prefab. Awake registers a Controls
 * instance with ControlManager. Swipes arrive at MoveIntent: an idle character moves at once,
 * while a moving one may buffer the direction. Move asks the map logic for the destination, and
 * ManualUpdate, driven by ApplicationController, slides toward it at 20 units per second.
 * FireNearbySignal turns an objective tile into a victory and a death tile into a defeat, at most
 * once per move.
 */
using UnityEngine;


namespace DorreMex.Collision {
	public class CharacterBehaviour : MonoBehaviour {
		
		private const float c_MoveSpeed 					= 20f;
		/// <summary>
		/// A swipe is buffered only when the character is within this distance of its destination.
		/// </summary>
		private const float c_TileInputBufferFactor			= 2.5f;

		private const string c_AnimMoveTriggerName 			= "Move";
		private const string c_AnimHitTriggerName   		= "Hit";
		private const string c_AnimLoseTriggerName   		= "Lose";
		private const string c_AnimWinTriggerName    		= "Win";
		private const string c_AnimBumpTriggerName    		= "Bump";
		private const string c_AnimResetTriggerName         = "Reset";
		private const string c_AnimMoveDirName				= "MoveDirection";

		public static CharacterData s_CharacterData			= null;

		private Tile									m_CurrentTile						= null;
		private Tile									m_DestinationTile					= null;
		private Controls								m_Controls							= null;
		private Animator								m_Animator							= null;
		/// <summary>
		/// Ensures the objective and death check runs once per move; Move resets it.
		/// </summary>
		private bool									m_NearbySignalFired					= false;
		private MapBehaviour							m_CurrentMap						= null;
		private TrailRenderer							m_TrailRenderer						= null;
		private Controls.Direction						m_BufferedDirection					= Controls.Direction.None;

		#region Initializations

		///////////////////////////////////////////////////////////////////////
		// Initializations

		public static void SetCharacter( string characterName ) {
			s_CharacterData		= (CharacterData)Resources.Load("Characters/"+characterName);
			
		}

		// Creates a character and returns a pointer to its CharacterBehaviour.
		public static CharacterBehaviour CreateCharacter() {
			GameObject character		= Instantiate( s_CharacterData.CharacterPrefab );
			CharacterBehaviour behaviour = character.GetComponent<CharacterBehaviour>();

			return behaviour;
		}

		public void Awake() {
			m_Controls				= new Controls( this );
			DorreMex.Framework.PatternsAndStructures.Singleton<DorreMex.Framework.Controls.ControlManager>.Instance.AddControllable( m_Controls );

			m_Animator				= GetComponent<Animator>();
			m_TrailRenderer			= GetComponentInChildren<TrailRenderer>();
		}


		///////////////////////////////////////////////////////////////////////
		// Initializations


		public void Reset() {
			m_Animator.Reset();
			m_Animator.SetTrigger( c_AnimResetTriggerName );
			m_TrailRenderer.Clear();

			m_DestinationTile					= null;
			m_BufferedDirection					= Controls.Direction.None;

			// Down maps to blend value 0.
			ChangeFace( Controls.Direction.Down );
		}

		#endregion


		#region Framework

		///////////////////////////////////////////////////////////////////////
		// Framework

		public void LinkToMap( MapBehaviour map ) {
			m_CurrentMap		= map;
		}

		public void ManualUpdate( float dt ) {

			if( m_DestinationTile != null ) {

				float distance = Vector3.Distance( transform.localPosition, TileBehaviour.TileToWorldCoordinates(m_DestinationTile.Position) );

				// Within 1 unit of the destination, the tile is checked ahead of arrival, so win
				// and lose reactions start before the character stops.
				if( !m_NearbySignalFired && distance <= 1f ) {
					m_NearbySignalFired		= true;
					FireNearbySignal( m_DestinationTile );
				}

				// Snaps when this frame's step would reach or pass the tile, e.g. 20 × 0.016 s =
				// 0.32 units.
				if( distance <= Time.deltaTime*c_MoveSpeed ) {
					Tile cachedDestination	= m_DestinationTile;

					// Cleared before SetCurrentTile, because that call may start a buffered Move
					// that sets a new destination; clearing afterwards would lose it.
					m_DestinationTile		= null;
					SetCurrentTile( cachedDestination, false );
				}
				else {
					transform.localPosition += (TileBehaviour.TileToWorldCoordinates(m_DestinationTile.Position)-transform.localPosition).normalized * dt * c_MoveSpeed;
				}
			}
		}

		#endregion


		#region Controls

		///////////////////////////////////////////////////////////////////////
		// Controls

		public Controls GetControls() {
			return m_Controls;
		}
		#endregion


		#region Animations

		///////////////////////////////////////////////////////////////////////
		// Animations

		private float DirectionToAnimationBlendTreeFactor( Controls.Direction d ) {
			// Blend-tree values: Down 0, Right 1, Up 2, Left 3.
			switch(d) {
        		case Controls.Direction.Left:	return 3f;
        		case Controls.Direction.Right:	return 1f;
        		case Controls.Direction.Down:	return 0f;
        		case Controls.Direction.Up:		return 2f;
        		default:						return 0f;
    		}
		}

		public void ChangeFace( Controls.Direction d ) {
			m_Animator.SetFloat( c_AnimMoveDirName, DirectionToAnimationBlendTreeFactor(d) );
		}
		#endregion


		#region Actions

		///////////////////////////////////////////////////////////////////////
		// Actions

		public void SetCurrentTile( Tile t, bool isTeleport ) {
			m_CurrentTile		= t;
			transform.localPosition			= TileBehaviour.TileToWorldCoordinates( t.Position );

			// A teleport, or an arrival before the early check ran, checks the tile now.
			// Otherwise, landing on a void or start tile ends the move: a buffered swipe is
			// replayed, or the Hit animation plays.
			if( isTeleport || !m_NearbySignalFired ) {
				FireNearbySignal( t );
			}
			else if( t.IsVoid || t.IsStart ) {

				if( m_BufferedDirection != Controls.Direction.None ) {
					Move( m_BufferedDirection );
					m_BufferedDirection		= Controls.Direction.None;
				}
				else {
					m_Animator.SetTrigger( c_AnimHitTriggerName );
				}
			}
		}

		public void MoveIntent( Controls.Direction d ) {
			
			if( m_DestinationTile == null ) {
				Move(d);
			}
			else {
				// A swipe farther than c_TileInputBufferFactor from the destination is dropped. A
				// closer one replaces any earlier buffered swipe.
				if( Vector3.Distance( transform.localPosition, TileBehaviour.TileToWorldCoordinates(m_DestinationTile.Position) ) < c_TileInputBufferFactor )
					m_BufferedDirection		= d;
			}
		}

		public void Death() {
			m_Animator.SetTrigger( c_AnimLoseTriggerName );
			ApplicationController.Instance.Defeat();
			
		}

		public void Bump() {
			m_Animator.SetTrigger( c_AnimBumpTriggerName );
		}

		private void Move( Controls.Direction d ) {
			// Notifies the controller first, which either advances the tutorial or starts the
			// countdown.
			ApplicationController.Instance.InputReceived();
			m_DestinationTile			= m_CurrentMap.GetLogic().GetNextMoveTile( m_CurrentTile.Position, d );
			// Re-arms the early tile check for the new destination.
			m_NearbySignalFired			= false;
			m_Animator.SetTrigger( c_AnimMoveTriggerName );

			ChangeFace( d );
		}


		private void FireNearbySignal( Tile t ) {

			if( t.IsObjective ) {
				m_Animator.SetTrigger( c_AnimWinTriggerName );
				ApplicationController.Instance.Victory();
			}
			else if( t.IsDeath ) {
				Death();
			}
		}

		public void Victory() {
			// The coroutine runs on the character, so it stops if the character is destroyed or
			// disabled.
			StartCoroutine( ApplicationController.Instance.VictoryCallback() );
		}

		#endregion
	}

}
