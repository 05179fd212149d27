/*
 * Holds the logical grid and builds puzzles in which a piece slides until something stops it.
 * Tiles live in one row-major array that includes a ring of Death tiles around the playfield,
 * which SetDimensions accounts for. TryGeneration calls Generate repeatedly; each attempt picks a
 * start and an objective, then carves a main path of perpendicular slides and places an obstacle
 * after each stop. The kept attempt is then decorated with random Death patches spreading from the
 * ring and extra obstacles off the path. Finally, each tile records which of its sides touch
 * Death, and GetNextMoveTile replays slides on the finished grid.
 */
using System.Collections.Generic;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.Math;
using UnityEngine;

namespace DorreMex.Collision
{
    public class Map
    {
        /// <summary>
        /// This is the upper bound on recorded stops in one attempt; reaching it abandons the
        /// attempt as Invalid.
        /// </summary>
        private const int c_MaxMoves = 1000;
        /// <summary>
        /// This is the chance that each roll in RollDeathTiles turns a void tile into Death.
        /// </summary>
        private const float c_DeathTileProbability = 0.22f;

        /// <summary>
        /// Invalid means no path was found. Valid means a path whose move count lies outside
        /// [minMove, maxMove]. Best means a path within that range.
        /// </summary>
        private enum GenerationResult
        {
            Invalid,
            Valid,
            Best
        }

        private int m_MapWidth;
        private int m_MapHeight;
        private Tile[] m_Tiles;
        private Tile m_StartingTile;
        private Tile m_ObjectiveTile;

        /// <summary>
        /// The stored sizes include the border ring, so a 5 x 8 playfield becomes 7 x 10.
        /// </summary>
        public void SetDimensions(int width, int height)
        {
            m_MapWidth = width + 2;
            m_MapHeight = height + 2;
        }

        public Tile[] GetTiles()
        {
            return m_Tiles;
        }

        /// <summary>
        /// Returns null outside the grid instead of throwing, which GetAdjacentTiles relies on to
        /// drop off-grid neighbours.
        /// </summary>
        public Tile GetTile(int x, int y)
        {
            if (x < 0 || x >= m_MapWidth) return null;
            if (y < 0 || y >= m_MapHeight) return null;

            return m_Tiles[y * m_MapWidth + x];
        }

        public Tile GetTile(IntVector2 v)
        {
            return GetTile(v.x, v.y);
        }

        public List<Tile> GetAdjacentTiles(Tile t)
        {
            var list = new List<Tile>();

            var availableDirections = new List<IntVector2>()
            {
                IntVector2.left, 
                IntVector2.up,
                IntVector2.right,
                IntVector2.down,
            };

            foreach (var direction in availableDirections)
            {
                var next = GetTile(t.Position + direction);
                if (next != null) list.Add(next);
            }

            return list;
        }

        public Tile GetAdjacentTile(Tile t, Controls.Direction d)
        {
            return GetTile(t.Position + Controls.DirectionToVector(d));
        }

