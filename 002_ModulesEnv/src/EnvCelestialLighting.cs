/*
 * Drives the sun and moon directional lights from the positions an EnvTimeController reports. Once
 * in Start and again on every TimeChanged event, RefreshLighting compares each body's height with
 * its arc center. It raises the onSun and onMoon UnityEvents only when that above-horizon state
 * changes, then colors, aims and enables both lights. Inspector colors and intensities apply
 * unless SetTimeOfDayLighting has stored profile values, which then also decide which light is
 * lit. The chosen light is exposed as ActiveLight and announced through ActiveLightChanged
 * whenever it changes, including to null.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Modules.Env
{
    public sealed class EnvCelestialLighting : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("Единственный источник игрового времени и положения светил.")]
        [SerializeField] private EnvTimeController timeController;
        [Tooltip("Направленный свет солнца.")]
        [SerializeField] private Light sunLight;
        [Tooltip("Направленный свет луны.")]
        [SerializeField] private Light moonLight;

        [Header("Celestial state events")]
        [Tooltip("Вызывается при изменении состояния солнца.")]
        [SerializeField] private UnityEvent<bool> onSun = new UnityEvent<bool>();
        [Tooltip("Вызывается при изменении состояния луны.")]
        [SerializeField] private UnityEvent<bool> onMoon = new UnityEvent<bool>();

        [Header("Sun light")]
        [SerializeField] private Color sunColor = new Color(1f, 0.92f, 0.78f);
        [SerializeField, Min(0f)] private float sunIntensity = 1f;
        [SerializeField] private LightShadows sunShadows = LightShadows.Soft;

        [Header("Moon light")]
        [SerializeField] private Color moonColor = new Color(0.55f, 0.65f, 1f);
        [SerializeField, Min(0f)] private float moonIntensity = 0.150f;
        [SerializeField] private LightShadows moonShadows;

        private Light _activeLight;
        /// <summary>
        /// Set by SetTimeOfDayLighting and cleared by ClearTimeOfDayLighting; while true, the
        /// _profile* fields replace the Inspector sun and moon values.
        /// </summary>
        private bool _hasTimeOfDayOverride;
        private float _profileSunIntensity;
        private Color _profileSunColor;
        private float _profileMoonIntensity;
        private Color _profileMoonColor;
        /// <summary>
        /// Stays false until the first publish, so both events fire once even when the state
        /// matches the default false held in the _last* fields.
        /// </summary>
        private bool _hasPublishedCelestialState;
        private bool _lastSunEnabled;
        private bool _lastMoonEnabled;

        public Light ActiveLight => _activeLight;

        public event System.Action<Light> ActiveLightChanged;

        /// <summary>
        /// Subscription is paired with OnDisable so a disabled component gets no callbacks; the
        /// first lighting pass waits for Start.
        /// </summary>
        private void OnEnable()
        {
            if (timeController != null)
                timeController.TimeChanged += HandleTimeChanged;
        }

        private void Start()
        {
            RefreshLighting();
        }

        private void OnDisable()
        {
            if (timeController != null)
                timeController.TimeChanged -= HandleTimeChanged;
        }

        private void HandleTimeChanged(double _)
            => RefreshLighting();

        private void RefreshLighting()
        {
            // Without a time controller, both states publish as false and any active light is
            // dropped, while the light components keep their last settings.
            if (timeController == null)
            {
                PublishCelestialState(false, false);
                if (_activeLight != null)
                {
                    _activeLight = null;
                    ActiveLightChanged?.Invoke(null);
                }
                return;
            }

            var sunHasArc = IsAboveHorizon(timeController.Sun, timeController.SunArcCenter);
            var moonHasArc = IsAboveHorizon(timeController.Moon, timeController.MoonArcCenter);
            // The moon counts as active only while the sun is below, so in default mode at most
            // one light is lit; a sun 2 units and a moon 5 units above their centers light the sun
            // only.
            var moonIsActive = !sunHasArc && moonHasArc;

            var effectiveSunIntensity = _hasTimeOfDayOverride ? _profileSunIntensity : sunIntensity;
            var effectiveMoonIntensity = _hasTimeOfDayOverride ? _profileMoonIntensity : moonIntensity;
            var effectiveSunColor = _hasTimeOfDayOverride ? _profileSunColor : sunColor;
            var effectiveMoonColor = _hasTimeOfDayOverride ? _profileMoonColor : moonColor;
            // Under a profile, visibility follows intensity instead of height: a sun intensity of
            // 0.3 keeps the sun light enabled below the horizon, and 0 turns it off.
            var sunHasIlluminationArc = _hasTimeOfDayOverride ? effectiveSunIntensity > 0f : sunHasArc;
            var moonHasIlluminationArc = _hasTimeOfDayOverride ? effectiveMoonIntensity > 0f : moonIsActive;

            PublishCelestialState(sunHasArc, moonHasArc);
            ConfigureLight(sunLight, timeController.Sun, timeController.SunArcCenter, effectiveSunColor, effectiveSunIntensity, sunShadows, sunHasIlluminationArc);
            ConfigureLight(moonLight, timeController.Moon, timeController.MoonArcCenter, effectiveMoonColor, effectiveMoonIntensity, moonShadows, moonHasIlluminationArc);

            // Profile mode picks by intensity; default mode prefers the sun above the horizon,
            // then an active moon, else none.
            var nextActiveLight = _hasTimeOfDayOverride
                ? SelectProfileLight(effectiveSunIntensity, effectiveMoonIntensity)
                : (sunHasArc ? sunLight : (moonIsActive ? moonLight : null));
            // A chosen light that is disabled or sits on an inactive object is reported as none.
            if (nextActiveLight != null && !nextActiveLight.isActiveAndEnabled)
                nextActiveLight = null;
            if (_activeLight == nextActiveLight)
                return;

            _activeLight = nextActiveLight;
            ActiveLightChanged?.Invoke(_activeLight);
        }

        /// <summary>
        /// Negative intensities clamp to zero. Nothing is refreshed here; the values apply at the
        /// next RefreshLighting, which runs on the controller's next TimeChanged.
        /// </summary>
        public void SetTimeOfDayLighting(float profileSunIntensity, Color profileSunColor, float profileMoonIntensity, Color profileMoonColor)
        {
            _hasTimeOfDayOverride = true;
            _profileSunIntensity = Mathf.Max(0f, profileSunIntensity);
            _profileSunColor = profileSunColor;
            _profileMoonIntensity = Mathf.Max(0f, profileMoonIntensity);
            _profileMoonColor = profileMoonColor;
        }

        /// <summary>
        /// From the next refresh on, the Inspector settings apply again; the stored profile values
        /// are kept but ignored.
        /// </summary>
        public void ClearTimeOfDayLighting()
        {
            _hasTimeOfDayOverride = false;
        }

        private void PublishCelestialState(bool sunEnabled, bool moonEnabled)
        {
            if (!_hasPublishedCelestialState || _lastSunEnabled != sunEnabled)
            {
                onSun?.Invoke(sunEnabled);
                Debug.Log($"onSun = {sunEnabled}");
                _lastSunEnabled = sunEnabled;
            }

            if (!_hasPublishedCelestialState || _lastMoonEnabled != moonEnabled)
            {
                onMoon?.Invoke(moonEnabled);
                Debug.Log($"onMoon = {moonEnabled}");
                _lastMoonEnabled = moonEnabled;
            }

            _hasPublishedCelestialState = true;
        }

        /// <summary>
        /// Returns the brighter available light, and ties go to the sun: sun 0.5 with moon 0.5
        /// gives the sun, sun 0 with moon 0.2 gives the moon. A light is available only when its
        /// intensity is positive and it is active and enabled.
        /// </summary>
        private Light SelectProfileLight(float profileSunIntensity, float profileMoonIntensity)
        {
            var sunAvailable = profileSunIntensity > 0f && sunLight != null && sunLight.isActiveAndEnabled;
            var moonAvailable = profileMoonIntensity > 0f && moonLight != null && moonLight.isActiveAndEnabled;
            if (sunAvailable && (!moonAvailable || profileSunIntensity >= profileMoonIntensity))
                return sunLight;
            return moonAvailable ? moonLight : null;
        }

        /// <summary>
        /// A missing transform counts as below the horizon; a body exactly level with its arc
        /// center counts as above.
        /// </summary>
        private static bool IsAboveHorizon(Transform celestial, Vector3 arcCenter)
            => celestial != null && celestial.position.y >= arcCenter.y;

        /// <summary>
        /// Color, intensity and shadows are written even when the light ends up disabled, and the
        /// light is aimed from the body toward the arc center.
        /// </summary>
        private static void ConfigureLight(
            Light light,
            Transform celestial,
            Vector3 arcCenter,
            Color color,
            float intensity,
            LightShadows shadows,
            bool isActive)
        {
            if (light == null)
                return;

            light.color = color;
            light.intensity = intensity;
            light.shadows = shadows;

            if (celestial != null)
            {
                var toArc = arcCenter - celestial.position;
                // LookRotation needs a nonzero direction, so a body sitting on its arc center
                // leaves the previous rotation in place.
                if (toArc.sqrMagnitude > 0.0001f)
                    light.transform.rotation = Quaternion.LookRotation(toArc.normalized, Vector3.up);
            }

            light.enabled = isActive;
        }
    }
}
