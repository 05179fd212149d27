/*
 * Checks rules below the scene: level generation repeats for the same seed and gives a reachable
 * goal, controls tell a swipe from a tap by distance and time, and MathTools random picks stay
 * distinct. Generated sets the global LehmerRandom seed before building an 8 by 11 map, so each
 * map depends only on the seed passed in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorreMex.Collision;
using DorreMex.Framework.Math;
using Xunit;

public class RulesTest
{
	[Fact]
	public void Seed_ReplaysTheSameLevel_AnotherSeedAnother()
	{
		// The same seed must give the same tile types in the same order, and a different seed a
		// different layout.
		Assert.Equal(Types(Generated(7)), Types(Generated(7)));
		Assert.NotEqual(Types(Generated(7)), Types(Generated(8)));
	}

	[Fact]
	public void GeneratedLevel_ObjectiveReachableBySlidingFromStart()
	{
		for (uint seed = 1; seed <= 20; seed++) {
			Map map = Generated(seed);
			Tile start = map.GetStartingTile(), objective = map.GetObjectiveTile();
			Assert.True(start.IsStart && objective.IsObjective);
			HashSet<Tile> seen = new HashSet<Tile> { start };
			Queue<Tile> queue = new Queue<Tile>(seen);
			// Breadth-first search over the map's own GetNextMoveTile, skipping tiles that drown.
			// It stops as soon as the goal is seen, and the seed is named in the message when a
			// check fails.
			while (queue.Count > 0 && !seen.Contains(objective)) {
				Tile tile = queue.Dequeue();
				foreach (Controls.Direction d in new[] { Controls.Direction.Left, Controls.Direction.Right, Controls.Direction.Down, Controls.Direction.Up }) {
					Tile next = map.GetNextMoveTile(tile.Position, d);
					if (!next.IsDeath && seen.Add(next))
						queue.Enqueue(next);
				}
			}
			Assert.True(seen.Contains(objective), "seed " + seed);
		}
	}

	// A press that travels 0.45 cm (sqrt 0.2) within 1 s is a swipe; anything else released is a tap.
	[Theory]
	[InlineData(0.3f, 0.1f, "Bump", "Move")]
	[InlineData(1f, 0.1f, "Move", "Bump")]
	[InlineData(1f, 1.5f, "Bump", "Move")]
	public void Controls_SwipeMovesTapBumps(float cmRight, float seconds, string fired, string notFired)
	{
		GameScene scene = Fresh.Game();
		Assert.True(scene.Click("Play"));
		CharacterBehaviour character = scene.m_Controller.Character;
		Animator animator = character.GetComponent<Animator>();
		Controls controls = character.GetControls();
		Vector2 start = new Vector2(500, 900);
		// Centimetres become pixels through dpi / 2.54. 0.3 cm is below the threshold, so it is a
		// tap. 1 cm in 0.1 s is a swipe. 1 cm in 1.5 s takes too long, so it is a tap.
		Vector2 end = start + Vector2.right * cmRight * Screen.dpi / 2.54f;
		controls.NotifyInputPressed(0, start, 10f);
		controls.NotifyInputMoved(0, end, 10f + seconds);
		controls.NotifyInputReleased(0, end, 10f + seconds);
		Assert.True(animator.GetBool(fired));
		Assert.False(animator.GetBool(notFired));
	}

	[Fact]
	public void MathTools_PicksAreDistinct_PermutationAndCapped()
	{
		LehmerRandom.GlobalInstance.Seed = 3;
		// Thirty distinct picks from 0 to 29, once sorted, are the whole range, so the result is a
		// permutation.
		Assert.Equal(Enumerable.Range(0, 30), MathTools.GetRandomNonDuplicateInts(0, 29, 30).OrderBy(i => i));
		List<string> items = new List<string> { "a", "b", "c", "d", "e" };
		for (int count = 1; count <= 8; count++) {
			List<string> picked = MathTools.GetRandomNonDuplicates(items, count);
			// Asking for more than the five items gives five, with no duplicates and only items
			// from the list.
			Assert.Equal(System.Math.Min(count, items.Count), picked.Distinct().Count());
			Assert.Equal(picked.Count, picked.Distinct().Count());
			Assert.Subset(new HashSet<string>(items), new HashSet<string>(picked));
		}
	}

	private static Map Generated(uint seed)
	{
		LehmerRandom.GlobalInstance.Seed = seed;
		Map map = new Map();
		map.SetDimensions(8, 11);
		map.TryGeneration(50, 3, 6, 3);
		return map;
	}

	private static Tile.TileType[] Types(Map map)
	{
		return map.GetTiles().Select(t => t.GetTileType()).ToArray();
	}
}
