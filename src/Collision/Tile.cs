/*
 * Holds the state of one logical grid cell: its type, fixed position, whether the generated main
 * path crosses it, the sides that touch Death, and its visual. Map changes the type and the
 * main-path flag while generating and adds borders at the end. MapBehaviour then calls
 * InstanciateVisual to create and parent the TileBehaviour.
 */
using System.Collections.Generic;
using DorreMex.Framework.Math;

namespace DorreMex.Collision
{
    public class Tile
    {
        public enum BorderType
        {
            Left,
            Top,
            Right,
            Bottom
        }
        
        public enum TileType
        {
            Void,
            Obstacle,
            Start,
            Objective,
            Death
        }

        private TileType m_Type;
        /// <summary>
        /// These are the sides that touch a Death tile; Map.UpdateBorders fills them, and the snow
        /// texture and particle logic read them.
        /// </summary>
        private List<BorderType> m_BorderTypes;
        private IntVector2 m_Position;
        /// <summary>
        /// Set by Map during path generation; Death patches and decoy obstacles skip tiles with
        /// this flag.
        /// </summary>
        private bool m_IsMainPathTile;
        private TileBehaviour m_Behaviour;

        public Tile(TileType type, IntVector2 position)
        {
            m_Type = type;
            m_Position = position;
            m_IsMainPathTile = false;
            m_BorderTypes = new List<BorderType>();
        }
        
        public IntVector2 Position
        {
            get { return m_Position; }
        }

        public bool IsMainPathTile
        {
            get { return m_IsMainPathTile; }
            set { m_IsMainPathTile = value; }
        }

        public bool IsVoid
        {
            get { return m_Type == TileType.Void; }
        }

        /// <summary>
        /// True for Void, Start and Objective; path generation uses it to accept a tile as a stop.
        /// </summary>
        public bool IsEmpty
        {
            get { return m_Type != TileType.Obstacle && m_Type != TileType.Death; }
        }

        public bool IsDeath
        {
            get { return m_Type == TileType.Death; }
        }

        public bool IsObjective
        {
            get { return m_Type == TileType.Objective; }
        }

        public bool IsObstacle
        {
            get { return m_Type == TileType.Obstacle; }
        }

        public bool IsStart
        {
            get { return m_Type == TileType.Start; }
        }

        public TileType GetTileType()
        {
            return m_Type;
        }

        public void SetTileType(TileType type)
        {
            m_Type = type;
        }

        /// <summary>
        /// There is no duplicate check; each side is added at most once because Map creates fresh
        /// tiles per generation and calls UpdateBorders once per tile.
        /// </summary>
        public void AddBorder(BorderType type)
        {
            m_BorderTypes.Add(type);
        }

        public List<BorderType> GetBorders()
        {
            return m_BorderTypes;
        }

        public bool HasBorders
        {
            get { return m_BorderTypes.Count > 0; }
        }

        public bool HasBottomBorder
        {
            get { return m_BorderTypes.Contains(BorderType.Bottom); }
        }

        /// <summary>
        /// Stores the created behaviour and parents it under the map's Tiles container, so the next
        /// Generate clears it.
        /// </summary>
        public TileBehaviour InstanciateVisual(MapBehaviour map)
        {
            m_Behaviour = TileBehaviour.CreateTile(this);
            m_Behaviour.transform.SetParent(map.GetTilesTransform());

            return m_Behaviour;
        }
    }
}
