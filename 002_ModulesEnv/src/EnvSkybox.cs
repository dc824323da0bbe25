/*
 * Feeds a procedural skybox material every frame. In LateUpdate it ensures a runtime material
 * exists, applies the EnvSkyboxProfile once per material, advances a cloud clock and writes sun
 * and moon directions from the EnvTimeController. The runtime material is either the one
 * EnvAtmosphere returns for the same source material, or a private copy created here, installed as
 * RenderSettings.skybox and later destroyed here. A change of material clears _profileApplied so
 * the profile is written again. The public setters write single properties through the same
 * material check and work before the first LateUpdate.
 */
using UnityEngine;

namespace Modules.Env
{
    public sealed class EnvSkybox : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Material skyboxMaterial;
        [SerializeField] private EnvSkyboxProfile profile;
        [SerializeField] private EnvTimeController timeController;
        [SerializeField] private EnvAtmosphere atmosphere;

        private static readonly int SkyColorId = Shader.PropertyToID("_SkyColor");
        private static readonly int HorizonColorId = Shader.PropertyToID("_HorizonColor");
        private static readonly int NightSkyColorId = Shader.PropertyToID("_NightSkyColor");
        private static readonly int NightHorizonColorId = Shader.PropertyToID("_NightHorizonColor");
        private static readonly int SunDirectionId = Shader.PropertyToID("_SunDirection");
        private static readonly int SunColorId = Shader.PropertyToID("_SunColor");
        private static readonly int SunIntensityId = Shader.PropertyToID("_SunIntensity");
        private static readonly int SunAngularSizeId = Shader.PropertyToID("_SunAngularSize");
        private static readonly int SunHaloIntensityId = Shader.PropertyToID("_SunHaloIntensity");
        private static readonly int MoonDirectionId = Shader.PropertyToID("_MoonDirection");
        private static readonly int MoonColorId = Shader.PropertyToID("_MoonColor");
        private static readonly int MoonIntensityId = Shader.PropertyToID("_MoonIntensity");
        private static readonly int MoonAngularSizeId = Shader.PropertyToID("_MoonAngularSize");
        private static readonly int MoonHaloIntensityId = Shader.PropertyToID("_MoonHaloIntensity");
        private static readonly int CloudColorId = Shader.PropertyToID("_CloudColor");
        private static readonly int NightCloudColorId = Shader.PropertyToID("_NightCloudColor");
        private static readonly int CloudCoverageId = Shader.PropertyToID("_CloudCoverage");
        private static readonly int CloudDensityId = Shader.PropertyToID("_CloudDensity");
        private static readonly int CloudScaleId = Shader.PropertyToID("_CloudScale");
        private static readonly int CloudOpacityId = Shader.PropertyToID("_CloudOpacity");
        private static readonly int CloudSpeedId = Shader.PropertyToID("_CloudSpeed");
        private static readonly int CloudDirectionId = Shader.PropertyToID("_CloudDirection");
        private static readonly int CloudTimeId = Shader.PropertyToID("_CloudTime");

        private Material _runtimeMaterial;
        /// <summary>
        /// Holds only a copy created by this component; _runtimeMaterial may instead point at the
        /// atmosphere's material, which is never destroyed here.
        /// </summary>
        private Material _ownedRuntimeMaterial;
        /// <summary>
        /// Cleared whenever the runtime material changes, so the next LateUpdate writes the profile
        /// again.
        /// </summary>
        private bool _profileApplied;
        /// <summary>
        /// Accumulated seconds sent to the shader as _CloudTime.
        /// </summary>
        private float _cloudTimeSeconds;
        private bool _warnedAboutAtmosphereMaterial;

        public Material RuntimeMaterial => _runtimeMaterial;

        /// <summary>
        /// OnDisable has already released any owned copy, so after this reset the next LateUpdate
        /// fetches or builds a material and reapplies the profile.
        /// </summary>
        private void OnEnable()
        {
            _runtimeMaterial = null;
            _ownedRuntimeMaterial = null;
            _profileApplied = false;
            _cloudTimeSeconds = 0f;
        }

