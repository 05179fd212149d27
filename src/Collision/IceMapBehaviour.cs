/*
 * Paints a screen-sized snow mask texture for the current map and hands it to the shared surface
 * material. Awake creates the texture once and binds it as _SnowTex. Each Generate first lets the
 * base class build the map and its tile visuals. UpdateSnowTexture then walks the logical tiles,
 * collects disk centres and radii along every border edge and around every obstacle, draws them in
 * two passes and uploads the result. ShowGameOver turns the snow off through the _SnowEnabled
 * float, and the next Generate turns it back on.
 */
using DorreMex.Framework.Extensions;
using DorreMex.Framework.Math;
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Collision
{
    public class IceMapBehaviour : MapBehaviour
    {
        private const float c_AnimationPeriod = 0.8975979f;
        private const float c_AnimationAmplitude = 0.1f;
        
        /// <summary>
        /// These are captured once, when the class is first initialised, so the texture keeps this
        /// size even if the screen resolution changes later.
        /// </summary>
        private static int c_SnowTextureWidth = Screen.width;
        private static int c_SnowTextureHeight = Screen.height;
        /// <summary>
        /// These are the fixed colours written into the mask: one for shadow disks, one for snow
        /// disks, and the fill every pixel starts from.
        /// </summary>
        private static Color c_SnowColorShadowMask = new Color(1.0f, 0.0f, 1.0f);
        private static Color c_SnowColorSnowMask = new Color(0.0f, 1.0f, 1.0f);
        private static Color c_SnowColorShadowAlpha0 = new Color(1.0f, 0.0f, 0.0f);

        private Texture2D m_SnowTexture;

        /// <summary>
        /// This is the pixel width of one tile. The map has a ring of border tiles around the Width
        /// x Height playfield, hence Width + 2. For example, a 1080-pixel screen and Width 5 give
        /// 1080 / 7, about 154.3 pixels.
        /// </summary>
        private float _SnowTextureTileWidth
        {
            get { return c_SnowTextureWidth / (float) (Width + 2); }
        }
        private float _SnowTextureTileHeight
        {
            get { return c_SnowTextureHeight / (float) (Height + 2); }
        }

        public override void Awake()
        {
            base.Awake();

            // The texture has no mipmaps and uses bilinear filtering. It is created once here and
            // repainted in place on each Generate.
            m_SnowTexture = new Texture2D(c_SnowTextureWidth, c_SnowTextureHeight, TextureFormat.ARGB32, false);
            m_SnowTexture.filterMode = FilterMode.Bilinear;
            m_SnowTexture.anisoLevel = 1;
            ApplicationController.GetEnvironmentData().SurfaceMaterial.SetTexture("_SnowTex", m_SnowTexture);
        }

        public override void Generate(bool isFirstGeneration, bool tutorial)
        {
            // The base call must come first, because it creates and fills m_Map, which
            // UpdateSnowTexture reads.
            base.Generate(isFirstGeneration, tutorial);

            UpdateSnowTexture();
            ApplicationController.GetEnvironmentData().SurfaceMaterial.SetFloat("_SnowEnabled", 1.0f);
        }

        public override void ShowGameOver(int level)
        {
            base.ShowGameOver(level);
            ApplicationController.GetEnvironmentData().SurfaceMaterial.SetFloat("_SnowEnabled", 0.0f);
        }

        private void UpdateSnowTexture()
        {
            // Every pixel is reset to the shadow-alpha fill, so nothing from the previous map
            // survives the repaint.
            var pixels = m_SnowTexture.GetPixels();
            pixels.Populate(c_SnowColorShadowAlpha0);
            
            // These are parallel lists: entry k of the coordinates belongs with entry k of the
            // radii, and both drawing passes below rely on that.
            var diskCoordinates = new List<IntVector2>();
            var diskRadiuses = new List<int>();

            foreach (var tile in m_Map.GetTiles())
            {
                foreach (var border in tile.GetBorders())
                {
                    var center = Vector2.zero;
                    var direction = Vector2.zero;

                    // Each edge becomes a segment in tile-local units that starts at center and
                    // runs one tile along direction. Left and Bottom start at the tile's origin
                    // corner, pushed outwards by c_AnimationAmplitude. Top and Right start on the
                    // far side, at 1 + c_AnimationAmplitude.
                    switch (border)
                    {
                        case Tile.BorderType.Left:
                            center = Vector2.left * c_AnimationAmplitude;
                            direction = Vector2.up;
                            break;
                        case Tile.BorderType.Top:
                            center = Vector2.up * (1.0f + c_AnimationAmplitude);
                            direction = Vector2.right;
                            break;
                        case Tile.BorderType.Right:
                            center = Vector2.right * (1.0f + c_AnimationAmplitude);
                            direction = Vector2.up;
                            break;
                        case Tile.BorderType.Bottom:
                            center = Vector2.down * c_AnimationAmplitude;
                            direction = Vector2.right;
                            break;
                    }

                    var placed = 0.0f;
                    var done = false;
                    
                    // Disks are laid along the edge until their random widths cover one tile. When
                    // a width would overshoot, it is clipped and placed is set to 1 before the
                    // centre is computed, so the last disk sits at the far end of the edge.
                    // Example: placed 0.8 and a roll of 0.35 give width 0.2, placed 1.0, and a
                    // disk of radius 0.2 tile widths at the end of the edge.
                    while (!done)
                    {
                        var width = LehmerRandom.GlobalInstance.Range(0.07f, 0.50f);

                        if (placed + width > 1.0f)
                        {
                            width = 1.0f - placed;
                            placed += width;
                            done = true;
                        }

                        // The radius always scales by tile width, even on vertical edges;
                        // GenerateDisk stretches it vertically to match the tile's height.
                        var radius = Mathf.RoundToInt(width * _SnowTextureTileWidth);
                        diskRadiuses.Add(radius);

                        var nextOffset = center + direction * placed;
                        var newPos = TileCoordinateToPixelCoordinates(tile.Position, nextOffset);
                        
                        diskCoordinates.Add(newPos);
                        placed += width;
                    }
                }

                // Each obstacle gets one large disk at the tile centre plus several smaller disks
                // at random points inside the tile.
                if (tile.IsObstacle)
                {
                    var radius = (int) (0.4f * _SnowTextureTileWidth);
                    diskRadiuses.Add(radius);
                    diskCoordinates.Add(TileCoordinateToPixelCoordinates(tile.Position, new Vector2(0.5f, 0.5f)));

                    var count = LehmerRandom.GlobalInstance.Range(3, 6);

                    for (var i = 0; i < count; i++)
                    {
                        var x = LehmerRandom.GlobalInstance.Range(c_AnimationAmplitude, 0.90f);
                        var y = LehmerRandom.GlobalInstance.Range(c_AnimationAmplitude, 0.90f);
                        var width = LehmerRandom.GlobalInstance.Range(0.15f, 0.30f);

                        radius = (int) (width * _SnowTextureTileWidth);
                        diskRadiuses.Add(radius);
                        
                        var newPos = TileCoordinateToPixelCoordinates(tile.Position, new Vector2(x, y));
                        diskCoordinates.Add(newPos);
                    }
                }
            }

            // The shadow pass runs first, with each disk shifted four pixels towards row 0. The
            // snow pass then paints over it, so only a rim of shadow stays visible below each
            // mound. Swapping the passes would let shadow overwrite the snow.
            for (var j = 0; j < diskCoordinates.Count; j++)
            {
                var center = diskCoordinates[j];
                GenerateDisk(pixels, center + IntVector2.down * 4, diskRadiuses[j], c_SnowColorShadowMask);
            }

            for (var j = 0; j < diskCoordinates.Count; j++)
            {
                var center = diskCoordinates[j];
                GenerateDisk(pixels, center, diskRadiuses[j], c_SnowColorSnowMask);
            }

            // Apply uploads the edited pixels; until it runs, the material keeps sampling the
            // previous contents.
            m_SnowTexture.SetPixels(pixels);
            m_SnowTexture.Apply();
        }

        /// <summary>
        /// Converts a tile position plus a fractional offset in tile units into a pixel position.
        /// For example, tile (2,3) with offset (0.5,0.5) and 154 x 192 pixel tiles gives about
        /// (385, 672) before conversion to IntVector2.
        /// </summary>
        private IntVector2 TileCoordinateToPixelCoordinates(IntVector2 tilePosition, Vector2 offset)
        {
            var w = _SnowTextureTileWidth;
            var h = _SnowTextureTileHeight;

            var pixelCoordinates = new Vector2(
                w * (tilePosition.x + offset.x),
                h * (tilePosition.y + offset.y));

            return new IntVector2(pixelCoordinates);
        }
        
        /// <summary>
        /// Fills an ellipse whose vertical radius is the horizontal one scaled by the tile aspect
        /// ratio, so disks look round in tile space. For example, 154 x 192 pixel tiles give a
        /// ratio of about 1.25, so a horizontalRadius of 20 gives a yRadius of 25. A radius of 0
        /// draws nothing.
        /// </summary>
        private void GenerateDisk(Color[] pixels, IntVector2 center, int horizontalRadius, Color color)
        {
            var ratioRadius = _SnowTextureTileHeight / _SnowTextureTileWidth;
            var xRadius2 = horizontalRadius * horizontalRadius;
            var yRadius = Mathf.RoundToInt(horizontalRadius * ratioRadius);
            var yRadius2 = yRadius * yRadius;
            
            for (var i = -horizontalRadius; i < horizontalRadius; i++)
            {
                for (var j = -yRadius; j < yRadius; j++)
                {
                    var w = (float) (i * i) / xRadius2 + (float) j * j / yRadius2;

                    if (w < 1.0f)
                    {
                        var px = i + center.x;
                        var py = j + center.y;

                        // Pixels are addressed row-major, and clamping keeps the index inside the
                        // array for disks that reach past the top or bottom of the texture.
                        var idx = Mathf.Clamp(py * c_SnowTextureWidth + px, 0, pixels.Length - 1);

                        pixels[idx] = color;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the whole pixel rectangle of one tile with a random opaque colour, using
        /// UnityEngine.Random rather than LehmerRandom.
        /// </summary>
        private void DrawTile(Color[] pixels, IntVector2 pos)
        {
            var color = new Color(Random.value, Random.value, Random.value, 1);
            int xFrom = (int) (_SnowTextureTileWidth * pos.x);
            int xTo = (int) (_SnowTextureTileWidth * (pos.x + 1));
            int yFrom = (int) (_SnowTextureTileHeight * pos.y);
            int yTo = (int) (_SnowTextureTileHeight * (pos.y + 1));

            for (int x = xFrom; x < xTo; x++)
            {
                for (int y = yFrom; y < yTo; y++)
                {
                    pixels[y * c_SnowTextureWidth + x] = color;
                }
            }
        }
    }
}
