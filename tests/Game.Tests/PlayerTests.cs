/*
 * Plays Noname_LetsPlay through key and mouse lines fed to the host and checks what the player
 * context spawns and drives. This covers the player entity at spawn point 0, the camera manager
 * parented under the context, the lever, the crate, the cart, and input blocking. The static
 * properties look the live objects up again on every read, so each one reflects the scene running
 * at that moment. Each test begins a fresh host run through Run.LetsPlay.
 */
using System.Linq;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using AtomicEntities.PlayerContext.Elements;
using Solbetor.ExtCamera;
using Solbetor.ExtInput;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player of Noname_LetsPlay: spawned by its context at spawn point 0, driven by keys and mouse, riding the cart.</summary>
    public class PlayerTests
    {
        private const string Ready = "wait 20";
        private const string Transition = "wait 40"; // past the cart's 0.5 s mount or dismount


        /// <summary>
        /// FindFirstObjectByType skips inactive objects by default, so a context whose object is
        /// disabled is no longer found here.
        /// </summary>
        private static ScenePlayerContext Context => Object.FindFirstObjectByType<ScenePlayerContext>();
        private static Transform Player => Context.GetGameEntity().GetTransform();
        private static Transform Camera => UnityEngine.Camera.main.transform;
        private static YuCaCameraView View => Context.GetCameraManager().CameraView;
        private static IMountable Cart => GameObject.Find("Cart").GetComponent<SceneGameEntity>().GetMountable();

        [Fact]
        public void KeysAndMouseWalkThePlayerToTheLeverAndToTheCrateThatItThrowsAtTheStation()
        {
            // Fifteen frames of D and sixty of W reach the lever, and the E press must produce
            // exactly one lever_switch sound.
            using var log = Run.LetsPlay(Ready, "key D down", "wait 15", "key D up", "key W down", "wait 60", "key W up", "wait 10", "key E down", "key E up");
            Assert.Single(log.Lines, l => l.StartsWith("Audio: lever_switch"));

            // The mouse line leaves the camera at 90° yaw, the walk reaches the crate, and E makes
            // the player's carrier hold the crate's carryable.
            Run.Lines("key W down", "wait 15", "key W up", "mouse 450 0", "key W down", "wait 240", "key W up", "wait 10", "key E down", "key E up", "wait 10");
            Assert.Equal(90f, Camera.eulerAngles.y, 1);
            // The player faces where the camera looks (the follower view).
            Assert.Equal(90f, Player.eulerAngles.y, 0);
            Assert.Same(GameObject.Find("Crate").GetComponent<SceneGameEntity>().GetCarryable(), Context.GetGameEntity().GetCarrier().CarriedItem);

            // The filter keeps only the crate-hit and station lines, which must show the hit
            // before the station reports empty.
            Run.Lines("mouse 100 0", "mouse right down", "wait 100", "mouse left down", "mouse left up", "mouse right up", "wait 60");
            Assert.Equal(new[] { "Crate hits Station", "Station is empty" }, log.Lines.Where(l => l.StartsWith("Crate hits S") || l.StartsWith("Station is")));
        }

        [Fact]
        public void ThePlayerAndItsCameraSpawnAtSpawnPointZeroAndTheCameraTurnsWithThePlatform()
        {
            Run.LetsPlay(Ready);
            Run.Near(new Vector3(0f, 0f, -4f), Player.position);
            Assert.Equal("Player", Player.tag);
            var manager = Context.GetCameraManager();
            Assert.Same(Context.transform, manager.transform.parent);
            Assert.NotNull(manager.GetComponent<MotorCameraBinding>());
            // The camera follows the motor's body: 1.6 m up, 4 m behind, pitched 15°.
            Run.Near(Vector3.up * 1.6f - Quaternion.Euler(15f, 0f, 0f) * Vector3.forward * 4f, Camera.position - Player.position);

            // Standing on the cart (a kinematic body) binds the camera's rotation to it.
            var cart = GameObject.Find("Cart").GetComponent<Rigidbody>();
            // Teleporting the motor to y 0.8 at the cart puts the player on it; turning the cart's
            // body 90° then brings the camera to 90° yaw within 5 frames.
            Context.GetGameEntity().GetHumanMotor().Motor.SetTransformPositionAndRotation(new Vector3(0f, 0.8f, -2f), Quaternion.identity);
            Run.Frames(5);
            cart.rotation = Quaternion.Euler(0f, 90f, 0f);
            Run.Frames(5);
            Assert.Equal(90f, Camera.eulerAngles.y, 1);
        }

        [Fact]
        public void InteractMountsTheSelectedCartAndDismountsFromIt()
        {
            // E stays held for 42 frames, past the whole mount.
            using var log = Run.LetsPlay(Ready, "key E down", Transition, "key E up");
            Assert.Equal(YuCaCameraView.MountedFollower, View);
            Assert.Same(Context.GetGameEntity(), Cart.Occupant);
            Run.Near(new Vector3(0f, 0.8f, -2.4f), Player.position);
            // The ride blocks the player's input, not the camera's.
            var yaw = Camera.eulerAngles.y;
            Run.Lines("mouse 450 0");
            Assert.NotEqual(yaw, Camera.eulerAngles.y, 1);

            // Dismounting also spans 41 frames; the log then holds one begin/complete pair per
            // transition.
            Run.Lines("key E down", "wait 39", "key E up");
            Assert.Equal(YuCaCameraView.Follower, View);
            Assert.Null(Cart.Occupant);
            Run.Near(new Vector3(1.2f, 0f, -2f), Player.position);
            Assert.Equal(new[] { "ProcessBegin", "ProcessComplete", "ProcessBegin", "ProcessComplete" }, log.Lines.Where(l => l.StartsWith("Process")));
        }

        [Fact]
        public void AMountCancelledFromOutsideFreesInputAndTheCart()
        {
            // Releasing E after 12 frames leaves the mount unfinished; the log is disposed at once
            // because nothing here reads it.
            Run.LetsPlay(Ready, "key E down", "wait 10", "key E up").Dispose();
            // Clearing the flag from outside must free input and the cart, so W then moves the
            // player forward from z -4 with no occupant.
            Cart.IsTransitioning = false;
            Run.Lines("wait 40", "key W down", "wait 10", "key W up");
            Assert.Null(Cart.Occupant);
            Assert.True(Player.position.z > -4f);

            Run.Lines("key S down", "wait 10", "key S up", "key E down", Transition, "key E up");
            Assert.Same(Context.GetGameEntity(), Cart.Occupant);
        }

        [Fact]
        public void InputIsBlockedWhileMountedAndInTheUiMap()
        {
            Run.LetsPlay(Ready, "key E down", Transition, "key E up", "key W down", "wait 30", "key W up");
            Run.Near(new Vector3(0f, 0.8f, -2.4f), Player.position);

            // Disabling the context ends the ride: the cart is free and the camera follows again.
            var context = Context;
            // The context was read into a local first, since once disabled the Context property no
            // longer finds it.
            context.gameObject.SetActive(false);
            Assert.Null(Cart.Occupant);
            Assert.Equal(YuCaCameraView.Follower, context.GetCameraManager().CameraView);

            // A fresh run spawns the player again, and with the UI map active 30 frames of W leave
            // it at z -4.
            Run.LetsPlay(Ready);
            YuInInput.PlayerDefault.SwitchMapToUI();
            try
            {
                Run.Lines("key W down", "wait 29");
                Assert.Equal(-4f, Player.position.z, 2);
            }
            finally
            {
                // The player map is restored and W released even if the assert fails, since the
                // input state is static and would leak into later tests.
                YuInInput.PlayerDefault.SwitchMapToPlayer();
                EngineLoop.Input("key W up");
            }
        }
    }
}
