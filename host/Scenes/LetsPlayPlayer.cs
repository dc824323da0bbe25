// The player of Noname_LetsPlay (008): the player context's installers (input, spawn, mounting), the player entity and camera-manager prefabs, the main camera and a cart to ride.
using System;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using Game.LetsPlay.Input;
using Solbetor.Core;
using Solbetor.ExtCamera;
using Solbetor.Kinematic.Engine;
using Unity.Cinemachine;
using UnityEngine;
using PlayerElements = AtomicEntities.PlayerContext.Elements;

using static Host.SceneParts;

namespace Host
{
    internal static class LetsPlayPlayer
    {
        /// <summary>
        /// Fills the player-context prefab: the player spawns with it at spawn point 0, (0, 0, -4)
        /// facing +z, with a cart 2 m ahead, on a floor (x -6 to 10, z -9 to 8) that holds the
        /// visitor's lever and zones and joins the carrying floor at x 10. Keys (W A S D, E
        /// interact, Space jump) drive it; the mouse turns the camera.
        /// </summary>
        public static void Install(GameObject playerContext)
        {
            var floor = new GameObject("PlayerFloor").AddComponent<BoxCollider>();
            floor.transform.position = new Vector3(2f, -0.5f, -0.5f);
            floor.size = new Vector3(16f, 1f, 17f);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<CinemachineBrain>();

            var cart = Entity(new GameObject("Cart"), new Vector3(0f, 0f, -2f));
            var box = cart.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 0.4f, 0f);
            box.size = new Vector3(1f, 0.8f, 1.6f);
            cart.AddComponent<Rigidbody>().isKinematic = true;
            var mountable = new Mountable().Set("_target", cart.transform)
                .Set("_mountPoint", Child(cart, "Seat", new Vector3(0f, 0.8f, -0.4f))).Set("_dismountPoint", Child(cart, "Step", new Vector3(1.2f, 0f, 0f)));
            Installers(cart, (typeof(SelectableInstaller), "_selectable", new Selectable()), (typeof(InteractableInstaller), "_interactable", new Interactable()),
                (typeof(MountableInstaller), "_mountable", mountable));

            var cameraManager = EngineLoop.CreatePrefab("CameraManager").AddComponent<YuCaCameraManager>();
            Child(cameraManager.gameObject, "TrackingTargetRoot", Vector3.zero).gameObject.AddComponent<YuCaTrackingTargetRoot>();

            var input = playerContext.AddComponent<LetsPlayInputBehaviour>();
            playerContext.AddComponent<PlayerElements.InputInstaller>().Set("_gameEntityBehaviour", input);
            playerContext.AddComponent<PlayerElements.SpawnInstaller>().Set("_prefabGameEntity", PlayerEntity()).Set("_prefabCameraManager", cameraManager);
            playerContext.AddComponent<PlayerElements.MountableInstaller>();
        }

        /// <summary>A human on a motor (as LetsPlayMotor's) that selects, interacts and carries (as LetsPlayCarrying's porter).</summary>
        private static SceneGameEntity PlayerEntity()
        {
            var player = Entity(EngineLoop.CreatePrefab("Player"), Vector3.zero);
            var capsule = player.AddComponent<CapsuleCollider>();
            capsule.center = Vector3.up;
            capsule.radius = 0.4f;
            player.AddComponent<Rigidbody>().isKinematic = true;
            var motor = player.AddComponent<YuKiMotor>().Set("_capsule", capsule);
            var motorBehaviour = player.AddComponent<YuKiHumanMotorBehaviour>().Set("_motor", motor);
            var animator = player.AddComponent<YuKiHumanAnimator>().Set("_humanAnimatorBehaviour",
                new YuKiHumanAnimatorBehaviour().Set("_humanMotorBehaviour", motorBehaviour).Set("_animator", player.AddComponent<Animator>()));
            var preview = player.AddComponent<CarrierTrajectoryPreview>().Set("_renderer", player.AddComponent<YuCoThrowTrajectoryRenderer>()
                .Set("_line", Child(player, "Trajectory", Vector3.zero).gameObject.AddComponent<LineRenderer>()).Set("_hitMarker", Child(player, "TrajectoryHit", Vector3.zero).gameObject));
            var carrier = new Carrier().Set("_root", player.transform).Set("_holdPoint", Child(player, "HoldPoint", new Vector3(0f, 1.2f, 0.8f)));
            Installers(player,
                (typeof(HumanMotorInstaller), "_humanAnimator", animator),
                (typeof(HumanMotorUpdateInstaller), "_motorUpdateSource", player),
                (typeof(ControlInstaller), "_control", new Control()),
                (typeof(HealthInstaller), "_health", new Health()),
                (typeof(SelectInstaller), "_select", new Select()),
                (typeof(PlayerIntentResolverInstaller), null, null),
                (typeof(InteractSelectedInstaller), "_interactSelected", new InteractSelected()),
                (typeof(InteractZoneInstaller), "_interactZone", new InteractZone().Set("_capsuleCollider", capsule)),
                (typeof(CarrierInstaller), "_carrier", carrier));
            player.GetComponent<CarrierInstaller>().Set("_trajectoryPreview", preview);
            return player.GetComponent<SceneGameEntity>();
        }
    }
}
