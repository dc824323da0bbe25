/*
 * Keeps a game clock as minutes since midnight. In dynamic mode it advances the clock each frame
 * from real elapsed time, speed and direction; in static mode or while paused it holds the time.
 * Every frame it places the sun and moon on elliptical arcs from the current minute. When the time
 * changes, and also on enable and on SetTime, it raises TimeChanged and sends the clock-hand
 * angles to the inspector events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
namespace Modules.Env {
    public sealed class EnvTimeController : MonoBehaviour {
        [Header("Game time")]
        [SerializeField, Tooltip("Режим игрового времени: динамический таймер или фиксированное значение.")]
        private EnvTimeMode mode;
        [SerializeField, Tooltip("Сколько реальных минут длится один игровой день."), Min(0.01f)]
        private float fullDayDurationMinutes = 20f;
        [SerializeField, Tooltip("Начальный час игрового времени."), Range(0, 23)]
        private int initialHour;
        [SerializeField, Tooltip("Начальная минута игрового времени."), Range(0, 59)]
        private int initialMinute;
        [SerializeField, Tooltip("Множитель скорости игрового времени."), Min(0f)]
        private float timeSpeed = 1f;
        [SerializeField, Tooltip("Направление движения игрового времени.")]
        private EnvTimeDirection _direction;
        [SerializeField, Tooltip("Останавливает игровое время и переходы окружения.")]
        private bool isPaused;
        [Header("Clock hand events")]
        [SerializeField, Tooltip("Угол часовой стрелки в градусах по часовой стрелке от 12.")]
        private UnityEvent<float> onHour = new UnityEvent<float>();
        [SerializeField, Tooltip("Угол минутной стрелки в градусах по часовой стрелке от 12.")]
        private UnityEvent<float> onMinute = new UnityEvent<float>();
        [Header("Sun arc")]
        [SerializeField, Tooltip("Объект-визуал солнца, перемещаемый по дуге.")]
        private Transform sun;
        [SerializeField, Tooltip("Мировой центр дуги солнца.")]
        private Vector3 sunArcCenter;
        [SerializeField, Min(0f)]
        private float sunHorizontalRadius = 20f;
        [SerializeField, Min(0f)]
        private float sunVerticalRadius = 10f;
        [Header("Moon arc")]
        [SerializeField, Tooltip("Объект-визуал луны, перемещаемый по дуге.")]
        private Transform moon;
        [SerializeField, Tooltip("Мировой центр дуги луны.")]
        private Vector3 moonArcCenter;
        [SerializeField, Min(0f)]
        private float moonHorizontalRadius = 20f;
        [SerializeField, Min(0f)]
        private float moonVerticalRadius = 10f;
        [SerializeField, Range(0f, 360f)]
        private float moonPhaseOffsetDegrees = 180f;
        /// <summary>
        /// Current time in minutes since midnight, kept in [0, 1440) by the wrap in Update; it
        /// holds fractional minutes between whole ones.
        /// </summary>
        private double _minutesOfDay;
        public int Hour => (int)(_minutesOfDay / 60d);
        public int Minute => (int)(_minutesOfDay % 60d);
        public double MinutesOfDay => _minutesOfDay;
        public bool IsPaused { get { return isPaused; } set { isPaused = value; } }
        public Transform Sun => sun;
        public Transform Moon => moon;
        public Vector3 SunArcCenter => sunArcCenter;
        public Vector3 MoonArcCenter => moonArcCenter;
        public event Action<double> TimeChanged;
        private void OnEnable() {
            // Resets to the inspector start time on every enable, so disabling and re-enabling
            // drops any elapsed time; for example 6:30 gives 390.
            _minutesOfDay = (initialHour * 60d + initialMinute) % 1440d;
            UpdateCelestialPositions();
            TimeChanged?.Invoke(_minutesOfDay);
            PublishClockHandAngles();
        }
        private void Update() {
            double previousMinutes = _minutesOfDay;
            if (mode == EnvTimeMode.Dynamic && !isPaused && fullDayDurationMinutes > 0f && timeSpeed > 0f) {
                // Converts real seconds to game minutes: a day lasting fullDayDurationMinutes real
                // minutes covers 1440 game minutes, so a 20-minute day at speed 1 gives 1440 /
                // 1200 = 1.2 game minutes per real second.
                double minutesDelta = Time.deltaTime * 1440.0 / ((double)fullDayDurationMinutes * 60d) * timeSpeed;
                _minutesOfDay += _direction == EnvTimeDirection.Backward ? -minutesDelta : minutesDelta;
                // C# % keeps the sign of the dividend, so stepping backward past midnight leaves a
                // negative remainder; the next step shifts it into range, turning -0.5 into
                // 1439.5.
                _minutesOfDay %= 1440d;
                if (_minutesOfDay < 0d) {
                    _minutesOfDay += 1440d;
                }
            }
            // Positions are refreshed every frame even when time has not moved, so edits to the
            // arc centers or radii show at once.
            UpdateCelestialPositions();
            // Listeners are notified only when the time actually moved, so static mode or a paused
            // clock raises nothing after the enable-time call.
            if (_minutesOfDay != previousMinutes) {
                TimeChanged?.Invoke(_minutesOfDay);
                PublishClockHandAngles();
            }
        }
        public void Pause() {
            isPaused = true;
        }
        public void Resume() {
            isPaused = false;
        }
        /// <summary>
        /// Out-of-range input is clamped, not wrapped: hour 25 becomes 23 and minute -5 becomes 0.
        /// This works in either mode and leaves the pause state unchanged.
        /// </summary>
        public void SetTime(int hour, int minute) {
            int clampedHour = Mathf.Clamp(hour, 0, 23);
            int clampedMinute = Mathf.Clamp(minute, 0, 59);
            _minutesOfDay = clampedHour * 60d + clampedMinute;
            UpdateCelestialPositions();
            TimeChanged?.Invoke(_minutesOfDay);
            PublishClockHandAngles();
        }
        private void PublishClockHandAngles() {
            // Negative angles turn a Z rotation clockwise. The hour hand makes one turn per 720
            // minutes and the minute hand one per 60, and neither value is wrapped, so at 15:00
            // (900) the angles are -450 and -5400.
            float hourAngle = (float)(-(_minutesOfDay / 720d) * 360d);
            float minuteAngle = (float)(-(_minutesOfDay / 60d) * 360d);
            onHour?.Invoke(hourAngle);
            onMinute?.Invoke(minuteAngle);
        }
        private void UpdateCelestialPositions() {
            // One day maps to one full turn starting at -90 degrees. Midnight puts the sun at the
            // bottom of the arc, 6:00 (0 degrees) at its right end, and noon at the top.
            float sunAngle = (float)(_minutesOfDay / 1440d * 360d) - 90f;
            UpdatePosition(sun, sunArcCenter, sunHorizontalRadius, sunVerticalRadius, sunAngle);
            // The moon uses the sun's angle shifted by the offset; the default of 180 keeps it
            // opposite the sun.
            UpdatePosition(moon, moonArcCenter, moonHorizontalRadius, moonVerticalRadius, sunAngle + moonPhaseOffsetDegrees);
        }
        private static void UpdatePosition(Transform target, Vector3 center, float horizontalRadius, float verticalRadius, float angleDegrees) {
            if (target == null) {
                return;
            }
            // Traces an ellipse in the world XY plane around the center; the Z offset is always
            // zero.
            float angleRadians = angleDegrees * Mathf.Deg2Rad;
            target.position = center + new Vector3(Mathf.Cos(angleRadians) * horizontalRadius, Mathf.Sin(angleRadians) * verticalRadius, 0f);
        }
    }
    public enum EnvTimeMode { Dynamic, Static }
    public enum EnvTimeDirection { Forward, Backward }
}
