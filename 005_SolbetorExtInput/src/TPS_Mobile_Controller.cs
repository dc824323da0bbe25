/*
 * Runs a third-person mobile character in the fixed order Look, Move, FollowCamera each frame.
 * Look turns the touch area's delta into clamped yaw and pitch on cameraPivot. Move then steers
 * the CharacterController relative to that pivot and turns the body toward the direction of
 * travel. FollowCamera afterwards places the pivot above the character's new position. yVelocity
 * is shared by Move and Jump.
 */
using UnityEngine;

namespace Solbetor.ExtInput
{
    public class TPS_Mobile_Controller : MonoBehaviour
    {
        public CharacterController controller;

        public YuInBaseJoystick joystick;
        public YuInTouchArea touchField;

        public Transform cameraPivot;
        public Transform cameraTransform;

        public float speed = 6f;
        public float rotationSpeed = 12f;
        public float gravity = -9.81f;
        public float jumpHeight = 2f;

        public float lookSensitivity = 0.2f;
        public float minLookAngle = -40f;
        public float maxLookAngle = 70f;

        float yVelocity;
        float cameraYaw;
        float cameraPitch;

        void Update()
        {
            Look();
            Move();
            FollowCamera();
        }

        void Look()
        {
            Vector2 delta = touchField.ConsumeDelta();

            // Deltas are not scaled by frame time here, so lookSensitivity is in degrees per unit
            // of delta.
            cameraYaw += delta.x * lookSensitivity;
            cameraPitch -= delta.y * lookSensitivity;

            cameraPitch = Mathf.Clamp(
                cameraPitch,
                minLookAngle,
                maxLookAngle
            );

            cameraPivot.rotation =
                Quaternion.Euler(cameraPitch, cameraYaw, 0);
        }

        void Move()
        {
            float x = joystick.Direction.x;
            float z = joystick.Direction.y;

            Vector3 move =
                cameraPivot.forward * z +
                cameraPivot.right * x;

            // Dropping y removes the pivot's pitch so looking down does not slow walking.
            // Normalizing makes any non-zero stick tilt full speed, so the 0.1 test below only
            // rules out zero.
            move.y = 0;
            move = move.normalized;

            // 캐릭터 회전
            if (move.magnitude > 0.1f)
            {
                Quaternion targetRot =
                    Quaternion.LookRotation(move);

                // Slerp by rotationSpeed·dt, about 12·0.0167 ≈ 0.2 at 60 fps, closes roughly a
                // fifth of the remaining angle each frame.
                transform.rotation =
                    Quaternion.Slerp(
                        transform.rotation,
                        targetRot,
                        rotationSpeed * Time.deltaTime
                    );
            }

            // 중력
            if (controller.isGrounded && yVelocity < 0)
            {
                // The small downward value keeps the controller pressed to the ground between
                // frames.
                yVelocity = -2f;
            }

            yVelocity += gravity * Time.deltaTime;

            Vector3 velocity =
                move * speed;

            velocity.y = yVelocity;

            controller.Move(
                velocity * Time.deltaTime
            );
        }

        public void Jump()
        {
            if (controller.isGrounded)
            {
                // Solves for the launch speed that reaches jumpHeight under gravity; it only
                // applies while grounded.
                yVelocity =
                    Mathf.Sqrt(
                        jumpHeight *
                        -2f *
                        gravity
                    );
            }
        }

        void FollowCamera()
        {
            // Running after Move keeps the pivot 1.3 units above where the character ended this
            // frame.
            cameraPivot.position =
                transform.position +
                Vector3.up * 1.3f;
        }
    }
}
