/*
 * Moves the object across the world XZ plane by joystick Direction times speed per second,
 * ignoring its own rotation.
 */
using UnityEngine;

namespace Solbetor.ExtInput
{
    public class JoystickMover : MonoBehaviour
    {
        public YuInBaseJoystick joystick;
        public float speed = 5f;

        void Update()
        {
            Vector2 input = joystick.Direction;

            Vector3 move = new Vector3(input.x, 0, input.y);

            transform.position += move * speed * Time.deltaTime;
        }
    }
}
