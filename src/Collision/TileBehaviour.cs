/*
 * Builds and drives the visual GameObject for each logic Tile and sets the water rendering state
 * shared by all tiles. CreateTile picks a prefab by tile type and links the new TileBehaviour to
 * its Tile. For obstacle tiles it adds a random obstacle under m_ContentTransform, then places the
 * object at the tile's world position. Static helpers push tile depth, water level, reflection
 * tiling and water gradient colours into global shader values and shared materials. Instance
 * methods fire the Animator's Init, Fall and Rise triggers and place the particles relative to the
 * water height.
 */
namespace DorreMex.Collision
{
    using Framework.Math;
    using Framework.Extensions;
    using UnityEngine;
    
    public class TileBehaviour : MonoBehaviour
    {
        public const float c_TileWidth = 1f;
        public const float c_TileHeight = 1f;
        /// <summary>
        /// Tile depth in world units, which SetWaterLevel scales the water height by and Setup
        /// publishes to shaders.
        /// </summary>
        public const float c_TileDepth = 15.4f;

        /// <summary>
        /// SetParticleSystemPosition adds this offset to the water Y to get the particles' local
        /// height.
        /// </summary>
        private const float c_ParticleYOffset = 3.442f;
        private const string c_AnimInitTriggerName = "Init";
        private const string c_AnimFallTriggerName = "Fall";
        private const string c_AnimRiseTriggerName = "Rise";
        private const string c_AnimAboveBoolName = "Above";

        public Transform m_ContentTransform;
        public bool m_Above; // Is this tile above or below the water surface?
        public GameObject m_TopSide, m_FrontSide;
        public GameObject m_AddedObject;
        public ParticleSystem m_Particles;

        private Tile m_Tile;
        private Animator m_Animator;
        /// <summary>
        /// Shared by all tiles, this holds the gradient queued as the next water colour so
        /// ChangeWaterColor can promote it to the current one.
        /// </summary>
        private static WaterGradient s_NextGradientColor;

        #region Progress related constants
        
        /// <summary>
        /// Water level range as fractions of c_TileDepth: progress 0 maps to 0.15 and progress 1
        /// maps to 0.9.
        /// </summary>
        private const float c_MinWaterLevel = 0.15f;
        private const float c_MaxWaterLevel = 0.9f;

        #endregion

        #region Static methods
        
        /// <summary>
        /// Creates a tile GameObject from its prefab.
        /// </summary>
        /// <param name="tile">The logic tile to create a GameObject for.</param>
        /// <returns></returns>
        public static TileBehaviour CreateTile(Tile tile)
        {
            GameObject prefab;
            // Void, Obstacle and Start share the empty tile prefab, and obstacle tiles get their
            // obstacle added after instantiation. Any type not listed throws.
            switch (tile.GetTileType())
            {
                case Tile.TileType.Void:
                case Tile.TileType.Obstacle:
                case Tile.TileType.Start:
                    prefab = ApplicationController.GetEnvironmentData().EmptyTile;
                    break;
                case Tile.TileType.Objective:
                    prefab = ApplicationController.GetEnvironmentData().ObjectiveTile;
                    break;
                case Tile.TileType.Death:
                    prefab = ApplicationController.GetEnvironmentData().DeathTile;
                    break;
                default:
                    throw new System.Exception("Unknown tile type");
            }

            var tileObject = Instantiate(prefab);
            var tileBehaviour = tileObject.GetComponent<TileBehaviour>();
            // The tile is linked right after instantiation, so GetLogic returns it once CreateTile
            // returns.
            tileBehaviour.LinkWithTile(tile);

            Tile.TileType tileType = tile.GetTileType();
            switch (tileType)
            {
                case Tile.TileType.Void:
                case Tile.TileType.Start:
                case Tile.TileType.Death:
                case Tile.TileType.Objective:
                    break;
                case Tile.TileType.Obstacle:
                    // The obstacle is parented without keeping its world position, so its prefab
                    // transform becomes local to m_ContentTransform. It is stored in m_AddedObject
                    // so StartRisingAnimation can destroy it.
                    GameObject obstacle = Instantiate(ApplicationController.GetEnvironmentData().GetRandomObstacle());
                    obstacle.transform.SetParent(tileBehaviour.m_ContentTransform, false);

                    tileBehaviour.m_AddedObject = obstacle;
                    break;
            }

            // Tiles are 1 unit wide and high and lie on the XZ plane, so tile (3, 5) goes to world
            // position (3, 0, 5).
            tileObject.transform.position = TileToWorldCoordinates(tile.Position);

            return tileBehaviour;
        }

        /// <summary>
        /// Sets up the tile drawing specifications.
        /// </summary>
        public static void Setup()
        {
            // These are global shader floats, so they apply to every shader that reads these
            // properties. The below-water gradient height 2 and darken factor 0.5 are fixed here.
            Shader.SetGlobalFloat(GameRendering.c_TileDepthShaderID, c_TileDepth);
            Shader.SetGlobalFloat(GameRendering.c_WaterBelowGradientHeightShaderID, 2);
            Shader.SetGlobalFloat(GameRendering.c_WaterBelowDarkenFactorShaderID, 0.5f);
        }

        /// <summary>
        /// Tiles to world coordinates.
        /// </summary>
        /// <returns>The to world coordinates.</returns>
        public static Vector3 TileToWorldCoordinates(IntVector2 tileCoordinates)
        {
            return new Vector3(c_TileWidth * tileCoordinates.x, 0, c_TileHeight * tileCoordinates.y);
        }
        
