/*
 * Drives the Noname_LetsPlay scene with scripts of wait, pickup, charge, throw, turn and hold
 * lines, then inspects the Porter's carrier, the Crate's transform and rigidbody, and the
 * Station's transfer component, each looked up by name. Run.Lines and Run.Frames continue the run
 * that Run.LetsPlay started, so each test builds on the state its own script left. Captured log
 * lines give the order of events such as hits and station changes.
 */
using System.Linq;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The porter of Noname_LetsPlay carries, charges and throws its crate, and works the transfer station.</summary>
    public class CarryingTests
    {
        private const string Hold = "wait 40"; // past the crate's 0.5 s block after a pickup

        /// <summary>
        /// These properties search the scene on every access, so they follow the current run. The
        /// casts expect the entity's carrier and transfer to be these concrete types.
        /// </summary>
        private static Carrier Carrier => (Carrier)GameObject.Find("Porter").GetComponent<SceneGameEntity>().GetCarrier();
        private static Transform Crate => GameObject.Find("Crate").transform;
        private static Rigidbody CrateBody => Crate.GetComponent<Rigidbody>();
        private static CarryableTransfer Station => (CarryableTransfer)GameObject.Find("Station").GetComponent<SceneGameEntity>().GetCarryableTransfer();

        [Fact]
        public void PickupPutsTheCrateOnTheHoldPointAndDropLetsItFallToTheFloor()
        {
            using var log = Run.LetsPlay("wait 20", "pickup", "wait 2");
            Assert.Contains("Porter picks up the crate", log.Lines);
            Assert.Equal("HoldPoint", Crate.parent.name);
            Assert.True(CrateBody.isKinematic);
            // The crate sits exactly at the hold point's world position, and the kinematic flag
            // keeps physics from moving it.
            Assert.Equal(new Vector3(20f, 1.2f, 0.8f), Crate.position);

            // The 2 frames waited after the pickup plus wait 38 make 40, the same as Hold. The
            // drop therefore comes after the crate's pickup block has ended.
            Run.Lines("wait 38", "drop", "wait 60");
            Assert.False(Carrier.IsCarried);
            Assert.Null(Crate.parent);
            Assert.False(CrateBody.isKinematic);
            Assert.Equal("Crate hits CarryingFloor", log.Lines.Last(l => l.StartsWith("Crate")));
            // y of 0.2 is the crate at rest on the floor, and z still at 0.8 shows it fell
            // straight down.
            Assert.Equal(0.2f, Crate.position.y, 2);
            Assert.Equal(0.8f, Crate.position.z, 2);
        }

        [Fact]
        public void HoldingAimChargesTheThrowOverItsDurationAndTheThrownCrateFliesUnderGravity()
        {
            // After wait 44 the charge is about half, with a force of 3. Another wait 56 makes 100
            // frames of charging, and the throw then logs force 4.0.
            using var log = Run.LetsPlay("wait 20", "pickup", Hold, "charge", "wait 44");
            Assert.True(Carrier.IsThrowCharging);
            Assert.Equal(0.5f, Carrier.ThrowChargeNormalized, 1);
            Assert.Equal(3f, Carrier.CurrentThrowForce, 1);

            Run.Lines("wait 56", "throw");
            var body = CrateBody;
            var start = body.linearVelocity;
            var steps = 0;
            // Counting the fixed steps keeps the expected vertical velocity exact however many
            // physics steps the 12 frames hold: start.y - 9.81 × steps × fixedDeltaTime.
            void Step() => steps++;
            EngineLoop.AfterFixedUpdate += Step;
            Run.Frames(12);
            EngineLoop.AfterFixedUpdate -= Step;

            Assert.Contains("Porter throws with force 4.0", log.Lines);
            Assert.False(Carrier.IsCarried);
            // The forward speed holds at 4 × cos 30°, about 3.464. Gravity changes only y, so z
            // keeps the launch value.
            Assert.Equal(4f * Mathf.Cos(30f * Mathf.Deg2Rad), body.linearVelocity.z, 3);
            Assert.Equal(start.y - 9.81f * steps * Time.fixedDeltaTime, body.linearVelocity.y, 3);
            Run.Frames(40);
            Assert.Equal("Crate hits CarryingFloor", log.Lines.Last(l => l.StartsWith("Crate")));
            Assert.InRange(Crate.position.z, 2.5f, 3.5f);
        }

        [Fact]
        public void PreviewShowsWhereTheChargedThrowLandsAndTheThrownCrateDisarmsTheStation()
        {
            // turn 90 faces the porter toward the Station, so the full charge after 100 frames
            // previews a landing at x 22.5.
            using var log = Run.LetsPlay("wait 20", "pickup", Hold, "turn 90", "charge", "wait 100");
            var line = GameObject.Find("Trajectory").GetComponent<LineRenderer>();
            var marker = GameObject.Find("TrajectoryHit");
            Assert.True(line.enabled);
            // The line's last point and the hit marker share one position, so the preview ends
            // where the marker stands.
            Assert.Equal(marker.transform.position, line.GetPosition(line.positionCount - 1));
            Assert.Equal(22.5f, marker.transform.position.x, 2);
            Assert.True(marker.transform.forward.x < 0f);

            Run.Lines("throw", "wait 1");
            Assert.False(line.enabled);
            // One frame after the throw plus 39 more gives the crate 40 frames to reach the
            // Station.
            Run.Frames(39);
            Assert.Contains("Crate hits Station", log.Lines);
            Assert.False(Station.IsActive);
            Assert.Equal("Station is empty", log.Lines.Last(l => l.StartsWith("Station")));
        }

        [Fact]
        public void StationGivesItsCargoToTheHeadAndTakesItBack()
        {
            using var log = Run.LetsPlay("turn 90", "wait 20", "hold", "wait 35", "unhold", "wait 2", "hold", "wait 305");

            // The filter keeps every log line that mentions Station, in order. The cargo goes from
            // the Station to the porter and then back to the Station.
            Assert.Equal(new[] { "Station holds its cargo", "Station is empty", "Porter takes the cargo from Station", "Station holds its cargo", "Porter puts the cargo into Station" },
                log.Lines.Where(l => l.Contains("Station")));
            Assert.True(Station.IsActive);
            // The head's visual holder is hidden once the cargo is back in the Station.
            Assert.False(GameObject.Find("Porter").transform.Find("Head").GetComponent<Solbetor.Core.YuCoVisualHolderMono>().IsShownHolder);
        }

        [Fact]
        public void CarrierKeepsTheCrateWhileBlockedAndLetsGoOnTeardown()
        {
            // The drop comes 5 frames after the pickup, inside the crate's block, so the crate
            // stays carried.
            using var log = Run.LetsPlay("wait 20", "pickup", "wait 5", "drop", "wait 2");
            var carrier = Carrier;
            var crate = Crate;
            Assert.True(carrier.IsCarried);
            // A selection trigger on the crate, hidden while it is carried.
            var trigger = new GameObject("CrateTrigger").AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.transform.SetParent(crate, false);
            var selectable = (Selectable)crate.GetComponent<SceneGameEntity>().GetSelectable();
            // Set returns the selectable, so the trigger is installed and then hidden, as it is
            // while the crate is carried.
            selectable.Set("_triggerCollider", trigger).TriggerEnabled = false;

            // Deactivating the Porter tears the carrier down. It must let go of the crate, give it
            // back its physics, let it fall to 0.2 and show its trigger again.
            GameObject.Find("Porter").SetActive(false);
            Run.Frames(40);
            Assert.False(carrier.IsCarried);
            Assert.Null(crate.parent);
            Assert.False(crate.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(0.2f, crate.position.y, 2);
            Assert.True(selectable.TriggerEnabled);
            Assert.Equal("Porter lets go of the crate", log.Lines.Last(l => l.StartsWith("Porter")));
        }

        [Fact]
        public void StationRefusesASecondCargoAndAnUndamageableHit()
        {
            using (var log = Run.LetsPlay("turn 90", "wait 20", "hold", "wait 35", "unhold", "wait 2"))
            {
                // The Station is filled again while the porter holds its cargo. The second hold
                // then takes nothing, so only one take is logged.
                Station.Activate();
                Run.Lines("hold", "wait 59");
                Assert.Single(log.Lines, l => l.StartsWith("Porter takes"));
                Assert.True(Station.IsActive);
            }

            using (var log = Run.LetsPlay("wait 20", "pickup", Hold, "turn 90", "charge", "wait 60"))
            {
                // Without the damageable tag the hit is still logged, but the Station stays
                // active.
                GameObject.Find("Station").GetComponent<SceneGameEntity>().DelDamageableTag();
                // The 60 waited frames plus these 40 make the same 100 frames of charge that
                // disarmed the Station in the preview test.
                Run.Frames(40);
                Run.Lines("throw", "wait 39");
                Assert.Contains("Crate hits Station", log.Lines);
                Assert.True(Station.IsActive);
            }
        }

        [Fact]
        public void CalculatedThrowForceLandsOnItsTargetAndRefusesTheUnreachable()
        {
            // Only the scene state is needed here, so the log capture is disposed at once.
            Run.LetsPlay("wait 20", "pickup", Hold).Dispose();
            var carrier = Carrier;
            // A point 5 m up is out of reach and returns false. The floor point at z 3 yields a
            // force.
            Assert.False(carrier.TryCalculateThrowForce(new Vector3(20f, 5f, 1.5f), out _));
            Assert.True(carrier.TryCalculateThrowForce(new Vector3(20f, 0.2f, 3f), out var force));

            var landed = Vector3.zero;
            // Records the crate's position at its first collision only; landed stays zero until
            // then.
            Crate.GetComponent<Solbetor.Core.YuCoCollisionDispatcher>().OnEnter += _ => landed = landed == Vector3.zero ? Crate.position : landed;
            carrier.ThrowForward(force);
            Run.Frames(60);
            // The computed force lands the crate near z 3, within 2.85 to 3.1.
            Assert.InRange(landed.z, 2.85f, 3.1f);
        }
    }
}
