/*
 * Adds touchField.Delta to yaw and pitch every frame and rebuilds the object's absolute rotation
 * from them, with roll held at zero.
 */
using UnityEngine;

namespace Solbetor.ExtInput
{
    public class CameraLook : MonoBehaviour
    {
        public YuInTouchArea touchField;

        public float sensitivity = 0.1f;

        float yaw;
        float pitch;

        void Update()
        {
            Vector2 delta = touchField.Delta;

            yaw += delta.x * sensitivity;
            // Subtracting means a positive delta.y lowers pitch, which in Unity's Euler convention
            // tilts the view upward.
            pitch -= delta.y * sensitivity;

            pitch = Mathf.Clamp(pitch, -80f, 80f);

            transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        }
    }
}
