/*
 * Unity component that owns the Map and one TileBehaviour per playfield tile, and drives
 * whole-board effects. Generate clears the previous visuals and regenerates the Map, either random
 * or tutorial. It then creates visuals for the interior tiles only and stores them row-major in a
 * Width x Height array, so the logical position (x, y) maps to index (y - 1) * Width + (x - 1).
 * The water level, particles, falling animation and game-over digit display all work on that
 * array.
 */
using System.Collections.Generic;
using DorreMex.Framework.Extensions;
using DorreMex.Framework.Math;
using UnityEngine;

namespace DorreMex.Collision
{
    public class MapBehaviour : MonoBehaviour
    {
        /// <summary>
        /// This is the minimum number of attempts passed to Map.TryGeneration.
        /// </summary>
        private const int c_MaxGenerationTries = 50;
        /// <summary>
        /// Reflection tiling is Height divided by this value, for example 1 for Height 8 and 1.5
        /// for Height 12.
        /// </summary>
        private const int c_ReferenceHeight = 8;

        public int Width;
        public int Height;
        public int MinMove;
        public int MaxMove;
        public int FakeCount;

        protected Map m_Map;
        private Transform m_TilesTransform;
        private TileBehaviour[] m_Tiles;

        public Map GetLogic()
        {
            return m_Map;
        }

        public Transform GetTilesTransform()
        {
            return m_TilesTransform;
        }

        /// <summary>
        /// Creates the Tiles container on the Game layer; Generate clears its children, so Awake
        /// must run before Generate.
        /// </summary>
        public virtual void Awake()
        {
            var go = new GameObject();
            go.name = "Tiles";
            go.layer = LayerMask.NameToLayer("Game");
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;
            m_TilesTransform = go.transform;

            TileBehaviour.Setup();
        }

        public virtual void Generate(bool isFirstGeneration, bool tutorial = false)
        {
            m_TilesTransform.ClearChildren();

            // The Map is created once and reused, and each generation replaces its tile array.
            if (m_Map == null) m_Map = new Map();

            m_Map.SetDimensions(Width, Height);

            if (!tutorial)
                m_Map.TryGeneration(c_MaxGenerationTries, MinMove, MaxMove, FakeCount, isFirstGeneration);
            else m_Map.GenerateTutorialLevel();

            m_Tiles = new TileBehaviour[Width * Height];

            for (int i = 0; i < Width; ++i)
            {
                for (int j = 0; j < Height; j++)
                {
                    // Logical coordinates are offset by one because of the Death ring, which gets
                    // no visual.
                    m_Tiles[j * Width + i] = m_Map.GetTile(i + 1, j + 1).InstanciateVisual(this);
                }
            }

            TileBehaviour.SetReflectionTiling(Height / (float) c_ReferenceHeight);
        }

        /// <summary>
        /// Overwrites the public fields, then generates a random, non-tutorial map.
        /// </summary>
        public void Generate(int width, int height, int minMove, int maxMove, int fakeCount, bool isFirstGeneration)
        {
            Width = width;
            Height = height;
            MinMove = minMove;
            MaxMove = maxMove;
            FakeCount = fakeCount;

            Generate(isFirstGeneration);
        }

        /// <summary>
        /// These dimensions match the hard-coded layout in Map.GenerateTutorialLevel.
        /// </summary>
        public void GenerateTutorialLevel()
        {
            Width = 5;
            Height = 8;
            MinMove = 2;
            MaxMove = 2;
            FakeCount = 0;

            Generate(true, true);
        }

        private TileBehaviour GetTile(int x, int y)
        {
            return m_Tiles[y * Width + x];
        }

        /// <summary>
        /// Returns the midpoint of the logical coordinates 1..Width and 1..Height, for example (3,
        /// 0, 4.5) for a 5 x 8 map.
        /// </summary>
        public Vector3 GetCenterPosition()
        {
            return new Vector3((Width + 1) / 2f, 0, (Height + 1) / 2f);
        }

        public Vector3 GetObjectiveScreenPosition()
        {
            return GetObjectiveTile().GetScreenPosition();
        }

