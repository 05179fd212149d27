/*
 * Caches shader property IDs for the global tile and water values and for the water material's top
 * and bottom colours, so rendering code sets them by ID rather than by name. The IDs are resolved
 * once, by the static field initializers, before the class is first used.
 */
using UnityEngine;

public class GameRendering
{
    public static readonly int c_TileDepthShaderID  = Shader.PropertyToID("g_TileDepth");
    public static readonly int c_WaterLevelShaderID = Shader.PropertyToID("g_WaterLevel");
    public static readonly int c_WaterBelowGradientHeightShaderID = Shader.PropertyToID("g_WaterBelowGradientHeight");

    public static readonly int c_WaterTintShaderID      = Shader.PropertyToID("g_WaterTint");
    public static readonly int c_NextWaterTintShaderID  = Shader.PropertyToID("g_NextWaterTint");
    public static readonly int c_WaterBelowDarkenFactorShaderID = Shader.PropertyToID("g_WaterBelowDarkenFactor");

    public static readonly int c_WaterTopShaderID = Shader.PropertyToID("_TopColor");
    public static readonly int c_WaterBottomShaderID = Shader.PropertyToID("_BottomColor");
}
