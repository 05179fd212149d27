/*
 * Asset describing one environment: the map prefab, tile prefabs, obstacles, water gradients and
 * materials. Its pickers draw from the shared LehmerRandom, so obstacle and gradient choices
 * follow the seed set for each try.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorreMex.Framework.Math;

namespace DorreMex.Collision {
	public class EnvironmentData : ScriptableObject	{

		[Header("Main Object")]
		public GameObject Map						= null;

		[Header("Tiles")]
		public GameObject EmptyTile					= null;
		public GameObject ObjectiveTile				= null;
		public GameObject DeathTile					= null;
		public List<GameObject> Obstacles			= null;
		
		public List<WaterGradient> Gradients		= null;

		[Header("Materials")]
		public Material SurfaceMaterial				= null;
		public Material WaterMaterial				= null;
		public Material NextWaterMaterial			= null;


		///////////////////////////////////////////////////////////////////////

		static public int lastGradientIndex			= -1;

		public GameObject GetRandomObstacle() {
			return Obstacles[ LehmerRandom.GlobalInstance.Range(0,Obstacles.Count) ];
		}

		public WaterGradient GetFirstGradient() {
			lastGradientIndex = 0;
			return Gradients[0];
		}

		public WaterGradient GetRandomGradient() {
			int index	= 0;

			do {
				index = LehmerRandom.GlobalInstance.Range(0,Gradients.Count);
			} while( index == lastGradientIndex );

			lastGradientIndex = index;
			
			return Gradients[index];
		}
	}

	[Serializable]
	public class WaterGradient {
		public Color StartColor;
		public Color EndColor;

		public Color GetAverageColor() {
			// Midpoint of the two colours.
			return Color.Lerp( StartColor, EndColor, 0.5f );
		}
	}

}