        /// <summary>
        /// SetWaterLevel returns the height that every tile's particle system is then moved to. The
        /// null check lets this run before the first Generate.
        /// </summary>
        public void SetWaterPosition(float progress)
        {
            float particleSystemPosition = TileBehaviour.SetWaterLevel(progress);

            if (m_Tiles != null)
            {
                for (int i = 0, length = m_Tiles.Length; i < length; ++i)
                {
                    m_Tiles[i].SetParticleSystemPosition(particleSystemPosition);
                }
            }
        }

        public void EnableRelevantParticles()
        {
            for (int i = 0, length = m_Tiles.Length; i < length; i++)
            {
                TileBehaviour tileBehaviour = m_Tiles[i];

                if (tileBehaviour.m_Above && tileBehaviour.GetLogic().HasBottomBorder)
                {
                    tileBehaviour.EnableParticles();
                }
            }
        }

        public void DisableAllParticles()
        {
            for (int i = 0, length = m_Tiles.Length; i < length; ++i)
            {
                TileBehaviour tileBehaviour = m_Tiles[i];
                tileBehaviour.DisableParticles();
            }
        }

        private const float c_EndAnimationLength = 0.8f;

        /// <summary>
        /// Each tile starts falling after i * (0.8 / count) seconds. The objective is moved to the
        /// end of the list, so it starts last.
        /// </summary>
        public void StartDeathAnimation()
        {
            DisableAllParticles();
            var ids = MathTools.GetRandomNonDuplicateInts(0, m_Tiles.Length - 1, m_Tiles.Length);
            var objectiveId = GetObjectiveTileIndex();
            ids.Remove(objectiveId);
            ids.Add(objectiveId);
            var perTileMaxAnimationLength = c_EndAnimationLength / ids.Count;

            for (int i = 0; i < ids.Count; i++)
            {
                StartCoroutine(m_Tiles[ids[i]].StartFallingAnimation(i * perTileMaxAnimationLength));
            }
        }

        /// <summary>
        /// Raises tiles to draw the level number. Single-digit levels leave one column free on each
        /// side, and the bottom floor(3H/8) rows are skipped. For example, Width 5, Height 8 and
        /// level 7 give a 3 x 5 grid drawn in columns 1 to 3 and rows 3 to 7. Lit tiles rise one
        /// after another in random order within 0.8 s.
        /// </summary>
        public virtual void ShowGameOver(int level)
        {
            int padding = 0;

            if (level < 10)
                padding++;

            var bottomOffset = Mathf.FloorToInt((Height * 3f) / 8f);
            var animatedTiles = new List<TileBehaviour>();
            var numberGrid = DigitToGrid.GetGrid(level, Width - padding * 2, Height - bottomOffset);

            for (int x = 0; x < (Width - padding * 2); x++)
            {
                for (int y = 0; y < (Height - bottomOffset); y++)
                {
                    if (numberGrid[x, y]) animatedTiles.Add(GetTile(x + padding, y + bottomOffset));
                }
            }

            animatedTiles = MathTools.GetRandomNonDuplicates(animatedTiles, animatedTiles.Count);
            var perTileMaxAnimationLength = c_EndAnimationLength / animatedTiles.Count;
            SetWaterPosition(0.9f);

            for (int i = 0; i < animatedTiles.Count; i++)
            {
                var tile = animatedTiles[i];
                StartCoroutine(tile.StartRisingAnimation(i * perTileMaxAnimationLength));
            }
        }

        /// <summary>
        /// Converts the objective's logical position to visual-array coordinates by removing the
        /// ring offset.
        /// </summary>
        private TileBehaviour GetObjectiveTile()
        {
            var objectivePos = m_Map.GetObjectiveTile().Position;

            return GetTile(objectivePos.x - 1, objectivePos.y - 1);
        }

        /// <summary>
        /// Uses the same offset-by-one conversion as GetObjectiveTile, flattened into an index into
        /// m_Tiles.
        /// </summary>
        private int GetObjectiveTileIndex()
        {
            var objectivePos = m_Map.GetObjectiveTile().Position;

            return (objectivePos.y - 1) * Width + (objectivePos.x - 1);
        }
    }
}
