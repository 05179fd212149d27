/*
 * Holds the prefab that CharacterBehaviour.CreateCharacter instantiates.
 */
using UnityEngine;

namespace DorreMex.Collision {

	public class CharacterData : ScriptableObject {
		public GameObject CharacterPrefab				= null;
	}

}
