// The level the debug menu lists (Noname_Level_Debug): DebugLevel with four spawn points and the main camera.
using Solbetor.GNO.DebugRuntime;
using Unity.Cinemachine;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Spawn points 0..3 at (-3, 0, 0), (3, 0, 0), (0, 0, -3), (0, 0, 3), facing +z.</summary>
        private static void BuildLevelDebug()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0f, 8f, -10f);
            camera.AddComponent<CinemachineBrain>();
            var level = new GameObject("DebugLevel");
            var points = new Transform[4];
            var at = new[] { new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(0f, 0f, -3f), new Vector3(0f, 0f, 3f) };
            for (var i = 0; i < points.Length; i++)
            {
                points[i] = new GameObject("Spawn Point " + i).transform;
                points[i].SetParent(level.transform, false);
                points[i].localPosition = at[i];
            }
            level.AddComponent<DebugLevel>().Set("spawnPoints", points).Set("mainCamera", camera.AddComponent<Camera>());
        }
    }
}
