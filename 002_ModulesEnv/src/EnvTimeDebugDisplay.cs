/*
 * Shows the time of an assigned EnvTimeController as an HH:mm label using immediate-mode GUI, and
 * draws nothing when no controller is set. The label style is built lazily on the first OnGUI
 * after each enable.
 */
using UnityEngine;
namespace Modules.Env {
    public sealed class EnvTimeDebugDisplay : MonoBehaviour {
        [Header("Time display")]
        [SerializeField, Tooltip("Контроллер, время которого выводится на экран.")]
        private EnvTimeController timeController;
        [SerializeField, Tooltip("Позиция подписи в пикселях от левого верхнего угла.")]
        private Vector2 screenPosition = new Vector2(20f, 20f);
        [SerializeField, Tooltip("Размер шрифта подписи."), Min(1)]
        private int fontSize = 28;
        [SerializeField]
        private Color textColor = Color.white;
        /// <summary>
        /// Built inside OnGUI because GUI.skin is only usable there. Clearing it on enable and
        /// disable means fontSize or textColor edits apply after a re-enable.
        /// </summary>
        private GUIStyle _style;
        private void OnEnable() {
            _style = null;
        }
        private void OnDisable() {
            _style = null;
        }
        private void OnGUI() {
            if (timeController == null) {
                return;
            }
            if (_style == null) {
                _style = new GUIStyle(GUI.skin.label) {
                    fontSize = Mathf.Max(1, fontSize),
                    normal = { textColor = textColor }
                };
            }
            // Hour and Minute truncate fractional minutes, so 390.9 shows as 06:30.
            string label = timeController.Hour.ToString("00") + ":" + timeController.Minute.ToString("00");
            // The label area is a fixed 120 by 45 pixels, so a large fontSize may clip the text.
            GUI.Label(new Rect(screenPosition.x, screenPosition.y, 120f, 45f), label, _style);
        }
    }
}
