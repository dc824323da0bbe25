/*
 * Holds the values EnvSkybox.ApplyProfile writes into the skybox material: day and night sky and
 * horizon colors, sun and moon color, intensity, size and halo, and cloud settings. The colors
 * accept HDR values. The attribute ranges limit only Inspector editing; ApplyProfile clamps again,
 * so a value set from script, such as cloudScale 0.05, is raised to 0.1.
 */
using UnityEngine;

namespace Modules.Env
{
    [CreateAssetMenu(menuName = "Env/Procedural Skybox Profile", fileName = "QuareNoSkyboxProfile")]
    public sealed class EnvSkyboxProfile : ScriptableObject
    {
        [Header("Sky")]
        [ColorUsage(true, true)] public Color skyColor = new(0.12f, 0.38f, 0.75f, 1f);
        [ColorUsage(true, true)] public Color horizonColor = new(0.78f, 0.62f, 0.45f, 1f);
        [ColorUsage(true, true)] public Color nightSkyColor = new(0.015f, 0.025f, 0.09f, 1f);
        [ColorUsage(true, true)] public Color nightHorizonColor = new(0.05f, 0.07f, 0.16f, 1f);

        [Header("Sun")]
        [ColorUsage(true, true)] public Color sunColor = new(1f, 0.78f, 0.48f, 1f);
        [Min(0f)] public float sunIntensity = 1.5f;
        [Range(0.1f, 8f)] public float sunAngularSize = 1.5f;
        [Min(0f)] public float sunHaloIntensity = 1.2f;

        [Header("Moon")]
        [ColorUsage(true, true)] public Color moonColor = new(0.58f, 0.72f, 1f, 1f);
        [Min(0f)] public float moonIntensity = 1f;
        [Range(0.1f, 8f)] public float moonAngularSize = 2.5f;
        [Min(0f)] public float moonHaloIntensity = 0.65f;

        [Header("Clouds")]
        [ColorUsage(true, true)] public Color cloudColor = new(1f, 0.92f, 0.82f, 1f);
        [ColorUsage(true, true)] public Color nightCloudColor = new(0.07f, 0.10f, 0.18f, 1f);
        [Range(0f, 1f)] public float cloudCoverage = 0.48f;
        [Range(0.1f, 4f)] public float cloudDensity = 1f;
        [Range(0.1f, 12f)] public float cloudScale = 3f;
        [Range(0f, 1f)] public float cloudOpacity = 0.85f;
        [Range(0f, 8f)] public float cloudSpeed = 1f;
        /// <summary>
        /// Passed as a Vector4 with zero z and w and not normalized by ApplyProfile.
        /// </summary>
        public Vector2 cloudDirection = Vector2.right;
    }
}
