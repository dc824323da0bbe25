/*
 * Drives the input demo scenes by feeding pointer, press, wait and release lines, then checks the
 * transforms and widget values they produce. Each scene opens with the pointer released, and each
 * test presses inside a widget's area before dragging. The cases cover look drags with pitch
 * clamps, stick movement, jumping only from the ground, hold charging and easing back, and the
 * rule that a widget only takes holds that start on it.
 */
using Solbetor.ExtInput;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The 005 demo scenes driven by the pointer's input lines (widget areas: stick 100..400, look from y 400 right of x 960, button 1600..1800 × 100..300).</summary>
    public class InputDemoTests
    {
        /// <summary>Opens the scene with the pointer released and runs the given frames.</summary>
        private static T Open<T>(string scene, int frames) where T : Object
        {
            Run.Host(scene, frames, "release");
            return Object.FindFirstObjectByType<T>();
        }

        /// <summary>
        /// Mathf.DeltaAngle wraps the difference into -180..180, so Euler readings in 0..360
        /// compare equal to negative expectations such as -80.
        /// </summary>
        private static void AssertAngle(float expected, float actual) => Assert.InRange(Mathf.DeltaAngle(expected, actual), -0.1f, 0.1f);

        [Fact]
        public void CameraLookTurnsWithTheDragAndClampsPitch()
        {
            var look = Open<CameraLook>("InputDemo_CameraLook", 1);

            // Dragging 100 px right yaws 10 degrees. The total 1100 px downward drag would pitch
            // -110 but is clamped at -80.
            Run.Lines("press 1200 500", "pointer 1300 600", "pointer 1300 1600");
            AssertAngle(-80f, look.transform.eulerAngles.x);
            AssertAngle(10f, look.transform.eulerAngles.y);

            // Moving back 100 px from the clamped value gives -70, so the clamp acts on the stored
            // angle. After release, pointer moves no longer turn the camera.
            Run.Lines("pointer 1300 1500", "release", "pointer 1500 1500");
            AssertAngle(-70f, look.transform.eulerAngles.x);
            AssertAngle(10f, look.transform.eulerAngles.y);
        }

        [Fact]
        public void JoystickMoverMovesOnXzAtItsSpeed()
        {
            var mover = Open<JoystickMover>("InputDemo_Joystick", 1);

            // The stick holds first toward +x and then toward +z. Each leg ends about 2.5 units
            // along its axis, and y stays 0.
            Run.Lines("press 325 250", "wait 59", "pointer 250 1000", "wait 29", "release", "wait 10");

            Run.Near(new Vector3(2.5f, 0f, 2.5f), mover.transform.position, 0.02f);
        }

        [Fact]
        public void FpsControllerLooksMovesFallsAndJumpsOnlyFromTheGround()
        {
            // Forty frames let the controller land at height 1.
            var fps = Open<FPS_Controller_Demo>("InputDemo_FPS", 40);
            Assert.True(fps.controller.isGrounded);
            Assert.Equal(1f, fps.transform.position.y, 2);

            Run.Lines("press 1200 500", "pointer 1300 530", "release");
            // A 100 px horizontal drag gives 100 × 10 / 60 ≈ 16.7 degrees of body yaw, and the 30
            // px vertical drag gives -5 degrees of camera pitch.
            var yaw = 100f * 10f / 60f;
            AssertAngle(yaw, fps.transform.eulerAngles.y);
            AssertAngle(-5f, fps.cameraTransform.localEulerAngles.x);

            // The stick is held fully forward for 60 frames and moves the body 6 units along its
            // yawed forward direction.
            Run.Lines("press 250 250", "pointer 250 1000", "wait 59", "release");
            var forward = Quaternion.Euler(0f, yaw, 0f) * Vector3.forward;
            Run.Near(new Vector3(0f, 1f, 0f) + forward * 6f, fps.transform.position, 0.05f);

            // The second jump press comes while airborne. The 2.9–3.05 peak, about one jump above
            // the start height of 1, shows that this press added nothing.
            Run.Lines("press 1700 200", "release", "wait 20", "press 1700 200", "release");
            Assert.False(fps.controller.isGrounded);
            var top = 0f;
            for (var i = 0; i < 100; i++)
            {
                EngineLoop.Frame();
                top = Mathf.Max(top, fps.transform.position.y);
            }
            Assert.InRange(top, 2.9f, 3.05f);
            Assert.True(fps.controller.isGrounded);
        }

        [Fact]
        public void TpsControllerTurnsThePivotMovesByTheCameraAndFacesItsMove()
        {
            var tps = Open<TPS_Mobile_Controller>("InputDemo_TPS", 40);

            // A drag of +100 px in x and -100 px in y turns the pivot 20 degrees in yaw and pitch.
            // The further upward drag clamps the pitch at 70.
            Run.Lines("press 1200 500", "pointer 1300 400");
            AssertAngle(20f, tps.cameraPivot.eulerAngles.x);
            AssertAngle(20f, tps.cameraPivot.eulerAngles.y);
            Run.Lines("pointer 1300 -1000", "release");
            AssertAngle(70f, tps.cameraPivot.eulerAngles.x);

            // Movement follows the pivot's 20 degree yaw, the body turns to face its move, and the
            // pivot follows 1.3 units above the body.
            Run.Lines("press 250 250", "pointer 250 1000", "wait 59", "release");
            var forward = Quaternion.Euler(0f, 20f, 0f) * Vector3.forward;
            Run.Near(new Vector3(0f, 1f, 0f) + forward * 6f, tps.transform.position, 0.05f);
            AssertAngle(20f, tps.transform.eulerAngles.y);
            Run.Near(tps.transform.position + Vector3.up * 1.3f, tps.cameraPivot.position, 0.02f);

            Run.Lines("press 1700 200", "release", "wait 10");
            Assert.False(tps.controller.isGrounded);
            Assert.True(tps.transform.position.y > 1.5f);
        }

        [Fact]
        public void HoldButtonChargesToTheMaximumAndEasesBack()
        {
            var demo = Open<HoldButtonDemo>("InputDemo_HoldButton", 1);
            var cube = demo.demoObject;

            // Sixty held frames reach one third of the charge: scale 1 + 3 × 1/3 = 2, with red and
            // blue blended a third and two thirds. The full charge at 240 frames gives scale 4,
            // red, and a spin of 1000/60 degrees per frame.
            Run.Lines("press 1700 200", "wait 59");
            Assert.Equal(2f, cube.localScale.x, 3);
            var colour = cube.GetComponent<Renderer>().material.color;
            Assert.Equal(1f / 3f, colour.r, 3);
            Assert.Equal(2f / 3f, colour.b, 3);

            Run.Frames(180);
            Assert.Equal(4f, cube.localScale.x, 3);
            Assert.Equal(Color.red, cube.GetComponent<Renderer>().material.color);
            var spin = cube.eulerAngles.y;
            Run.Frames(1);
            Assert.Equal(1000f / 60f, Mathf.DeltaAngle(spin, cube.eulerAngles.y), 2);

            Run.Lines("release", "wait 29");
            // After release, the excess over 1 shrinks by 11/12 each frame, so 30 frames leave 1 +
            // 3 × (11/12)^30 ≈ 1.22.
            Assert.Equal(1f + 3f * Mathf.Pow(11f / 12f, 30), cube.localScale.x, 3);
        }

        [Fact]
        public void WidgetsTakeOnlyHoldsThatBeginOnThemAndADeltaIsConsumedOnce()
        {
            var fps = Open<FPS_Controller_Demo>("InputDemo_FPS", 1);

            // A press outside the stick that is dragged into it leaves the stick at zero, and a
            // stick press dragged into the look area adds no look delta.
            Run.Lines("press 50 50", "pointer 250 1000");
            Assert.Equal(Vector2.zero, fps.joystick.Direction);
            Run.Lines("release", "press 250 250", "pointer 1200 500", "pointer 1300 600");
            Assert.Equal(Vector2.zero, fps.touchField.Delta);
            Run.Lines("release", "press 1200 500", "pointer 1300 600");
            // ConsumeDelta returns the 100, 100 drag and clears it, so a second read sees zero.
            Assert.Equal(new Vector2(100f, 100f), fps.touchField.ConsumeDelta());
            Assert.Equal(Vector2.zero, fps.touchField.Delta);
            Run.Lines("release");
        }
    }
}
