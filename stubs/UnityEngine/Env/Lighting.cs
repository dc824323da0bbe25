// Stand-in for UnityEngine's Light, RenderSettings, DynamicGI, Texture/Cubemap and their enums: lights and scene lighting settings are held as values; nothing is lit or drawn.
namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public partial class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public partial class Texture : Object { }
    public partial class Cubemap : Texture { }

    public static partial class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static Color ambientLight { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Rendering.DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Texture customReflectionTexture { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
    }

    public static partial class DynamicGI
    {
        /// <summary>Times the environment lighting was rebuilt (nothing is baked here).</summary>
        public static int EnvironmentUpdates { get; private set; }
        /// <summary>
        /// Unity schedules a rebuild of the environment lighting here; this stub only increments
        /// the counter.
        /// </summary>
        public static void UpdateEnvironment() => EnvironmentUpdates++;
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox, Trilight, Flat = 3, Custom }
    public enum DefaultReflectionMode { Skybox, Custom }
}
