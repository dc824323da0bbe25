// The day cycle of Noname_LetsPlay (002): clock, sun and moon, their lights, atmosphere, skybox, clock hands, point lights and the time HUD, wired as the scene file would.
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

        /// <summary>
        /// Builds the day cycle in place; the local Child and AddLight helpers below take a parent
        /// Transform and a light type respectively.
        /// </summary>
        static partial void BuildLetsPlayEnvironment()
        {
            // Parenting with worldPositionStays false keeps a zero local pose, so each child
            // starts at its parent's position.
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
            // One real minute per in-game day makes an in-game hour last 2.5 real seconds;
            // starting at 05:50, 06:00 comes after about 0.42 s.
            time.Set("fullDayDurationMinutes", 1f);
            time.Set("initialHour", 5);
            time.Set("initialMinute", 50);
            time.Set("sun", Child("Sun", env.transform).transform);
            time.Set("moon", Child("Moon", env.transform).transform);

            // The lighting reads the same time controller as the atmosphere and skybox below, so
            // all three follow one clock.
            var lighting = env.AddComponent<EnvCelestialLighting>();
            lighting.Set("timeController", time);
            lighting.Set("sunLight", AddLight(Child("Sun Light", env.transform), LightType.Directional));
            lighting.Set("moonLight", AddLight(Child("Moon Light", env.transform), LightType.Directional));
            // The active light can be null, logged as "none".
            lighting.ActiveLightChanged += light => Debug.Log("Lit by: " + (light != null ? light.name : "none"));

            // One material instance is given to both the atmosphere and the skybox, so both act on
            // the same skybox material.
            var skyboxMaterial = CreateEnvSkyboxMaterial();
            var atmosphere = env.AddComponent<EnvAtmosphere>();
            atmosphere.Set("skyboxMaterial", skyboxMaterial);
            atmosphere.Set("celestialLighting", lighting);
            atmosphere.Set("timeController", time);
            atmosphere.Set("fogEnabled", true);
            // Each profile starts blending toward the next at its hour: the sun light fades in from
            // sunrise (06:00) and is out by sunset (18:00), when the moon takes over.
            foreach (var (profile, hour) in new[] { ("night", 6), ("dawn", 7), ("day", 16), ("sunset", 17) })
                atmosphere.Get(profile).Set("transitionStartHour", hour);

            var skybox = env.AddComponent<EnvSkybox>();
            skybox.Set("skyboxMaterial", skyboxMaterial);
            // A fresh default EnvSkyboxProfile instance.
            skybox.Set("profile", ScriptableObject.CreateInstance<EnvSkyboxProfile>());
            skybox.Set("timeController", time);
            skybox.Set("atmosphere", atmosphere);

            // Get returns the stored value untyped, so the hour and minute events are cast to
            // UnityEvent<float> before each hand's RotateZ is subscribed.
            var clock = Child("Clock", env.transform).transform;
            ((UnityEvent<float>)time.Get("onHour")).AddListener(Child("Hour Hand", clock).AddComponent<EnvClockRotate>().RotateZ);
            ((UnityEvent<float>)time.Get("onMinute")).AddListener(Child("Minute Hand", clock).AddComponent<EnvClockRotate>().RotateZ);

            var lamps = Child("Street Lamps", env.transform).transform;
            // Three point lamps at local x 0, 5 and 10, each 3 m up under the Street Lamps object.
            for (var i = 0; i < 3; i++)
                AddLight(Child("Lamp " + (i + 1), lamps), LightType.Point).transform.localPosition = new Vector3(i * 5f, 3f, 0f);
            var lampsController = env.AddComponent<EnvLightsController>();
            lampsController.Set("_initLightPoints", true);
            // The lamps burn while the sun is down.
            ((UnityEvent<bool>)lighting.Get("onSun")).AddListener(sunUp => lampsController.SetActiveAll(!sunUp));

            // The time HUD reads the same controller as the rest of the cycle.
            env.AddComponent<EnvTimeDebugDisplay>().Set("timeController", time);
        }
    }
}
