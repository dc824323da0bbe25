/*
 * Tests the environment day cycle of the Noname_LetsPlay scene by booting the host with no frames
 * run, then driving the clock either by stepping frames or by setting the time directly. Each test
 * boots first and then finds the scene's components through object lookups. Assertions cover the
 * clock's advance, wrap, pause and clamping, the clock hands, the sun and moon arcs, the HUD log,
 * the switching of the active light, the lamps, the atmosphere's render settings, profile blending
 * and the skybox material. Private fields are read and written through the Get and Set helpers.
 * LogCapture collects the log lines written while it is in scope.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Modules.Env;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests
{
    /// <summary>The day cycle as Noname_LetsPlay builds it: a one-minute day starting at 05:50, 0.4 game minutes a frame.</summary>
    public class EnvTests
    {
        /// <summary>
        /// Runs zero frames so the clock still shows its start time of 05:50, then returns the
        /// first time controller in the scene.
        /// </summary>
        private static EnvTimeController Boot()
        {
            Run.Host("Noname_LetsPlay", 0);
            return Object.FindFirstObjectByType<EnvTimeController>();
        }

        /// <summary>
        /// FindObjectsInactive.Include also finds lights whose GameObject has been deactivated.
        /// First throws if no light has the name.
        /// </summary>
        private static Light LightNamed(string name) =>
            Object.FindObjectsByType<Light>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(l => l.name == name);

        [Fact]
        public void GameClockAdvancesWrapsPausesAndClamps()
        {
            var clock = Boot();
            // 350 minutes of the day is 05:50.
            Assert.Equal(350d, clock.MinutesOfDay);
            var changes = 0;
            var hourAngles = new List<float>();
            clock.TimeChanged += _ => changes++;
            ((UnityEvent<float>)clock.Get("onHour")).AddListener(hourAngles.Add);

            // Trace: 25 frames at 0.4 game minutes each add 10 minutes, from 350 to 360, which is
            // 06:00. TimeChanged and onHour each fire once per frame. The hour angle at six hours
            // is 6 × -30 = -180 degrees.
            Run.Frames(25);
            Assert.Equal(360d, clock.MinutesOfDay, 2);
            Assert.Equal((6, 0), (clock.Hour, clock.Minute));
            Assert.Equal(25, changes);
            Assert.Equal(-180f, hourAngles.Last(), 2);

            // Paused frames raise neither event. After Resume, a single frame adds exactly 0.4
            // minutes.
            clock.Pause();
            Run.Frames(3);
            Assert.Equal(25, changes);
            Assert.Equal(25, hourAngles.Count);
            clock.Resume();
            Run.Frames(1);
            Assert.Equal(360.4d, clock.MinutesOfDay, 2);

            // Out-of-range values are clamped to 23:59 (1439 minutes), not wrapped. Three frames
            // then add 1.2, giving 1440.2, which wraps to 0.2.
            clock.SetTime(25, 70);
            Assert.Equal((23, 59), (clock.Hour, clock.Minute));
            Run.Frames(3);
            Assert.Equal(0.2d, clock.MinutesOfDay, 2);

            // Running backward from 0 subtracts 0.4 and wraps below zero to 1439.6, which is hour
            // 23.
            clock.Set("_direction", EnvTimeDirection.Backward);
            clock.SetTime(0, 0);
            Run.Frames(1);
            Assert.Equal(1439.6d, clock.MinutesOfDay, 2);
            Assert.Equal(23, clock.Hour);
        }

        [Fact]
        public void ClockHandsTurnByTheHandAngles()
        {
            var clock = Boot();
            clock.SetTime(3, 30);

            // At 03:30 the hour hand is at 3.5 × -30 = -105 degrees and the minute hand at 30 × -6
            // = -180; localEulerAngles reports these as 255 and 180.
            Assert.Equal(255f, GameObject.Find("Hour Hand").transform.localEulerAngles.z, 2);
            Assert.Equal(180f, GameObject.Find("Minute Hand").transform.localEulerAngles.z, 2);
        }

        [Fact]
        public void SunAndMoonRideTheirArcs()
        {
            var clock = Boot();

            // The sun sits 20 units out on x at 06:00 and 10 units up at noon, and the moon
            // mirrors it through the origin.
            clock.SetTime(6, 0);
            Run.Near(new Vector3(20f, 0f, 0f), clock.Sun.position, 0.001f);
            Run.Near(new Vector3(-20f, 0f, 0f), clock.Moon.position, 0.001f);
            clock.SetTime(12, 0);
            Run.Near(new Vector3(0f, 10f, 0f), clock.Sun.position, 0.001f);
            Run.Near(new Vector3(0f, -10f, 0f), clock.Moon.position, 0.001f);
        }

        [Fact]
        public void TimeHudShowsTheClockOncePerChange()
        {
            using var log = new LogCapture();
            // Runs 30 frames, from 05:50 to 06:02, with the log captured. The Distinct check shows
            // that no HUD line is written twice for the same displayed time.
            Run.Host("Noname_LetsPlay", 30);

            var hud = log.Lines.Where(l => l.StartsWith("[GUI] ")).ToList();
            Assert.Equal("[GUI] 05:50", hud[0]);
            Assert.Contains("[GUI] 06:00", hud);
            Assert.Equal(hud.Count, hud.Distinct().Count());
        }

        [Fact]
        public void CelestialLightingFollowsTheHorizonUnlessOverridden()
        {
            using var log = new LogCapture();
            var clock = Boot();
            // After one frame at 05:50 the sun is below the horizon, so the moon light is active
            // and both flags are logged once.
            Run.Frames(1);
            var lighting = Object.FindFirstObjectByType<EnvCelestialLighting>();
            Light sun = LightNamed("Sun Light"), moon = LightNamed("Moon Light");
            Assert.Same(moon, lighting.ActiveLight);
            Assert.Equal(new[] { "onSun = False", "onMoon = True" }, log.Lines.Where(l => l.StartsWith("on")));

            // Without the atmosphere's profiles the horizon decides.
            Object.FindFirstObjectByType<EnvAtmosphere>().enabled = false;
            var changed = new List<Light>();
            lighting.ActiveLightChanged += changed.Add;
            // At 07:00 the sun is above the horizon: the event reports the sun once, the moon
            // light is turned off and the sun shines at full intensity.
            clock.SetTime(7, 0);
            Assert.Equal(new[] { sun }, changed);
            Assert.True(sun.enabled);
            Assert.False(moon.enabled);
            Assert.Equal(1f, sun.intensity);
            Assert.Contains("onSun = True", log.Lines);

            // The override gives the sun 0 intensity and the moon 0.5, but the active light only
            // changes on the next time change. At noon the moon then wins even though the sun is
            // high.
            lighting.SetTimeOfDayLighting(0f, Color.white, 0.5f, Color.blue);
            Assert.Same(sun, lighting.ActiveLight);
            clock.SetTime(12, 0);
            Assert.Same(moon, lighting.ActiveLight);
            Assert.False(sun.enabled);
            Assert.Equal(0.5f, moon.intensity);
            // After the override is cleared, the next time change hands the choice back to the
            // horizon. The changed list records each switch exactly once: sun, moon, sun.
            lighting.ClearTimeOfDayLighting();
            clock.SetTime(12, 1);
            Assert.Same(sun, lighting.ActiveLight);
            Assert.Equal(new[] { sun, moon, sun }, changed);
        }

        [Fact]
        public void LampsBurnWhileTheSunIsDown()
        {
            var clock = Boot();
            // The point lights are collected before the first frame. The inactive search still
            // finds lamps whose GameObject is off.
            var lamps = Object.FindObjectsByType<Light>(FindObjectsInactive.Include, FindObjectsSortMode.None)
                .Where(l => l.type == LightType.Point).ToList();
            Run.Frames(1);
            // At 05:50 all three lamps are on. At 07:00 each lamp GameObject is deactivated, while
            // the sun light's GameObject stays active.
            Assert.Equal(3, lamps.Count);
            Assert.All(lamps, l => Assert.True(l.gameObject.activeSelf));

            clock.SetTime(7, 0);
            Assert.All(lamps, l => Assert.False(l.gameObject.activeSelf));
            Assert.True(LightNamed("Sun Light").gameObject.activeSelf);
        }

        [Fact]
        public void AtmosphereWritesTheBaseSettings()
        {
            using var log = new LogCapture();
            Boot();
            Run.Frames(1);
            var atmosphere = Object.FindFirstObjectByType<EnvAtmosphere>();
            // The atmosphere installs its runtime skybox copy and exponential-squared fog.
            // RenderSettings.sun is the moon light because the scene is still before sunrise.
            Assert.Same(atmosphere.RuntimeSkyboxMaterial, RenderSettings.skybox);
            Assert.Equal("ProceduralSky (Runtime)", RenderSettings.skybox.name);
            Assert.True(RenderSettings.fog);
            Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
            Assert.Equal(300f, RenderSettings.fogEndDistance);
            Assert.Same(LightNamed("Moon Light"), RenderSettings.sun);

            // Custom mode with no cubemap set is skipped with a warning and falls back to Skybox.
            // A bounce count of 0 is written as 1.
            atmosphere.Set("reflectionMode", DefaultReflectionMode.Custom);
            atmosphere.Set("reflectionBounces", 0);
            atmosphere.ApplyEnvironmentSettings();
            Assert.Contains(log.Lines, l => l.StartsWith("Warning: EnvAtmosphere: Custom reflection mode was skipped"));
            Assert.Equal(DefaultReflectionMode.Skybox, RenderSettings.defaultReflectionMode);
            Assert.Equal(1, RenderSettings.reflectionBounces);

            // Once a cubemap is assigned, Custom mode and the texture are applied.
            var cubemap = new Cubemap();
            atmosphere.Set("customReflection", cubemap);
            atmosphere.ApplyEnvironmentSettings();
            Assert.Equal(DefaultReflectionMode.Custom, RenderSettings.defaultReflectionMode);
            Assert.Same(cubemap, RenderSettings.customReflectionTexture);
        }

        [Fact]
        public void TimeOfDayProfilesBlendWithTheClock()
        {
            var clock = Boot();
            Run.Frames(1);
            var sky = Object.FindFirstObjectByType<EnvAtmosphere>().RuntimeSkyboxMaterial;

            // Day toward sunset from 16:00 over an hour; a quarter in, the ease-in-out curve gives 0.15625.
            clock.SetTime(16, 15);
            clock.SetTime(16, 15);
            // Each value is the day value plus the day-to-sunset difference times 0.15625, which
            // is 3t² − 2t³ at t = 0.25. For example, fog density goes from 0.008 toward 0.025.
            Assert.Equal(0.008f + 0.017f * 0.15625f, RenderSettings.fogDensity, 5);
            Assert.Equal(1f - 0.35f * 0.15625f, RenderSettings.ambientIntensity, 5);
            Assert.Equal(1.1f - 0.55f * 0.15625f, LightNamed("Sun Light").intensity, 5);
            Assert.Equal(0.12f - 0.04f * 0.15625f, sky.GetFloat("_Exposure"), 5);

            // Settled in the day profile at noon; the same values again rebuild nothing.
            clock.SetTime(12, 0);
            Assert.True(new Color(0.48f, 0.7f, 1f) == RenderSettings.ambientLight);
            Assert.True(new Color(0.5f, 0.68f, 1f) == sky.GetColor("_Tint"));
            Assert.Equal(1f, RenderSettings.reflectionIntensity);
            // DynamicGI.EnvironmentUpdates counts environment rebuilds. Moving to 12:01 inside the
            // same settled profile must leave the count unchanged.
            var rebuilds = DynamicGI.EnvironmentUpdates;
            clock.SetTime(12, 1);
            Assert.Equal(rebuilds, DynamicGI.EnvironmentUpdates);
        }

        [Fact]
        public void SkyboxFeedsItsRuntimeMaterialAndRestoresTheSky()
        {
            var clock = Boot();
            // After 30 frames the cloud time has reached 0.5. A paused frame leaves it there,
            // while the sun and moon directions still follow the clock at noon.
            Run.Frames(30);
            var skybox = Object.FindFirstObjectByType<EnvSkybox>();
            var sky = skybox.RuntimeMaterial;
            Assert.Same(RenderSettings.skybox, sky);
            Assert.Equal(0.5f, sky.GetFloat("_CloudTime"), 3);
            // Paused at noon: the directions follow the clock, the clouds stop.
            clock.Pause();
            clock.SetTime(12, 0);
            Run.Frames(1);
            Assert.Equal(0.5f, sky.GetFloat("_CloudTime"), 3);
            Assert.True(new Vector4(0f, 1f, 0f, 0f) == sky.GetVector("_SunDirection"));
            Assert.True(new Vector4(0f, -1f, 0f, 0f) == sky.GetVector("_MoonDirection"));
            // The scene's coverage is 0.48. A profile asking for 2 is written as 1.
            Assert.Equal(0.48f, sky.GetFloat("_CloudCoverage"));
            var profile = ScriptableObject.CreateInstance<EnvSkyboxProfile>();
            profile.cloudCoverage = 2f;
            skybox.ApplyProfile(profile);
            Assert.Equal(1f, sky.GetFloat("_CloudCoverage"));

            // Without an atmosphere it owns a copy, and puts the original sky back when disabled.
            var source = new Material(new Shader("Sky")) { name = "Sky" };
            // The object starts inactive so the Set calls assign the fields before the component
            // enables. It then writes a renamed runtime copy and restores the source material when
            // disabled.
            var go = new GameObject("Own Sky");
            go.SetActive(false);
            var own = go.AddComponent<EnvSkybox>();
            own.Set("skyboxMaterial", source);
            own.Set("timeController", clock);
            go.SetActive(true);
            Run.Frames(1);
            Assert.Equal("Sky (QuareNo Runtime)", RenderSettings.skybox.name);
            own.enabled = false;
            Assert.Same(source, RenderSettings.skybox);
        }
    }
}
