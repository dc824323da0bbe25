// The day cycle of Noname_LetsPlay (002): clock, sun and moon, their lights, atmosphere, skybox, clock hands, point lights and the time HUD, wired as the scene file would.
using System.Reflection;
using Modules.Env;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The skybox shader is art; its placeholder declares the properties the code sets.</summary>
        private static Material CreateEnvSkyboxMaterial() => new Material(new Shader("Env/ProceduralSky"),
            "_SkyColor", "_HorizonColor", "_NightSkyColor", "_NightHorizonColor",
            "_SunDirection", "_SunColor", "_SunIntensity", "_SunAngularSize", "_SunHaloIntensity",
            "_MoonDirection", "_MoonColor", "_MoonIntensity", "_MoonAngularSize", "_MoonHaloIntensity",
            "_CloudColor", "_NightCloudColor", "_CloudCoverage", "_CloudDensity", "_CloudScale", "_CloudOpacity",
            "_CloudSpeed", "_CloudDirection", "_CloudTime", "_Tint", "_Exposure") { name = "ProceduralSky" };

        static partial void BuildLetsPlayEnvironment()
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            void Set(object target, string field, object value) => target.GetType().GetField(field, fields).SetValue(target, value);
            object Get(object target, string field) => target.GetType().GetField(field, fields).GetValue(target);
            GameObject Child(string name, Transform parent)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go;
            }
            Light AddLight(GameObject go, LightType type)
            {
                var light = go.AddComponent<Light>();
                light.type = type;
                return light;
            }

            var env = new GameObject("Environment");
            var time = env.AddComponent<EnvTimeController>();
            Set(time, "fullDayDurationMinutes", 1f);
            Set(time, "initialHour", 5);
            Set(time, "initialMinute", 50);
            Set(time, "sun", Child("Sun", env.transform).transform);
            Set(time, "moon", Child("Moon", env.transform).transform);

            var lighting = env.AddComponent<EnvCelestialLighting>();
            Set(lighting, "timeController", time);
            Set(lighting, "sunLight", AddLight(Child("Sun Light", env.transform), LightType.Directional));
            Set(lighting, "moonLight", AddLight(Child("Moon Light", env.transform), LightType.Directional));
            lighting.ActiveLightChanged += light => Debug.Log("Lit by: " + (light != null ? light.name : "none"));

            var skyboxMaterial = CreateEnvSkyboxMaterial();
            var atmosphere = env.AddComponent<EnvAtmosphere>();
            Set(atmosphere, "skyboxMaterial", skyboxMaterial);
            Set(atmosphere, "celestialLighting", lighting);
            Set(atmosphere, "timeController", time);
            Set(atmosphere, "fogEnabled", true);
            // Each profile starts blending toward the next at its hour: the sun light fades in from
            // sunrise (06:00) and is out by sunset (18:00), when the moon takes over.
            foreach (var (profile, hour) in new[] { ("night", 6), ("dawn", 7), ("day", 16), ("sunset", 17) })
                Set(Get(atmosphere, profile), "transitionStartHour", hour);

            var skybox = env.AddComponent<EnvSkybox>();
            Set(skybox, "skyboxMaterial", skyboxMaterial);
            Set(skybox, "profile", ScriptableObject.CreateInstance<EnvSkyboxProfile>());
            Set(skybox, "timeController", time);
            Set(skybox, "atmosphere", atmosphere);

            var clock = Child("Clock", env.transform).transform;
            ((UnityEvent<float>)Get(time, "onHour")).AddListener(Child("Hour Hand", clock).AddComponent<EnvClockRotate>().RotateZ);
            ((UnityEvent<float>)Get(time, "onMinute")).AddListener(Child("Minute Hand", clock).AddComponent<EnvClockRotate>().RotateZ);

            var lamps = Child("Street Lamps", env.transform).transform;
            for (var i = 0; i < 3; i++)
                AddLight(Child("Lamp " + (i + 1), lamps), LightType.Point).transform.localPosition = new Vector3(i * 5f, 3f, 0f);
            var lampsController = env.AddComponent<EnvLightsController>();
            Set(lampsController, "_initLightPoints", true);
            // The lamps burn while the sun is down.
            ((UnityEvent<bool>)Get(lighting, "onSun")).AddListener(sunUp => lampsController.SetActiveAll(!sunUp));

            Set(env.AddComponent<EnvTimeDebugDisplay>(), "timeController", time);
        }
    }
}