        private void LateUpdate()
        {
            if (skyboxMaterial == null || timeController == null || !EnsureRuntimeMaterial())
                return;

            if (!_profileApplied)
            {
                // The atmosphere's time-of-day refresh runs after the base profile has been
                // written to the same material.
                ApplyProfile(profile);
                if (atmosphere != null)
                    atmosphere.RefreshCurrentTimeOfDayProfile();
                // Also set here because ApplyProfile returns early on a null profile; without it,
                // a missing profile would be retried every frame.
                _profileApplied = true;
            }

            AdvanceCloudTime();
            UpdateCelestialDirections();
            // The cloud clock and directions are pushed every frame, while profile values are
            // written only when applied.
            _runtimeMaterial.SetFloat(CloudTimeId, _cloudTimeSeconds);
        }

        /// <summary>
        /// The profile is stored even when it is null or no material is ready, so a later
        /// LateUpdate uses it. Values are clamped: sunAngularSize 12 becomes 8, cloudDensity 0
        /// becomes 0.1, and cloudDirection fills x and y of a Vector4.
        /// </summary>
        public void ApplyProfile(EnvSkyboxProfile newProfile)
        {
            profile = newProfile;
            if (profile == null || !EnsureRuntimeMaterial())
                return;

            _runtimeMaterial.SetColor(SkyColorId, profile.skyColor);
            _runtimeMaterial.SetColor(HorizonColorId, profile.horizonColor);
            _runtimeMaterial.SetColor(NightSkyColorId, profile.nightSkyColor);
            _runtimeMaterial.SetColor(NightHorizonColorId, profile.nightHorizonColor);

            _runtimeMaterial.SetColor(SunColorId, profile.sunColor);
            _runtimeMaterial.SetFloat(SunIntensityId, Mathf.Max(0f, profile.sunIntensity));
            _runtimeMaterial.SetFloat(SunAngularSizeId, Mathf.Clamp(profile.sunAngularSize, 0.1f, 8f));
            _runtimeMaterial.SetFloat(SunHaloIntensityId, Mathf.Max(0f, profile.sunHaloIntensity));

            _runtimeMaterial.SetColor(MoonColorId, profile.moonColor);
            _runtimeMaterial.SetFloat(MoonIntensityId, Mathf.Max(0f, profile.moonIntensity));
            _runtimeMaterial.SetFloat(MoonAngularSizeId, Mathf.Clamp(profile.moonAngularSize, 0.1f, 8f));
            _runtimeMaterial.SetFloat(MoonHaloIntensityId, Mathf.Max(0f, profile.moonHaloIntensity));

            _runtimeMaterial.SetColor(CloudColorId, profile.cloudColor);
            _runtimeMaterial.SetColor(NightCloudColorId, profile.nightCloudColor);
            _runtimeMaterial.SetFloat(CloudCoverageId, Mathf.Clamp01(profile.cloudCoverage));
            _runtimeMaterial.SetFloat(CloudDensityId, Mathf.Max(0.1f, profile.cloudDensity));
            _runtimeMaterial.SetFloat(CloudScaleId, Mathf.Max(0.1f, profile.cloudScale));
            _runtimeMaterial.SetFloat(CloudOpacityId, Mathf.Clamp01(profile.cloudOpacity));
            _runtimeMaterial.SetFloat(CloudSpeedId, Mathf.Max(0f, profile.cloudSpeed));
            _runtimeMaterial.SetVector(CloudDirectionId, new Vector4(profile.cloudDirection.x, profile.cloudDirection.y, 0f, 0f));
            _profileApplied = true;
        }

        public void SetSkyColor(Color value) => SetColor(SkyColorId, value);
        public void SetHorizonColor(Color value) => SetColor(HorizonColorId, value);
        /// <summary>
        /// Zero-length input is ignored and other input is normalized; LateUpdate overwrites this
        /// direction each frame from the time controller.
        /// </summary>
        public void SetSunDirection(Vector3 value)
        {
            if (EnsureRuntimeMaterial() && value.sqrMagnitude > 0.0001f)
                _runtimeMaterial.SetVector(SunDirectionId, value.normalized);
        }
        public void SetSunColor(Color value) => SetColor(SunColorId, value);
        public void SetSunIntensity(float value) => SetFloat(SunIntensityId, Mathf.Max(0f, value));
        public void SetCloudColor(Color value) => SetColor(CloudColorId, value);
        public void SetCloudCoverage(float value) => SetFloat(CloudCoverageId, Mathf.Clamp01(value));
        public void SetCloudDensity(float value) => SetFloat(CloudDensityId, Mathf.Max(0.1f, value));
        public void SetCloudSpeed(float value) => SetFloat(CloudSpeedId, Mathf.Max(0f, value));

