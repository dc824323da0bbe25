/*
 * Drives a first-person CharacterController: each frame Look runs before Move, so movement uses
 * the body yaw just applied. Vertical look pitches only cameraTransform locally, clamped to ±80
 * degrees, while horizontal look yaws the whole body. Joystick Direction is mapped into body
 * space, and yVelocity carries gravity and jumps across frames between Move and Jump.
 */
using UnityEngine;

namespace Solbetor.ExtInput
{
    public class FPS_Controller_Demo : MonoBehaviour
    {
        public CharacterController controller;
        public YuInBaseJoystick joystick;
        public YuInTouchArea touchField;
        public Transform cameraTransform;

        public float speed = 6f;
        public float lookSensitivity = 10f;
        public float gravity = -9.81f;
        public float jumpHeight = 2f;

        float xRotation;
        float yVelocity;

        void Update()
        {
            Look();
            Move();
        }

        void Look()
        {
            // The delta is scaled by Time.deltaTime here, so the turn per unit of Delta shrinks as
            // the frame rate rises.
            float mouseX = touchField.Delta.x * lookSensitivity * Time.deltaTime;
            float mouseY = touchField.Delta.y * lookSensitivity * Time.deltaTime;

            xRotation -= mouseY;
            xRotation = Mathf.Clamp(xRotation, -80f, 80f);

            cameraTransform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);

            transform.Rotate(Vector3.up * mouseX);
        }

        void Move()
        {
            float x = joystick.Direction.x;
            float y = joystick.Direction.y;

            Vector3 move = transform.right * x + transform.forward * y;

            // Resetting to -2 while grounded keeps a small downward push so the controller stays
            // in contact, instead of letting fall speed build up without bound.
            if (controller.isGrounded && yVelocity < 0f)
                yVelocity = -2f;

            yVelocity += gravity * Time.deltaTime;

            Vector3 velocity = move * speed;
            velocity.y = yVelocity;

            controller.Move(velocity * Time.deltaTime);
        }

        public void Jump()
        {
            if (controller.isGrounded)
            {
                // v = sqrt(2·|g|·h): jumpHeight 2 with gravity -9.81 gives about 6.26, which
                // Move's gravity brings to zero after a rise of about 2 units.
                yVelocity = Mathf.Sqrt(jumpHeight * -2f * gravity);
            }
        }
    }
}
