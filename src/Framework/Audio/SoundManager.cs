/*
 * Singleton component setting the listener's global volume, where 0 mutes and 1 is full.
 */
using UnityEngine;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.Framework.Audio {

	public class SoundManager : SingletonMonoBehaviour<SoundManager> {

		public void SetGlobalVolume( int volume ) {
			AudioListener.volume	= volume;
		}
	}
}