        /// <summary>
        /// Returns the number of steps from source to the grid edge in direction d, counting the
        /// border ring. For example, x = 3 on a 7-wide map gives 3 to the left and (7 - 1) - 3 = 3
        /// to the right.
        /// </summary>
        public int GetMaxAllowedMove(IntVector2 source, Controls.Direction d)
        {
            switch (d)
            {
                case Controls.Direction.Left:
                    return source.x;
                case Controls.Direction.Right:
                    return (m_MapWidth - 1) - source.x;
                case Controls.Direction.Down:
                    return source.y;
                case Controls.Direction.Up:
                    return (m_MapHeight - 1) - source.y;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Replays a slide step by step in direction d. It stops on the last free tile before an
        /// obstacle, or returns a Death or Objective tile as soon as that tile is entered. There is
        /// no bounds check here; the Death ring ends every slide before it can leave the grid.
        /// </summary>
        public Tile GetNextMoveTile(IntVector2 source, Controls.Direction d)
        {
            Tile current = GetTile(source);
            IntVector2 next = source + Controls.DirectionToVector(d);

            while (true)
            {
                Tile nextTile = GetTile(next);

                if (nextTile.IsObstacle) return current;
                if (nextTile.IsDeath || nextTile.IsObjective) return nextTile;

                current = nextTile;
                next += Controls.DirectionToVector(d);
            }
        }

        public Tile GetStartingTile()
        {
            return m_StartingTile;
        }

        public Tile GetObjectiveTile()
        {
            return m_ObjectiveTile;
        }

        /// <summary>
        /// Builds a fixed layout for the tutorial and assumes SetDimensions(5, 8) was called, as
        /// MapBehaviour.GenerateTutorialLevel does. Each index is row * m_MapWidth + column, so the
        /// start is at column 2, row 3 and the objective at column 4, row 6.
        /// </summary>
        public void GenerateTutorialLevel()
        {
            m_Tiles = new Tile[m_MapWidth * m_MapHeight];

            for (int i = 0; i < m_MapWidth; i++)
            {
                for (int j = 0; j < m_MapHeight; j++)
                {
                    if (i == 0 || j == 0 || i == m_MapWidth - 1 || j == m_MapHeight - 1)
                    {
                        // Border
                        m_Tiles[j * m_MapWidth + i] = new Tile(Tile.TileType.Death, new IntVector2(i, j));
                    }
                    else
                    {
                        m_Tiles[j * m_MapWidth + i] = new Tile(Tile.TileType.Void, new IntVector2(i, j));
                    }
                }
            }

            m_Tiles[1 * m_MapWidth + 5].SetTileType(Tile.TileType.Death);

            m_Tiles[3 * m_MapWidth + 2].SetTileType(Tile.TileType.Start);
            m_Tiles[3 * m_MapWidth + 5].SetTileType(Tile.TileType.Obstacle);
            m_Tiles[4 * m_MapWidth + 1].SetTileType(Tile.TileType.Death);
            m_Tiles[4 * m_MapWidth + 3].SetTileType(Tile.TileType.Obstacle);
            m_Tiles[5 * m_MapWidth + 1].SetTileType(Tile.TileType.Death);
            m_Tiles[5 * m_MapWidth + 3].SetTileType(Tile.TileType.Obstacle);
            m_Tiles[6 * m_MapWidth + 3].SetTileType(Tile.TileType.Obstacle);
            m_Tiles[6 * m_MapWidth + 4].SetTileType(Tile.TileType.Objective);
            m_Tiles[8 * m_MapWidth + 5].SetTileType(Tile.TileType.Death);

            m_StartingTile = m_Tiles[3 * m_MapWidth + 2];
            m_ObjectiveTile = m_Tiles[6 * m_MapWidth + 4];

            // Publishes the map size, ring included, to all shaders.
            Shader.SetGlobalFloat("g_MapWidth", m_MapWidth);
            Shader.SetGlobalFloat("g_MapHeight", m_MapHeight);
        }

        /// <summary>
        /// Runs at least tryCount attempts and keeps going past that while none has produced a
        /// path. A Best attempt ends the loop and is kept as it is. Otherwise, the first Valid
        /// attempt is kept.
        /// </summary>
        public void TryGeneration(int tryCount, int minMove = 0, int maxMove = 100000, int fakeCount = 0,
            bool isFirstGeneration = false)
        {
            List<IntVector2> list;

            Tile[] tmpTiles = new Tile[0];
            Tile tmpStartTile = null;
            Tile tmpObjectiveTile = null;

            bool generated = false;
            bool isBest = false;

            for (int i = 0; i < tryCount || !generated; i++)
            {
                switch (Generate(minMove, maxMove, isFirstGeneration, out list))
                {
                    case GenerationResult.Invalid:
                        continue;
                    case GenerationResult.Valid:
                        if (!generated)
                        {
                            // These hold references to the first Valid attempt, which stays
                            // untouched because every later attempt builds a fresh m_Tiles array.
                            tmpTiles = m_Tiles;
                            tmpStartTile = m_StartingTile;
                            tmpObjectiveTile = m_ObjectiveTile;
                            generated = true;
                        }

                        continue;
                    case GenerationResult.Best:
                        generated = true;
                        isBest = true;
                        break;
                }

                if (isBest) break;
            }

            if (!isBest && generated)
            {
                // Restores the saved attempt, because m_Tiles currently holds whichever attempt
                // ran last.
                m_Tiles = tmpTiles;
                m_StartingTile = tmpStartTile;
                m_ObjectiveTile = tmpObjectiveTile;
            }

            // Random death around the map
            for (int i = 0; i < m_MapWidth; i++)
            {
                // Death patches grow inward from each ring tile: the top and bottom rows here,
                // then the side columns without their corners.
                RollDeathTiles(GetTile(i, 0));
                RollDeathTiles(GetTile(i, m_MapHeight - 1));
            }

            for (int j = 1; j < m_MapHeight - 1; j++)
            {
                RollDeathTiles(GetTile(0, j));
                RollDeathTiles(GetTile(m_MapWidth - 1, j));
            }

            // These are the candidates for decoy obstacles: void tiles the main path does not
            // cross, so no tile the solution slides over is changed.
            var tilesVoid = new List<Tile>();

            for (int k = 0; k < m_Tiles.Length; k++)
            {
                if (m_Tiles[k].IsVoid && !m_Tiles[k].IsMainPathTile)
                {
                    tilesVoid.Add(m_Tiles[k]);
                }
            }

            var fakeMoves = MathTools.GetRandomNonDuplicates(tilesVoid, fakeCount);

            for (var k = 0; k < fakeMoves.Count; k++)
            {
                // The picked tiles become obstacles, and no tile is picked twice.
                fakeMoves[k].SetTileType(Tile.TileType.Obstacle);
            }

            // Borders are computed last, after every Death and obstacle change, so they match the
            // final grid.
            for (int i = 0; i < m_Tiles.Length; i++)
            {
                UpdateBorders(m_Tiles[i]);
            }

            Shader.SetGlobalFloat("g_MapWidth", m_MapWidth);
            Shader.SetGlobalFloat("g_MapHeight", m_MapHeight);
        }

        /// <summary>
        /// Runs one attempt. It rebuilds the grid, picks a start and an objective, then walks from
        /// one to the other in slides that each turn 90 degrees, recording the start and every stop
        /// in moveList.
        /// </summary>
        private GenerationResult Generate(int minMove, int maxMove, bool isFirstGeneration,
            out List<IntVector2> moveList)
        {
            m_Tiles = new Tile[m_MapWidth * m_MapHeight];
            var availableIndexes = new List<int>();
            var walkableTiles = new HashSet<IntVector2>();

            for (int i = 0; i < m_MapWidth; i++)
            {
                for (int j = 0; j < m_MapHeight; j++)
                {
                    if (i == 0 || j == 0 || i == m_MapWidth - 1 || j == m_MapHeight - 1)
                    {
                        // Border
                        m_Tiles[j * m_MapWidth + i] = new Tile(Tile.TileType.Death, new IntVector2(i, j));
                    }
                    else
                    {
                        m_Tiles[j * m_MapWidth + i] = new Tile(Tile.TileType.Void, new IntVector2(i, j));
                        availableIndexes.Add(j * m_MapWidth + i);
                    }
                }
            }

            List<int> indexes;

            // On the first generation, the start is kept between 30% and 70% of the tile indexes
            do
            {
                // This allows a minimum distance between startId and endId.
                do
                {
                    // Retries until the two picks are not side by side: an index gap of 1 is a
                    // horizontal neighbour, and a gap of m_MapWidth is a vertical one. On a
                    // 70-tile grid, a first generation keeps retrying until the start index falls
                    // within 21 to 49.
                    indexes = MathTools.GetRandomNonDuplicates(availableIndexes, 2);
                } while (Mathf.Abs(indexes[0] - indexes[1]) == 1 || Mathf.Abs(indexes[0] - indexes[1]) == m_MapWidth);
            } while (isFirstGeneration &&
                     (indexes[0] < m_Tiles.Length * 0.3f || indexes[0] > m_Tiles.Length * 0.7f));

            m_StartingTile = m_Tiles[indexes[0]];
            m_ObjectiveTile = m_Tiles[indexes[1]];

            m_StartingTile.SetTileType(Tile.TileType.Start);
            m_ObjectiveTile.SetTileType(Tile.TileType.Objective);

            IntVector2 currentPos = m_StartingTile.Position;
            IntVector2 endPos = m_ObjectiveTile.Position;

            Controls.Direction dir = Controls.Direction.None;

            moveList = new List<IntVector2>() { currentPos };

            // Main path generation
            while (currentPos != endPos)
            {
                if (moveList.Count >= c_MaxMoves) return GenerationResult.Invalid;

                var availableDirs = new List<Controls.Direction>()
                {
                    Controls.Direction.Down,
                    Controls.Direction.Left,
                    Controls.Direction.Right,
                    Controls.Direction.Up,
                };

                // After the first slide, both the previous direction and its reverse are removed,
                // so every slide turns 90 degrees.
                if (dir != Controls.Direction.None)
                {
                    availableDirs.Remove(Controls.GetReverseDirection(dir));
                    availableDirs.Remove(dir);
                }
                
                var possibilities = new Dictionary<Controls.Direction, List<int>>();

                Controls.Direction objDir = Controls.Direction.None;
                int maxValidity = -1;

                // Iterates backwards so that removing d from availableDirs does not skip an entry.
                for (int j = availableDirs.Count - 1; j >= 0; j--)
                {
                    var d = availableDirs[j];
                    var directionVector = Controls.DirectionToVector(d);
                    List<int> possibility = new List<int>();
                    
                    // A distance l is a valid stop when three things hold. The tile there is
                    // neither Obstacle nor Death, and it is not already a stop. Either it is the
                    // objective, or the tile beyond it is a void or obstacle tile off the main
                    // path, where an obstacle can end the slide. An obstacle along the way ends
                    // the scan, since the slide could go no further.
                    for (var l = 1; l <= GetMaxAllowedMove(currentPos, d); l++)
                    {
                        var nextTile = GetTile(currentPos + directionVector * l);
                        var nextNextTile = GetTile(currentPos + directionVector * (l + 1));

                        if (nextTile != null && nextTile.IsEmpty && !walkableTiles.Contains(nextTile.Position))
                        {
                            if (nextTile.IsObjective ||
                                (nextNextTile != null && !nextNextTile.IsMainPathTile &&
                                 (nextNextTile.IsVoid || nextNextTile.IsObstacle)))
                            {
                                // Records the objective's direction and distance; maxValidity
                                // later caps the chosen length in that direction.
                                if (nextTile.IsObjective)
                                {
                                    objDir = d;
                                    maxValidity = l;
                                }

                                possibility.Add(l);   
                            }
                        }
                        else if (nextTile != null && nextTile.IsObstacle)
                        {
                            break;
                        }
                    }

                    if (possibility.Count == 0)
                    {
                        availableDirs.Remove(d);
                    }
                    else
                    {
                        possibilities.Add(d, possibility);
                    }
                }

                if (availableDirs.Count == 0) return GenerationResult.Invalid;

                // The direction is chosen uniformly among those with at least one valid stop, and
                // the distance is then drawn from that direction's list.
                Controls.Direction currentDir =
                    availableDirs[LehmerRandom.GlobalInstance.Range(0, availableDirs.Count)];

                int val;

                if (currentDir == objDir)
                {
                    val = MathTools.GetRandomGaussianNonDuplicates(possibilities[currentDir], 1)[0];

                    if (val >= maxValidity)
                    {
                        val = maxValidity;
                    }
                }
                else
                {
                    // When the objective is in reach in another direction, the void tile next to
                    // the current position on that side becomes an obstacle, which blocks that
                    // slide from this stop.
                    if (objDir != Controls.Direction.None)
                    {
                        var adjacentObjective = GetTile(currentPos + Controls.DirectionToVector(objDir));

                        if (!adjacentObjective.IsMainPathTile && adjacentObjective.IsVoid)
                        {
                            adjacentObjective.SetTileType(Tile.TileType.Obstacle);
                        }
                    }

                    val = MathTools.GetRandomGaussianNonDuplicates(possibilities[currentDir], 1)[0];
                }

                // Marks every tile crossed, including the stop, as main path, so later decorations
                // and candidate checks leave them alone.
                for (int i = 1; i <= val; i++)
                {
                    var nextPos = currentPos + Controls.DirectionToVector(currentDir) * i;
                    GetTile(nextPos).IsMainPathTile = true;
                }

                dir = currentDir;
                currentPos += Controls.DirectionToVector(currentDir) * val;
                moveList.Add(currentPos);
                walkableTiles.Add(currentPos);

                // Places the obstacle that makes the slide end here; the candidate check above
                // already ensured that tile is void or an obstacle.
                if (GetTile(currentPos).IsObjective == false)
                {
                    GetTile(currentPos + Controls.DirectionToVector(currentDir)).SetTileType(Tile.TileType.Obstacle);
                }
            }

            // moveList holds the start plus one entry per slide, so Count - 1 is the number of
            // moves, and Best needs minMove <= moves <= maxMove. For example, the tutorial limits
            // of 2 and 2 need a Count of exactly 3.
            if (moveList.Count <= minMove || moveList.Count > maxMove + 1) return GenerationResult.Valid;

            return GenerationResult.Best;
        }

        /// <summary>
        /// Spreads Death recursively. Each void neighbour off the main path gets a roll against
        /// c_DeathTileProbability, and every tile that turns into Death rolls its own neighbours. A
        /// tile touching several Death tiles can be rolled more than once.
        /// </summary>
        private void RollDeathTiles(Tile t)
        {
            var adjacentTiles = GetAdjacentTiles(t);

            foreach (Tile tile in adjacentTiles)
            {
                if (tile.IsVoid && tile.IsMainPathTile == false)
                {
                    float probabilityDeath = LehmerRandom.GlobalInstance.Value;

                    if (probabilityDeath <= c_DeathTileProbability)
                    {
                        tile.SetTileType(Tile.TileType.Death);
                        RollDeathTiles(tile);
                    }
                }
            }
        }

        /// <summary>
        /// Tags each side of a non-Death tile that touches Death. The neighbour lookups cannot
        /// return null here, because only ring tiles lie on the grid's edge and they are all Death.
        /// </summary>
        private void UpdateBorders(Tile t)
        {
            if (!t.IsDeath)
            {
                if (GetAdjacentTile(t, Controls.Direction.Down).IsDeath)
                {
                    t.AddBorder(Tile.BorderType.Bottom);
                }
                if (GetAdjacentTile(t, Controls.Direction.Up).IsDeath)
                {
                    t.AddBorder(Tile.BorderType.Top);
                }
                if (GetAdjacentTile(t, Controls.Direction.Left).IsDeath)
                {
                    t.AddBorder(Tile.BorderType.Left);
                }
                if (GetAdjacentTile(t, Controls.Direction.Right).IsDeath)
                {
                    t.AddBorder(Tile.BorderType.Right);
                }
            }
        }
    }
}
