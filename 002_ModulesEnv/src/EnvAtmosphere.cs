/*
 * Drives the scene's global rendering environment from a base configuration plus four time-of-day
 * profiles, which are blended by the current game minute. Start calls ApplyEnvironmentSettings.
 * That method writes the base skybox, ambient, fog and reflection values to RenderSettings and
 * then layers the blend for the current time on top. After that, TimeChanged events from the time
 * controller re-run the blend, and ActiveLightChanged events from the celestial lighting component
 * re-point RenderSettings.sun. The _environmentSettingsApplied flag gates every event handler, so
 * nothing is written before the first full apply. The skybox is never edited directly: a private
 * runtime copy of the assigned material takes all per-property changes and is destroyed when this
 * component is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Modules.Env
{
    public sealed class EnvAtmosphere : MonoBehaviour
    {
        /// <summary>
        /// Length of the wrapping clock in minutes (24 × 60). Every start time and elapsed value is
        /// taken modulo this, so 23:30 followed by 00:30 counts as 60 minutes apart, not −1380.
        /// </summary>
        private const float MinutesPerDay = 1440f;

        /// <summary>
        /// One named shader property with a stored value for each of the three supported kinds.
        /// Only the value matching propertyType is ever read, both by ApplyTo and by the blending
        /// in ApplySkyboxTransition.
        /// </summary>
        [Serializable]
        private sealed class SkyboxPropertyOverride
        {
            public string propertyName;
            public SkyboxPropertyType propertyType;
            public float floatValue;
            public Color colorValue = Color.white;
            public Vector4 vectorValue;

            public string PropertyName => propertyName;
            public SkyboxPropertyType PropertyType => propertyType;
            public float FloatValue => floatValue;
            public Color ColorValue => colorValue;
            public Vector4 VectorValue => vectorValue;

            /// <summary>
            /// Writes the stored value into the given material. It does nothing when the name is
            /// blank or the material's shader lacks the property, so one profile list can be shared
            /// by skybox shaders that expose different properties.
            /// </summary>
            public void ApplyTo(Material material)
            {
                if (string.IsNullOrWhiteSpace(propertyName) || !material.HasProperty(propertyName))
                    return;

                switch (propertyType)
                {
                    case SkyboxPropertyType.Float:
                        material.SetFloat(propertyName, floatValue);
                        break;
                    case SkyboxPropertyType.Color:
                        material.SetColor(propertyName, colorValue);
                        break;
                    case SkyboxPropertyType.Vector:
                        material.SetVector(propertyName, vectorValue);
                        break;
                }
            }
        }

        private enum SkyboxPropertyType
        {
            Float,
            Color,
            Vector
        }

        /// <summary>
        /// Colour and non-negative intensity for one directional light in a profile. These values
        /// are interpolated and passed to the celestial lighting component rather than set on a
        /// Light here.
        /// </summary>
        [Serializable]
        private sealed class CelestialLightProfile
        {
            [SerializeField]
            public Color color = Color.white;
            [SerializeField]
            [Min(0f)]
            public float intensity = 1f;

            public Color Color => color;
            public float Intensity => intensity;
        }

        /// <summary>
        /// Target look for one phase of the day. The start time marks when blending from this
        /// profile toward the next one (by index: dawn, day, sunset, night, back to dawn) begins,
        /// and the duration and curve shape that blend. Once the duration has passed, the next
        /// profile's values hold until the next profile's own start time.
        /// </summary>
        [Serializable]
        private sealed class TimeOfDayProfile
        {
            [Header("Transition to next profile")]
            [Range(0, 23)]
            public int transitionStartHour;
            [Range(0, 59)]
            public int transitionStartMinute;
            [Min(0f)]
            public float transitionDurationMinutes = 60f;
            public AnimationCurve transitionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

            /// <summary>
            /// Converts the start hour and minute into minutes since midnight, e.g. 06:30 gives 6 ×
            /// 60 + 30 = 390.
            /// </summary>
            public float TransitionStartMinutes => transitionStartHour * 60f + transitionStartMinute;
            public float TransitionDurationMinutes => transitionDurationMinutes;
            public AnimationCurve TransitionCurve => transitionCurve;

            [Header("Directional lights")]
            public CelestialLightProfile sun = new();
            public CelestialLightProfile moon = new();
            public CelestialLightProfile Sun => sun;
            public CelestialLightProfile Moon => moon;

            [Header("Skybox")]
            public List<SkyboxPropertyOverride> skyboxProperties = new();
            public List<SkyboxPropertyOverride> SkyboxProperties => skyboxProperties;

            [Header("Ambient lighting")]
            public Color ambientColor = Color.gray;
            [Min(0f)]
            public float ambientIntensity = 1f;
            public Color AmbientColor => ambientColor;
            public float AmbientIntensity => ambientIntensity;

            [Header("Fog")]
            public Color fogColor = Color.gray;
            [Min(0f)]
            public float fogDensity = 0.01f;
            public Color FogColor => fogColor;
            public float FogDensity => fogDensity;

            [Header("Environment reflections")]
            [Min(0f)]
            public float reflectionIntensity = 1f;
            public float ReflectionIntensity => reflectionIntensity;
        }

        /// <summary>
        /// Shared source material. It is only read and copied; all runtime writes go to
        /// _runtimeSkybox so the asset is left untouched.
        /// </summary>
        [Header("Skybox")]
        [SerializeField]
        [Tooltip("Общий Skybox Material. Для Preview создаётся временная runtime-копия.")]
        private Material skyboxMaterial;
        /// <summary>
        /// Base overrides written onto the runtime copy on every ApplySkybox call, in list order,
        /// so a later entry with the same name wins.
        /// </summary>
        [SerializeField]
        private List<SkyboxPropertyOverride> skyboxProperties = new();

        [Header("Celestial lighting")]
        [SerializeField]
        [Tooltip("Компонент, управляющий Sun/Moon Directional Light.")]
        private EnvCelestialLighting celestialLighting;
        [SerializeField]
        [Tooltip("Источник игрового времени для фаз и Editor Preview.")]
        private EnvTimeController timeController;

        /// <summary>
        /// Base ambient setup. Once a time controller is assigned, the profile blend replaces all
        /// four ambient colours with one shared colour and also replaces the intensity, leaving
        /// only ambientMode in effect from these fields.
        /// </summary>
        [Header("Ambient lighting")]
        [SerializeField]
        private AmbientMode ambientMode;
        [SerializeField]
        private Color ambientColor = Color.gray;
        [SerializeField]
        private Color ambientSkyColor = Color.gray;
        [SerializeField]
        private Color ambientEquatorColor = Color.gray;
        [SerializeField]
        private Color ambientGroundColor = Color.gray;
        [SerializeField]
        [Min(0f)]
        private float ambientIntensity = 1f;

        [Header("Fog")]
        [SerializeField]
        private bool fogEnabled;
        [SerializeField]
        private Color fogColor = Color.gray;
        [SerializeField]
        private FogMode fogMode = FogMode.ExponentialSquared;
        [SerializeField]
        [Min(0f)]
        private float fogDensity = 0.01f;
        [SerializeField]
        [Min(0f)]
        private float fogStartDistance;
        [SerializeField]
        [Min(0f)]
        private float fogEndDistance = 300f;

        [Header("Environment reflections")]
        [SerializeField]
        private DefaultReflectionMode reflectionMode;
        [SerializeField]
        private Cubemap customReflection;
        [SerializeField]
        [Min(0f)]
        private float reflectionIntensity = 1f;
        [SerializeField]
        [Min(1)]
        private int reflectionBounces = 1;

        /// <summary>
        /// Default start times form the cycle night 04:00 → dawn 06:00 → day 17:00 → sunset 19:00,
        /// each blending for 60 minutes. For example, day values hold unchanged from 07:00 until
        /// 17:00, when blending toward sunset begins.
        /// </summary>
        [Header("Time of day profiles")]
        [SerializeField]
        private TimeOfDayProfile dawn = CreateDefaultProfile(
            startHour: 6,
            startMinute: 0,
            durationMinutes: 60f,
            sunColor: new Color(1f, 0.52f, 0.24f),
            sunIntensity: 0.45f,
            moonColor: new Color(1f, 0.43f, 0.22f),
            moonIntensity: 0.025f,
            ambientColor: new Color(1f, 0.4f, 0.18f),
            ambientIntensity: 0.65f,
            fogColor: new Color(1f, 0.58f, 0.35f),
            fogDensity: 0.025f,
            reflectionIntensity: 0.8f,
            skyboxTint: new Color(0.35f, 0.42f, 0.65f),
            skyboxExposure: 0.08f);

        [SerializeField]
        private TimeOfDayProfile day = CreateDefaultProfile(
            startHour: 17,
            startMinute: 0,
            durationMinutes: 60f,
            sunColor: new Color(1f, 0.96f, 0.86f),
            sunIntensity: 1.1f,
            moonColor: new Color(0.58f, 0.76f, 1f),
            moonIntensity: 0.005f,
            ambientColor: new Color(0.48f, 0.7f, 1f),
            ambientIntensity: 1f,
            fogColor: new Color(0.95f, 0.97f, 1f),
            fogDensity: 0.008f,
            reflectionIntensity: 1f,
            skyboxTint: new Color(0.5f, 0.68f, 1f),
            skyboxExposure: 0.12f);

        [SerializeField]
        private TimeOfDayProfile sunset = CreateDefaultProfile(
            startHour: 19,
            startMinute: 0,
            durationMinutes: 60f,
            sunColor: new Color(1f, 0.38f, 0.16f),
            sunIntensity: 0.55f,
            moonColor: new Color(1f, 0.32f, 0.16f),
            moonIntensity: 0.02f,
            ambientColor: new Color(1f, 0.3f, 0.12f),
            ambientIntensity: 0.65f,
            fogColor: new Color(1f, 0.48f, 0.3f),
            fogDensity: 0.025f,
            reflectionIntensity: 0.8f,
            skyboxTint: new Color(0.38f, 0.48f, 0.72f),
            skyboxExposure: 0.08f);

        [SerializeField]
        private TimeOfDayProfile night = CreateDefaultProfile(
            startHour: 4,
            startMinute: 0,
            durationMinutes: 60f,
            sunColor: new Color(0.08f, 0.12f, 0.3f),
            sunIntensity: 0f,
            moonColor: new Color(0.22f, 0.3f, 0.56f),
            moonIntensity: 0.03f,
            ambientColor: new Color(0.08f, 0.12f, 0.3f),
            ambientIntensity: 0.32f,
            fogColor: new Color(0.28f, 0.34f, 0.52f),
            fogDensity: 0.008f,
            reflectionIntensity: 0.35f,
            skyboxTint: new Color(0.45f, 0.58f, 0.95f),
            skyboxExposure: 0.025f);

        /// <summary>
        /// Per-instance copy of skyboxMaterial that profile blending edits. It is null until
        /// ApplySkybox runs with a material assigned, and is set back to null by
        /// ReleaseRuntimeSkybox.
        /// </summary>
        private Material _runtimeSkybox;
        /// <summary>
        /// The material _runtimeSkybox was copied from. ApplySkybox compares it with skyboxMaterial
        /// to detect a swapped asset and rebuild the copy.
        /// </summary>
        private Material _runtimeSkyboxSource;
        /// <summary>
        /// Set on the first ApplyEnvironmentSettings call and never cleared. Until then, OnEnable,
        /// the event handlers and RefreshCurrentTimeOfDayProfile write nothing, so events arriving
        /// before Start cannot apply a half-configured state.
        /// </summary>
        private bool _environmentSettingsApplied;

        public Material RuntimeSkyboxMaterial => _runtimeSkybox;

        /// <summary>
        /// Returns true only when a runtime copy exists and was made from sourceMaterial. The out
        /// value is still set to the current copy, possibly null, when the result is false, so
        /// callers must check the return value.
        /// </summary>
        public bool TryGetRuntimeSkybox(Material sourceMaterial, out Material material)
        {
            material = _runtimeSkybox;
            return sourceMaterial != null &&
                   _runtimeSkybox != null &&
                   _runtimeSkyboxSource == sourceMaterial;
        }

        /// <summary>
        /// Re-applies the blend for the controller's current time, for use after profiles or the
        /// clock are changed externally. It is a no-op before the first full apply or without a
        /// controller.
        /// </summary>
        public void RefreshCurrentTimeOfDayProfile()
        {
            if (_environmentSettingsApplied && timeController != null)
                ApplyCurrentTimeOfDayProfile();
        }

        /// <summary>
        /// Runs after the first OnEnable, so the event subscriptions made there are already in
        /// place when the first full apply happens.
        /// </summary>
        private void Start()
        {
            ApplyEnvironmentSettings();
        }

        /// <summary>
        /// Full apply. It sets the gating flag first, then writes the skybox, the sun source and
        /// the base settings, then the time-of-day blend. The blend comes last so that its ambient,
        /// fog and reflection values overwrite the base ones.
        /// </summary>
        public void ApplyEnvironmentSettings()
        {
            _environmentSettingsApplied = true;
            ApplySkybox();

            if (celestialLighting != null)
                ApplySunSource(celestialLighting.ActiveLight);

            RenderSettings.ambientMode = ambientMode;
            RenderSettings.ambientLight = ambientColor;
            RenderSettings.ambientSkyColor = ambientSkyColor;
            RenderSettings.ambientEquatorColor = ambientEquatorColor;
            RenderSettings.ambientGroundColor = ambientGroundColor;
            RenderSettings.ambientIntensity = ambientIntensity;

            RenderSettings.fog = fogEnabled;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;

            // Custom reflection is accepted only with a cubemap assigned. Otherwise the warning is
            // logged and RenderSettings.defaultReflectionMode keeps whatever value it already had.
            var canApplyCustomReflection = reflectionMode != DefaultReflectionMode.Custom ||
                                           customReflection != null;

            if (canApplyCustomReflection)
                RenderSettings.defaultReflectionMode = reflectionMode;
            else
            {
                Debug.LogWarning(
                    "EnvAtmosphere: Custom reflection mode was skipped because no Cubemap is assigned.",
                    this);
            }

            if (canApplyCustomReflection && reflectionMode == DefaultReflectionMode.Custom)
                RenderSettings.customReflectionTexture = customReflection;

            RenderSettings.reflectionIntensity = reflectionIntensity;
            // Clamps again at 1 because [Min(1)] only constrains the inspector; a value set from
            // code such as 0 is written as 1.
            RenderSettings.reflectionBounces = Mathf.Max(1, reflectionBounces);
            // Asks Unity to recompute environment lighting after the skybox, ambient and
            // reflection changes above, so the new base state is reflected before the profile
            // blend runs.
            DynamicGI.UpdateEnvironment();

            // Only the profile's ambient colour and intensity, fog colour and density, reflection
            // intensity, light values and skybox properties change here. Fog mode, fog enable, fog
            // distances and reflection mode keep their base values.
            if (timeController != null)
                ApplyCurrentTimeOfDayProfile();
        }

        /// <summary>
        /// Subscriptions are made here and removed in OnDisable, so a disabled component receives
        /// no time or light events. On a re-enable after Start, the sun source and blend are
        /// re-applied, because OnDisable has told the celestial lighting component to clear its
        /// time-of-day lighting.
        /// </summary>
        private void OnEnable()
        {
            if (timeController != null)
                timeController.TimeChanged += OnTimeChanged;

            if (celestialLighting == null)
            {
                // Without a celestial lighting component there is no light event to subscribe to,
                // but the blend still drives ambient, fog, reflection and skybox.
                if (_environmentSettingsApplied && timeController != null)
                    ApplyCurrentTimeOfDayProfile();
                return;
            }

            // Subscribed before the sun source is re-applied, so a light switch arriving from now
            // on is not missed.
            celestialLighting.ActiveLightChanged += OnActiveLightChanged;
            if (_environmentSettingsApplied)
                ApplySunSource(celestialLighting.ActiveLight);

            if (_environmentSettingsApplied && timeController != null)
                ApplyCurrentTimeOfDayProfile();
        }

        /// <summary>
        /// Unsubscribes from exactly the events OnEnable subscribed to, because both methods check
        /// the same fields. Those fields must therefore not be reassigned while the component is
        /// enabled, or the handlers would stay attached to the old objects.
        /// </summary>
        private void OnDisable()
        {
            if (timeController != null)
                timeController.TimeChanged -= OnTimeChanged;

            if (celestialLighting == null)
                return;

            celestialLighting.ActiveLightChanged -= OnActiveLightChanged;
            // Hands control of the directional lights back by clearing the values set through
            // SetTimeOfDayLighting. OnEnable re-applies them after a re-enable.
            celestialLighting.ClearTimeOfDayLighting();
        }

        /// <summary>
        /// Handler for the celestial component switching its active light, e.g. from the sun to the
        /// moon. It only updates RenderSettings.sun.
        /// </summary>
        private void OnActiveLightChanged(Light activeLight)
        {
            if (_environmentSettingsApplied)
                ApplySunSource(activeLight);
        }

        /// <summary>
        /// Receives the new minute of day from the time controller and re-runs the full blend with
        /// it.
        /// </summary>
        private void OnTimeChanged(double minutesOfDay)
        {
            if (_environmentSettingsApplied)
                ApplyTimeOfDayProfile(minutesOfDay);
        }

        /// <summary>
        /// Points RenderSettings.sun at the light only while that light is active and enabled.
        /// Otherwise the sun source is cleared to null rather than left on a disabled light.
        /// </summary>
        private static void ApplySunSource(Light activeLight)
        {
            RenderSettings.sun = activeLight != null && activeLight.isActiveAndEnabled
                ? activeLight
                : null;
        }

        /// <summary>
        /// Reads the controller's current minute of day. It is used where no event value is
        /// available: on full apply, on enable and on manual refresh.
        /// </summary>
        private void ApplyCurrentTimeOfDayProfile()
        {
            if (timeController != null)
                ApplyTimeOfDayProfile(timeController.MinutesOfDay);
        }

        /// <summary>
        /// Blends the two adjacent profiles for a minute of day. Example with the defaults at 06:30
        /// (390): the wrapped elapsed times are dawn 30, day 810, sunset 690 and night 150, so dawn
        /// is active and day is the target. The phase is 1020 − 360 = 660 minutes and the
        /// transition 60 minutes, giving linear progress 30 / 60 = 0.5, which the ease-in-out curve
        /// keeps at 0.5. Every output value is therefore halfway between dawn and day.
        /// </summary>
        private void ApplyTimeOfDayProfile(double minutesOfDay)
        {
            var fromProfile = dawn;
            var activePhase = 0;
            // Elapsed minutes since each profile's start, wrapped into [0, 1440). The profile with
            // the smallest value started most recently and is the one blending out.
            var activeElapsed = Mathf.Repeat(
                (float)minutesOfDay - dawn.TransitionStartMinutes,
                MinutesPerDay);
            for (var i = 1; i < 4; i++)
            {
                var profile = GetProfile(i);
                var elapsed = Mathf.Repeat(
                    (float)minutesOfDay - profile.TransitionStartMinutes,
                    MinutesPerDay);
                // The comparison is strict, so if two profiles share a start time, the lower index
                // (dawn first) wins.
                if (elapsed < activeElapsed)
                {
                    fromProfile = profile;
                    activePhase = i;
                    activeElapsed = elapsed;
                }
            }

            // The target is always the next profile by index, not the next one by start time, so
            // start times must follow the dawn → day → sunset → night order around the clock for
            // the blends to be continuous.
            var toProfile = GetProfile((activePhase + 1) % 4);
            var phaseDuration = Mathf.Repeat(
                toProfile.TransitionStartMinutes - fromProfile.TransitionStartMinutes,
                MinutesPerDay);
            // Equal start times give a wrapped difference of 0. Treating that as a full day keeps
            // the clamp and the division below well defined.
            if (phaseDuration <= 0f)
                phaseDuration = MinutesPerDay;

            // The transition is capped at the phase length, so the blend always finishes before
            // the target profile starts its own transition. For example, a 900-minute duration in
            // a 660-minute phase becomes 660.
            var transitionDuration = Mathf.Clamp(
                fromProfile.TransitionDurationMinutes,
                0f,
                phaseDuration);
            // A zero duration snaps straight to the target values instead of dividing by zero.
            var linearProgress = transitionDuration <= 0f
                ? 1f
                : Mathf.Clamp01(activeElapsed / transitionDuration);
            // The curve output is clamped to [0, 1], so the unclamped lerps below never overshoot
            // either profile. A null curve falls back to a linear blend.
            var curveProgress = fromProfile.TransitionCurve != null
                ? Mathf.Clamp01(fromProfile.TransitionCurve.Evaluate(linearProgress))
                : linearProgress;

            // Intensities, density and reflection intensity are also floored at 0, so negative
            // profile values cannot produce negative lighting or fog.
            var sunIntensity = Mathf.Max(0f, Mathf.LerpUnclamped(
                fromProfile.Sun.Intensity,
                toProfile.Sun.Intensity,
                curveProgress));
            var moonIntensity = Mathf.Max(0f, Mathf.LerpUnclamped(
                fromProfile.Moon.Intensity,
                toProfile.Moon.Intensity,
                curveProgress));
            var sunColor = Color.LerpUnclamped(
                fromProfile.Sun.Color,
                toProfile.Sun.Color,
                curveProgress);
            var moonColor = Color.LerpUnclamped(
                fromProfile.Moon.Color,
                toProfile.Moon.Color,
                curveProgress);

            // Light colours and intensities are only passed to the celestial component. How they
            // map onto the sun and moon lights is up to that component.
            if (celestialLighting != null)
                celestialLighting.SetTimeOfDayLighting(sunIntensity, sunColor, moonIntensity, moonColor);

            var ambientColor = Color.LerpUnclamped(
                fromProfile.AmbientColor,
                toProfile.AmbientColor,
                curveProgress);
            var ambientIntensity = Mathf.Max(0f, Mathf.LerpUnclamped(
                fromProfile.AmbientIntensity,
                toProfile.AmbientIntensity,
                curveProgress));
            var fogColor = Color.LerpUnclamped(
                fromProfile.FogColor,
                toProfile.FogColor,
                curveProgress);
            var fogDensity = Mathf.Max(0f, Mathf.LerpUnclamped(
                fromProfile.FogDensity,
                toProfile.FogDensity,
                curveProgress));
            var reflectionIntensity = Mathf.Max(0f, Mathf.LerpUnclamped(
                fromProfile.ReflectionIntensity,
                toProfile.ReflectionIntensity,
                curveProgress));
            // Skybox properties blend only when a runtime copy exists, i.e. only after ApplySkybox
            // ran with a source material assigned.
            var skyboxChanged = _runtimeSkybox != null && ApplySkyboxTransition(
                _runtimeSkybox,
                fromProfile.SkyboxProperties,
                toProfile.SkyboxProperties,
                curveProgress);
            // A change in ambient intensity also counts as an ambient change, so it triggers the
            // environment update below as well.
            var ambientColorChanged = SetAmbientColors(ambientColor);
            if (!Approximately(RenderSettings.ambientIntensity, ambientIntensity))
            {
                RenderSettings.ambientIntensity = ambientIntensity;
                ambientColorChanged = true;
            }
            // Each write happens only when the value moved by more than 0.0001, which avoids
            // redundant RenderSettings writes on every time tick. Fog and reflection changes do
            // not trigger a GI update.
            if (!Approximately(RenderSettings.fogColor, fogColor))
                RenderSettings.fogColor = fogColor;
            if (!Approximately(RenderSettings.fogDensity, fogDensity))
                RenderSettings.fogDensity = fogDensity;
            if (!Approximately(RenderSettings.reflectionIntensity, reflectionIntensity))
                RenderSettings.reflectionIntensity = reflectionIntensity;

            // Ambient light is derived from the skybox only in Skybox ambient mode, so the costly
            // environment recompute is done only in that mode and only when the skybox or ambient
            // values actually changed.
            if ((skyboxChanged || ambientColorChanged) && ambientMode == AmbientMode.Skybox)
                DynamicGI.UpdateEnvironment();
        }

        /// <summary>
        /// Maps indices 0, 1 and 2 to dawn, day and sunset; any other index, including 3, returns
        /// night. The (i + 1) % 4 callers therefore wrap from night back to dawn.
        /// </summary>
        private TimeOfDayProfile GetProfile(int index)
        {
            switch (index)
            {
                case 0: return dawn;
                case 1: return day;
                case 2: return sunset;
                default: return night;
            }
        }

        private bool IsTransitionDurationValid(TimeOfDayProfile profile)
        {
            if (profile == null)
                return false;

            var index = ReferenceEquals(profile, dawn)
                ? 0
                : ReferenceEquals(profile, day)
                    ? 1
                    : ReferenceEquals(profile, sunset) ? 2 : 3;
            var nextProfile = GetProfile((index + 1) % 4);
            var phaseDuration = Mathf.Repeat(
                nextProfile.TransitionStartMinutes - profile.TransitionStartMinutes,
                MinutesPerDay);
            if (phaseDuration <= 0f)
                phaseDuration = MinutesPerDay;

            return profile.TransitionDurationMinutes <= phaseDuration;
        }

        /// <summary>
        /// Writes one colour into all four ambient slots (flat, sky, equator, ground), so gradient
        /// ambient shows a uniform colour while a profile is active. It returns true if any slot
        /// actually changed.
        /// </summary>
        private static bool SetAmbientColors(Color color)
        {
            var changed = false;
            if (!Approximately(RenderSettings.ambientLight, color))
            {
                RenderSettings.ambientLight = color;
                changed = true;
            }
            if (!Approximately(RenderSettings.ambientSkyColor, color))
            {
                RenderSettings.ambientSkyColor = color;
                changed = true;
            }
            if (!Approximately(RenderSettings.ambientEquatorColor, color))
            {
                RenderSettings.ambientEquatorColor = color;
                changed = true;
            }
            if (!Approximately(RenderSettings.ambientGroundColor, color))
            {
                RenderSettings.ambientGroundColor = color;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Blends each property in the from list toward the entry in the to list with the same name
        /// and type. Properties missing from either side, or not present on the material, are left
        /// at whatever value they already have. It returns true if any material value changed by
        /// more than the tolerance.
        /// </summary>
        private static bool ApplySkyboxTransition(
            Material material,
            List<SkyboxPropertyOverride> from,
            List<SkyboxPropertyOverride> to,
            float progress)
        {
            var changed = false;
            for (var i = 0; i < from.Count; i++)
            {
                var fromProperty = from[i];
                // Matching requires both the same name and the same type, so a "_Tint" Color entry
                // never pairs with a "_Tint" Float entry.
                var toProperty = FindMatchingProperty(to, fromProperty);
                if (toProperty == null || string.IsNullOrWhiteSpace(fromProperty.PropertyName) ||
                    !material.HasProperty(fromProperty.PropertyName))
                    continue;

                switch (fromProperty.PropertyType)
                {
                    case SkyboxPropertyType.Float:
                        var floatValue = Mathf.LerpUnclamped(
                            fromProperty.FloatValue,
                            toProperty.FloatValue,
                            progress);
                        // The current material value is read back and compared so that an
                        // unchanged property does not count as a change and cause a needless GI
                        // update.
                        if (!Approximately(material.GetFloat(fromProperty.PropertyName), floatValue))
                        {
                            material.SetFloat(fromProperty.PropertyName, floatValue);
                            changed = true;
                        }
                        break;

                    case SkyboxPropertyType.Color:
                        var colorValue = Color.LerpUnclamped(
                            fromProperty.ColorValue,
                            toProperty.ColorValue,
                            progress);
                        if (!Approximately(material.GetColor(fromProperty.PropertyName), colorValue))
                        {
                            material.SetColor(fromProperty.PropertyName, colorValue);
                            changed = true;
                        }
                        break;

                    case SkyboxPropertyType.Vector:
                        var vectorValue = Vector4.LerpUnclamped(
                            fromProperty.VectorValue,
                            toProperty.VectorValue,
                            progress);
                        if (!Approximately(material.GetVector(fromProperty.PropertyName), vectorValue))
                        {
                            material.SetVector(fromProperty.PropertyName, vectorValue);
                            changed = true;
                        }
                        break;
                }
            }

            return changed;
        }

        /// <summary>
        /// Linear search that returns the first match, so for duplicate name and type pairs in the
        /// target list, later entries are ignored. Null entries are skipped.
        /// </summary>
        private static SkyboxPropertyOverride FindMatchingProperty(
            List<SkyboxPropertyOverride> properties,
            SkyboxPropertyOverride target)
        {
            for (var i = 0; i < properties.Count; i++)
            {
                var property = properties[i];
                if (property != null &&
                    property.PropertyName == target.PropertyName &&
                    property.PropertyType == target.PropertyType)
                {
                    return property;
                }
            }

            return null;
        }

        /// <summary>
        /// Per-component tolerance of 0.0001, shared by all three overloads below, for deciding
        /// when a value counts as changed.
        /// </summary>
        private static bool Approximately(float current, float target)
        {
            return Mathf.Abs(current - target) <= 0.0001f;
        }

        private static bool Approximately(Color current, Color target)
        {
            return Mathf.Abs(current.r - target.r) <= 0.0001f &&
                   Mathf.Abs(current.g - target.g) <= 0.0001f &&
                   Mathf.Abs(current.b - target.b) <= 0.0001f &&
                   Mathf.Abs(current.a - target.a) <= 0.0001f;
        }

        private static bool Approximately(Vector4 current, Vector4 target)
        {
            return Mathf.Abs(current.x - target.x) <= 0.0001f &&
                   Mathf.Abs(current.y - target.y) <= 0.0001f &&
                   Mathf.Abs(current.z - target.z) <= 0.0001f &&
                   Mathf.Abs(current.w - target.w) <= 0.0001f;
        }

        /// <summary>
        /// Builds a profile with an ease-in-out transition and two skybox overrides, a tint colour
        /// and an exposure float. Every other field is taken from the arguments.
        /// </summary>
        private static TimeOfDayProfile CreateDefaultProfile(
            int startHour,
            int startMinute,
            float durationMinutes,
            Color sunColor,
            float sunIntensity,
            Color moonColor,
            float moonIntensity,
            Color ambientColor,
            float ambientIntensity,
            Color fogColor,
            float fogDensity,
            float reflectionIntensity,
            Color skyboxTint,
            float skyboxExposure)
        {
            return new TimeOfDayProfile
            {
                transitionStartHour = startHour,
                transitionStartMinute = startMinute,
                transitionDurationMinutes = durationMinutes,
                transitionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f),
                sun = new CelestialLightProfile
                {
                    color = sunColor,
                    intensity = sunIntensity
                },
                moon = new CelestialLightProfile
                {
                    color = moonColor,
                    intensity = moonIntensity
                },
                ambientColor = ambientColor,
                ambientIntensity = ambientIntensity,
                fogColor = fogColor,
                fogDensity = fogDensity,
                reflectionIntensity = reflectionIntensity,
                skyboxProperties = new List<SkyboxPropertyOverride>
                {
                    new()
                    {
                        // These entries only affect the skybox if the runtime material's shader
                        // has properties with these names, because every write first checks
                        // HasProperty.
                        propertyName = "_Tint",
                        propertyType = SkyboxPropertyType.Color,
                        colorValue = skyboxTint
                    },
                    new()
                    {
                        propertyName = "_Exposure",
                        propertyType = SkyboxPropertyType.Float,
                        floatValue = skyboxExposure
                    }
                }
            };
        }

        /// <summary>
        /// Creates or reuses the runtime copy, applies the base overrides and installs the copy as
        /// the active skybox. With no source material it returns early and leaves
        /// RenderSettings.skybox unchanged.
        /// </summary>
        private void ApplySkybox()
        {
            if (skyboxMaterial == null)
                return;

            // The copy is rebuilt only when missing or when the assigned source changed. Repeated
            // calls otherwise keep the same instance, along with any values the profile blend has
            // written into it.
            if (_runtimeSkybox == null || _runtimeSkyboxSource != skyboxMaterial)
            {
                ReleaseRuntimeSkybox();
                _runtimeSkybox = new Material(skyboxMaterial)
                {
                    name = skyboxMaterial.name + " (Runtime)"
                };
                _runtimeSkyboxSource = skyboxMaterial;
            }

            // Base overrides are applied after the copy exists, so they land on the copy. The
            // time-of-day blend that follows in ApplyEnvironmentSettings can then overwrite
            // matching properties.
            for (var i = 0; i < skyboxProperties.Count; i++)
            {
                var property = skyboxProperties[i];
                if (property == null)
                    continue;

                property.ApplyTo(_runtimeSkybox);
            }

            // The copy is installed as the global skybox, so everything rendered with the skybox
            // sees the per-instance edits.
            RenderSettings.skybox = _runtimeSkybox;
        }

        /// <summary>
        /// Restores the shared source as the skybox before destroying the copy, so RenderSettings
        /// is not left pointing at a destroyed material.
        /// </summary>
        private void OnDestroy()
        {
            // Restores only if the copy is still the active skybox, so a skybox set elsewhere in
            // the meantime is kept.
            if (RenderSettings.skybox == _runtimeSkybox && _runtimeSkybox != null)
                RenderSettings.skybox = _runtimeSkyboxSource;

            ReleaseRuntimeSkybox();
        }

        /// <summary>
        /// Destroys the runtime copy and clears both references, so the next ApplySkybox builds a
        /// fresh copy.
        /// </summary>
        private void ReleaseRuntimeSkybox()
        {
            if (_runtimeSkybox != null)
            {
                // Unity allows Destroy only in play mode, so edit-mode cleanup such as previews
                // uses DestroyImmediate instead.
                if (Application.isPlaying)
                    Destroy(_runtimeSkybox);
                else
                    DestroyImmediate(_runtimeSkybox);
            }

            _runtimeSkybox = null;
            _runtimeSkyboxSource = null;
        }
    }
}