        /// <summary>
        /// Plane to world coordinates.
        /// </summary>
        /// <returns>The to world coordinates.</returns>
        /// <param name="planeCoordinates">Plane coordinates.</param>
        public static Vector3 PlaneToWorldCoordinates(Vector2 planeCoordinates)
        {
            // Uses the same mapping as TileToWorldCoordinates, but accepts fractional plane
            // positions.
            return new Vector3(c_TileWidth * planeCoordinates.x, 0, c_TileHeight * planeCoordinates.y);
        }

        public static void SetReflectionTiling(float factor)
        {
            // Scales the reflection texture uniformly on the shared surface material, so the
            // change affects everything using that material.
            ApplicationController.GetEnvironmentData().SurfaceMaterial.SetTextureScale("_ReflectionTex", Vector2.one * factor);
        }
        
        public static void ChangeWaterColor(bool first)
        {
            // On the first call, or when first is true, the starting gradient becomes current;
            // otherwise the gradient queued by the previous call does. A new random gradient is
            // then queued as next.
            if (s_NextGradientColor == null || first)
                s_NextGradientColor = ApplicationController.GetEnvironmentData().GetFirstGradient();
            SetWaterColor(s_NextGradientColor, true);

            s_NextGradientColor = ApplicationController.GetEnvironmentData().GetRandomGradient();
            SetWaterColor(s_NextGradientColor, false);
        }

        public static void SetWaterColor(WaterGradient gradient, bool current)
        {
            Material waterMat;
            if (current)
            {
                waterMat = ApplicationController.GetEnvironmentData().WaterMaterial;
                // The current and next gradients go to separate materials and separate global
                // tints, each tint being the gradient's average colour. Start and end colours go
                // to the material's top and bottom colour properties.
                Shader.SetGlobalColor(GameRendering.c_WaterTintShaderID, gradient.GetAverageColor());
            }
            else
            {
                waterMat = ApplicationController.GetEnvironmentData().NextWaterMaterial;
                Shader.SetGlobalColor(GameRendering.c_NextWaterTintShaderID, gradient.GetAverageColor());
            }

            waterMat.SetColor(GameRendering.c_WaterTopShaderID, gradient.StartColor);
            waterMat.SetColor(GameRendering.c_WaterBottomShaderID, gradient.EndColor);
        }

        /// <summary>
        /// Change the water depth
        /// </summary>
        /// <param name="progress"></param>
        /// <returns>The absolute position (in Unity units) of the water.</returns>
        public static float SetWaterLevel(float progress)
        {
            // Progress 0.5 gives (0.5 * 0.75 + 0.15) * 15.4 = 0.525 * 15.4 = 8.085 units. Progress
            // is not clamped, so values outside 0-1 move the water beyond the 0.15-0.9 range.
            float waterHeight = (progress * (c_MaxWaterLevel - c_MinWaterLevel) + c_MinWaterLevel) * c_TileDepth;
            Shader.SetGlobalFloat(GameRendering.c_WaterLevelShaderID, waterHeight);
            return waterHeight;
        }

        #endregion

        /// <summary>
        /// Adds a link between this tile and its logic equivalent
        /// </summary>
        /// <param name="tile"></param>
        public void LinkWithTile(Tile tile)
        {
            m_Tile = tile;
        }

        /// <summary>
        /// Gets the logic tile associated with this.
        /// </summary>
        /// <returns>the logic tile.</returns>
        public Tile GetLogic()
        {
            return m_Tile;
        }

        public void Awake()
        {
            m_Animator = GetComponent<Animator>();
            // Above is set before Init fires, so the Animator already has the tile's side of the
            // water when it handles the trigger.
            m_Animator.SetBool(c_AnimAboveBoolName, m_Above);
            m_Animator.SetTrigger(c_AnimInitTriggerName);
        }

        public Vector3 GetScreenPosition()
        {
            // Projects a point a quarter tile toward -Z from the top face through the main camera
            // into normalized screen coordinates.
            return Camera.main.GetNormalizedScreenPosition(m_TopSide.transform.position - Vector3.forward * TileBehaviour.c_TileHeight * 0.25f);
        }

        public void EnableParticles()
        {
            m_Particles.gameObject.SetActive(true);
        }

        public void DisableParticles()
        {
            m_Particles.gameObject.SetActive(false);
        }

        public void SetParticleSystemPosition(float waterY)
        {
            Vector3 p = m_Particles.transform.localPosition;
            // Only the local Y changes, set to waterY plus 3.442.
            p.y = waterY + c_ParticleYOffset;
            m_Particles.transform.localPosition = p;
        }
        
        public System.Collections.IEnumerator StartFallingAnimation(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Tiles below the water never receive the Fall trigger.
            if (m_Above && m_Animator != null)
            {
                m_Animator.SetTrigger(c_AnimFallTriggerName);
            }
        }

        public System.Collections.IEnumerator StartRisingAnimation(float delay)
        {
            // The added obstacle is destroyed at once, before the delay, while the Rise trigger
            // waits for the delay to pass.
            Destroy(m_AddedObject);
            yield return new WaitForSeconds(delay);
            if (m_Animator != null)
            {
                m_Animator.SetTrigger(c_AnimRiseTriggerName);
            }
        }
    }
}
