/*
 * Ordered table of difficulty entries. GetDifficulty clamps the index, so with 10 entries, level
 * 12 reuses entry 9.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Collision {
	public class DifficultySettings : ScriptableObject
	{
		public List<DifficultyLevel>				Levels					= null;


		public DifficultyLevel GetDifficulty( int level ) {
			return Levels[ Mathf.Clamp(level,0,Levels.Count-1) ];
		}
	}

	[Serializable]
	public class DifficultyLevel {
	    public int Level						= 0;

		public int Width;
		public int Height;
		public int FakeCount					= 0;
		public int MinMove						= 0;
		public int MaxMove						= 0;
		public float Time;
	}

}