        /// <summary>
        /// Prefers the atmosphere's material for skyboxMaterial and destroys any owned copy without
        /// restoring the skybox. Failing that, it reuses the owned copy and reinstalls it if
        /// needed, or creates a new copy. Every path returns true with _runtimeMaterial set.
        /// </summary>
        private bool EnsureRuntimeMaterial()
        {
            if (atmosphere != null && atmosphere.TryGetRuntimeSkybox(skyboxMaterial, out var atmosphereMaterial))
            {
                if (_runtimeMaterial != atmosphereMaterial)
                {
                    ReleaseOwnedMaterial(false);
                    _runtimeMaterial = atmosphereMaterial;
                    _profileApplied = false;
                }

                return true;
            }

            // Warns only once per component instance, when the atmosphere has a runtime skybox but
            // not one for skyboxMaterial.
            if (atmosphere != null
                && atmosphere.RuntimeSkyboxMaterial != null
                && !_warnedAboutAtmosphereMaterial)
            {
                Debug.LogWarning(
                    "QuareNoSkybox and EnvAtmosphere must reference the same Skybox Material. "
                    + "The procedural sky is using its own runtime material.",
                    this);
                _warnedAboutAtmosphereMaterial = true;
            }

            if (_ownedRuntimeMaterial != null && _runtimeMaterial == _ownedRuntimeMaterial)
            {
                if (RenderSettings.skybox != _runtimeMaterial)
                    RenderSettings.skybox = _runtimeMaterial;
                return true;
            }

            // An owned copy that is no longer the runtime material is destroyed before its
            // replacement is made.
            if (_ownedRuntimeMaterial != null)
                ReleaseOwnedMaterial(false);

            _ownedRuntimeMaterial = new Material(skyboxMaterial)
            {
                name = skyboxMaterial.name + " (QuareNo Runtime)"
            };
            _runtimeMaterial = _ownedRuntimeMaterial;
            RenderSettings.skybox = _runtimeMaterial;
            _profileApplied = false;
            return true;
        }

        private void AdvanceCloudTime()
        {
            // Unscaled time keeps clouds moving at real-time speed whatever Time.timeScale is;
            // they stop only while the controller reports paused.
            if (!timeController.IsPaused)
                _cloudTimeSeconds += Time.unscaledDeltaTime;
        }

        private void UpdateCelestialDirections()
        {
            var sun = timeController.Sun;
            // A missing sun falls back to straight up and a missing moon to straight down; these
            // vectors point from the arc center toward the body.
            var sunDirection = sun != null ? sun.position - timeController.SunArcCenter : Vector3.up;
            if (sunDirection.sqrMagnitude > 0.0001f)
                _runtimeMaterial.SetVector(SunDirectionId, sunDirection.normalized);

            var moon = timeController.Moon;
            var moonDirection = moon != null ? moon.position - timeController.MoonArcCenter : Vector3.down;
            if (moonDirection.sqrMagnitude > 0.0001f)
                _runtimeMaterial.SetVector(MoonDirectionId, moonDirection.normalized);
        }

        private void SetColor(int propertyId, Color value)
        {
            if (EnsureRuntimeMaterial())
                _runtimeMaterial.SetColor(propertyId, value);
        }

        private void SetFloat(int propertyId, float value)
        {
            if (EnsureRuntimeMaterial())
                _runtimeMaterial.SetFloat(propertyId, value);
        }

        /// <summary>
        /// Restores the source skybox if the copy is still installed and forgets any borrowed
        /// atmosphere material without destroying it.
        /// </summary>
        private void OnDisable()
        {
            ReleaseOwnedMaterial(true);
            _runtimeMaterial = null;
            _profileApplied = false;
        }

        private void OnDestroy()
        {
            ReleaseOwnedMaterial(true);
        }

        /// <summary>
        /// Replacing a copy passes false so RenderSettings is not reset in between. Destroy defers
        /// removal to the end of the frame in play mode, and edit mode needs DestroyImmediate.
        /// </summary>
        private void ReleaseOwnedMaterial(bool restoreSkybox)
        {
            if (_ownedRuntimeMaterial == null)
                return;

            if (restoreSkybox && RenderSettings.skybox == _ownedRuntimeMaterial)
                RenderSettings.skybox = skyboxMaterial;

            if (Application.isPlaying)
                Destroy(_ownedRuntimeMaterial);
            else
                DestroyImmediate(_ownedRuntimeMaterial);
            _ownedRuntimeMaterial = null;
        }
    }
}
