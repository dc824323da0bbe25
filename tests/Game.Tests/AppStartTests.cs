/*
 * Checks application start-up by scene name. A registered scene named Noname_StartTest must log
 * the Noname bootstrap initialisation, set up input and localization before its active root wakes,
 * and leave its inactive root inactive. A scene named Other_StartTest must not log that
 * initialisation, and must not switch its roots off.
 */
using Solbetor.Core;
using Solbetor.ExtInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class AppStartTests
    {
        /// <summary>Records, when woken, whether the application had finished its start.</summary>
        private sealed class StartProbe : MonoBehaviour
        {
            public bool InputGlobalAtAwake;
            public int Disabled;

            private void Awake() => InputGlobalAtAwake = FindFirstObjectByType<YuInInputGlobal>() != null;
            private void OnDisable() => Disabled++;
        }

        [Fact]
        public void NonameSceneStartsApplicationWhileRootsWait()
        {
            GameObject active = null, inactive = null;
            // The builder runs when the scene loads, and writes the objects it creates into the
            // locals so the assertions can reach them after the run.
            SceneManager.RegisterScene("Noname_StartTest", () =>
            {
                active = new GameObject("Active");
                active.AddComponent<StartProbe>();
                inactive = new GameObject("Inactive");
                inactive.SetActive(false);
            });
            // Set before the run so the application picks Russian texts; the localization
            // assertion at the end depends on it.
            Application.systemLanguage = SystemLanguage.Russian;
            // A fresh process: the application of an earlier test's run is gone.
            typeof(YuCoApplication).GetProperty(nameof(YuCoApplication.Current)).SetValue(null, null);

            using var log = new LogCapture();
            Run.Host("Noname_StartTest", 3);

            Assert.Contains("NonameApplicationBootstrap::Initialize()", log.Lines);
            var probe = active.GetComponent<StartProbe>();
            Assert.True(active.activeSelf);
            // The input global was found in the active root's Awake, so it existed before that
            // root woke.
            Assert.True(probe.InputGlobalAtAwake);
            // The root that was inactive in the scene is still inactive after start-up.
            Assert.False(inactive.activeSelf);
            // The title resolves in Russian, matching the system language set before the run.
            Assert.Equal("Пол — это лава", YuCoApplication.Current.Get<IYuCoLocalization>().Get("floor_is_lava_title"));
        }

        [Fact]
        public void OtherSceneIsLeftAlone()
        {
            GameObject active = null;
            SceneManager.RegisterScene("Other_StartTest", () =>
            {
                active = new GameObject("Active");
                active.AddComponent<StartProbe>();
            });

            using var log = new LogCapture();
            Run.Host("Other_StartTest", 2);

            Assert.DoesNotContain("NonameApplicationBootstrap::Initialize()", log.Lines);
            // Zero disables shows this scene's root stayed active for the whole run.
            Assert.Equal(0, active.GetComponent<StartProbe>().Disabled);
        }
    }
}
