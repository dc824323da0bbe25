/*
 * Gathers point lights once in Awake so that callers can show or hide all their game objects
 * through SetActiveAll. The scan includes inactive objects, but lights are collected only when
 * _initLightPoints is on; otherwise the list stays empty and SetActiveAll has no effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Env
{
    public sealed class EnvLightsController : MonoBehaviour
    {
        // отключает/включает активизацию точечных источников
        [SerializeField] private bool _initLightPoints = false;
        
        private readonly List<Light> _lights = new();

        private void Awake()
        { 
            // находим на сцене все точечные источники света
            var sceneLights = FindObjectsByType<Light>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (var light in sceneLights)
            {
                if (light.type != LightType.Point)
                    continue;

                if (_initLightPoints)
                    _lights.Add(light);
            }
        }

        public void SetActiveAll(bool value)
        {
            foreach (var lightPoint in _lights)
            {
                // Skips lights destroyed after Awake; SetActive acts on the whole game object, so
                // its other components are toggled too.
                if (lightPoint != null)
                    lightPoint.gameObject.SetActive(value);
            }
        }
    }
}
