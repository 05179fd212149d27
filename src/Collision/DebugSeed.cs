/*
 * A UI Text that rewrites itself every frame to show the application controller's current seed.
 */
using UnityEngine;
using UnityEngine.UI;
using DorreMex.Framework.PatternsAndStructures;

namespace DorreMex.Collision
{
	public class DebugSeed : Text
	{
		void Update()
		{
			text = "Seed = " + SingletonMonoBehaviour<ApplicationController>.Instance.GetSeed();
		}
	}
}
