/*
 * Drives the human of Noname_LetsPlay through the host's frame loop and checks its kinematic
 * motor. The checks cover falling and landing, walking by intent, jumping only from ground, the
 * stun gate, the landing and running particles, walls, ledges, riding an attachable platform, and
 * gravity held by a manager. Each test starts the scene, then alternates input lines or frame
 * counts with asserts on the transform, the motor's grounding status and the captured log. All
 * tests share one static engine world.
 */
using System.Linq;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.Kinematic.Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MotorTests
    {
        /// <summary>Opens Noname_LetsPlay and lets its human fall onto its floor.</summary>
        private static (GameObject human, YuKiMotor motor) Landed(params string[] input)
        {
            Run.Host("Noname_LetsPlay", 70, input);
            var human = GameObject.Find("Human");
            return (human, human.GetComponent<SceneGameEntity>().GetHumanMotor().Motor);
        }

        [Fact]
        public void HumanMotorInstaller_FallsLandsMovesByIntentAndJumpsOnlyFromGround()
        {
            using var log = new LogCapture();
            // Only 6 frames run, so the jump line arrives while the human is still falling.
            Run.Host("Noname_LetsPlay", 6, "jump");
            var human = GameObject.Find("Human");
            var motor = human.GetComponent<SceneGameEntity>().GetHumanMotor().Motor;
            // The press came in the air: it is dropped, the human keeps falling.
            Assert.True(human.transform.position.y < 1.5f && motor.BaseVelocity.y < 0f);

            // The single log entry shows the landing is reported once, not on every grounded
            // frame.
            Run.Frames(60);
            Assert.Equal(0f, human.transform.position.y, 2);
            Assert.True(motor.GroundingStatus.IsStableOnGround);
            Assert.Equal("MotorFloor", motor.GroundingStatus.GroundCollider.name);
            Assert.Single(log.Lines, "Human landed");

            // The walk line takes one frame and the wait adds 29, so the intent acts for 30
            // frames; the human moves along +x and turns to face it.
            Run.Lines("walk 1 0", "wait 29");
            Assert.True(human.transform.position.x > -19f);
            Assert.Equal(0f, human.transform.position.y, 2);
            Assert.True(human.transform.forward.x > 0.9f);

            // Clearing the intent first shows that a jump from the ground alone lifts the body
            // above 0.5 within 10 frames.
            Run.Lines("walk 0 0", "jump", "wait 8");
            Assert.True(human.transform.position.y > 0.5f);
            Run.Frames(60);
            Assert.Equal(0f, human.transform.position.y, 2);
            Assert.Equal(2, log.Lines.Count(l => l == "Human landed"));
        }

        [Fact]
        public void StunGate_StunnedHumanNeitherMovesNorJumpsUntilRecovered()
        {
            var (human, motor) = Landed();
            var start = human.transform.position;

            // The four lines take 30 frames, and the position must stay exactly where it started
            // throughout.
            Run.Lines("stun", "walk 1 0", "jump", "wait 27");
            Assert.Equal(start, human.transform.position);

            // The kept intent moves the human once it recovers.
            Run.Lines("stun", "wait 29");
            Assert.True(human.transform.position.x > start.x + 1f);
        }

        [Fact]
        public void PoofViews_LandingBurstsAndRunningDustFollowsGroundMoving()
        {
            using var log = new LogCapture();
            var (human, _) = Landed();
            var running = human.transform.Find("RunDust").GetComponent<ParticleSystem>();
            var landed = human.transform.Find("LandPoof").GetComponent<ParticleSystem>();
            // The LandPoof play entry must directly follow the landing entry in the log.
            Assert.Equal(log.Lines.IndexOf("Human landed") + 1, log.Lines.IndexOf("Particles: LandPoof play"));
            Assert.True(landed.isPlaying);
            Assert.False(running.isPlaying);

            Run.Lines("walk 0 1", "wait 9");
            Assert.True(running.isPlaying);

            // A jump leaves the ground: the running dust stops, and the next landing bursts again.
            Run.Lines("jump", "wait 4");
            Assert.False(running.isPlaying);
            Run.Frames(60);
            Assert.Equal(2, log.Lines.Count(l => l == "Particles: LandPoof play"));
        }

        [Fact]
        public void Motor_WallStopsTheCapsuleAndALedgeDropsIt()
        {
            var (human, motor) = Landed();
            // The wall's near face is at x -17.5 (centre -17, half width 0.5), so the asserted
            // range stops the capsule centre about half a unit short of it while the intent keeps
            // pushing for 60 frames.
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(-17f, 1f, 0f);
            wall.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 10f);

            Run.Lines("walk 1 0", "wait 59");
            Assert.InRange(human.transform.position.x, -18.1f, -17.99f);
            Assert.True(motor.GroundingStatus.IsStableOnGround);

            // Past the floor's edge at x 25 there is no stable ground within snapping reach.
            Object.DestroyImmediate(wall);
            Run.Frames(90);
            Assert.False(motor.GroundingStatus.IsStableOnGround);
            Assert.True(human.transform.position.y < -1f);
        }

        /// <summary>
        /// Has no members; it only gives the platform the IYuKiAttachableRigidbody interface, which
        /// the attach check looks up on the motor's attached body.
        /// </summary>
        private sealed class Platform : MonoBehaviour, IYuKiAttachableRigidbody
        {
        }

        [Fact]
        public void Motor_RidesItsPlatformAndFallsByTheGravityThatHoldsIt()
        {
            var (human, motor) = Landed();
            var humanMotor = human.GetComponent<SceneGameEntity>().GetHumanMotor();
            var platform = new GameObject("Platform");
            // The box is 1 high and centred at y -0.5, so its top is at height 0, and being
            // kinematic it moves only where the test puts it.
            platform.transform.position = new Vector3(-30f, -0.5f, 0f);
            platform.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
            var body = platform.AddComponent<Rigidbody>();
            body.isKinematic = true;
            platform.AddComponent<Platform>();
            Rigidbody attached = null, detached = null;
            // Each handler keeps the last body its event reported, for comparison with the
            // platform's body.
            motor.OnAttachedRigidbody += b => attached = b;
            motor.OnDetachedRigidbody += b => detached = b;

            // The mount's two-argument form: teleported above the platform, it lands and attaches.
            motor.SetTransformPositionAndRotation(new Vector3(-30f, 0.5f, 0f), Quaternion.identity);
            Run.Frames(30);
            Assert.Same(body, attached);
            Assert.True(motor.AttachedRigidbody.TryGetComponent<IYuKiAttachableRigidbody>(out _));
            platform.transform.position += new Vector3(1f, 0f, 0f);
            Run.Frames(3);
            Assert.Equal(-29f, human.transform.position.x, 3);

            // A gravity manager without gravity holds the ungrounded human where it is; another
            // manager's release does not take it back.
            var manager = platform.AddComponent<YuKiGravityManager>();
            manager.ControlGravity(humanMotor);
            new GameObject("Other").AddComponent<YuKiGravityManager>().UnControlGravity(humanMotor);
            // With the manager holding gravity, the upward velocity and forced ungrounding lift
            // the human off the platform, and its height keeps rising between the two 30-frame
            // checks.
            motor.BaseVelocity = Vector3.up;
            motor.ForceUnGround();
            Run.Frames(30);
            Assert.Same(body, detached);
            var floating = human.transform.position.y;
            Run.Frames(30);
            Assert.True(floating > 0.1f && human.transform.position.y > floating);

            // Only the manager that took control releases it, after which the human falls back to
            // height 0.
            manager.UnControlGravity(humanMotor);
            Run.Frames(90);
            Assert.Equal(0f, human.transform.position.y, 2);
        }
    }
}
