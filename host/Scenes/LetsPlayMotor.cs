// The motor-driven human of Noname_LetsPlay (009 motor installers, 013): it falls onto its floor and walks, jumps and is stunned by input lines.
using System;
using System.Globalization;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.Core;
using Solbetor.Kinematic.Engine;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills in the partial hook declared on Scenes by handing the build to
        /// LetsPlayMotor.Build.
        /// </summary>
        static partial void BuildLetsPlayMotor() => LetsPlayMotor.Build();
    }

    internal static class LetsPlayMotor
    {
        /// <summary>
        /// Keeps the last closure so a later Build can remove it from EngineLoop.InputHandlers
        /// before adding a new one.
        /// </summary>
        private static Func<string, bool> s_input;

        /// <summary>
        /// A human stands 1.5 m above a floor of its own (away from the other entities) and falls
        /// onto it. Input lines: "walk X Z" sets its move direction (kept until the next walk),
        /// "jump" presses jump once, "stun" stuns it or lets it recover.
        /// </summary>
        public static void Build()
        {
            // The 10 × 10 floor's top is at y 0 and spans x -25 to -15, apart from the other
            // scenes' floors.
            var floor = new GameObject("MotorFloor");
            floor.transform.position = new Vector3(-20f, -0.5f, 0f);
            floor.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);

            var human = new GameObject("Human");
            // Kept inactive while its components are added and configured; in Unity, components
            // added to an inactive object don't get Awake until SetActive(true) below, so they
            // first run with their fields already set.
            human.SetActive(false);
            // Starts 1.5 m above the floor top, so the first thing it does is fall and land.
            human.transform.position = new Vector3(-20f, 1.5f, 0f);
            var capsule = human.AddComponent<CapsuleCollider>();
            capsule.center = Vector3.up;
            // Kinematic, so Unity physics doesn't move it; only script moves its transform.
            human.AddComponent<Rigidbody>().isKinematic = true;
            var motor = human.AddComponent<YuKiMotor>().Set("_capsule", capsule);
            var motorBehaviour = human.AddComponent<YuKiHumanMotorBehaviour>().Set("_motor", motor);
            var animator = human.AddComponent<YuKiHumanAnimator>().Set("_humanAnimatorBehaviour",
                new YuKiHumanAnimatorBehaviour().Set("_humanMotorBehaviour", motorBehaviour).Set("_animator", human.AddComponent<Animator>()));
            human.AddComponent<TransformInstaller>().Set("_transform", human.transform).Set("_elements", new TransformElementsInstaller());
            human.AddComponent<HumanMotorInstaller>().Set("_humanAnimator", animator);
            human.AddComponent<HumanMotorUpdateInstaller>().Set("_motorUpdateSource", human);
            human.AddComponent<HumanMotorPoofViewInstaller>().Set("_running", Dust(human, "RunDust")).Set("_landed", Dust(human, "LandPoof"));
            var stun = human.AddComponent<StunInstaller>();
            var entity = human.AddComponent<SceneGameEntity>();
            motorBehaviour.OnLanded += () => Debug.Log("Human landed");
            human.SetActive(true);

            // One intent kept across lines: "walk" changes its direction in place, and later lines
            // reuse it.
            var intent = new YuKiHumanMotorBehaviourIntent { RotationMode = YuCoRotationMode.LookUp };
            EngineLoop.InputHandlers.Remove(s_input);
            s_input = line =>
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Rejects empty lines and lines that arrive after the entity is destroyed.
                if (!entity || parts.Length == 0)
                    return false;
                switch (parts[0])
                {
                    case "walk" when parts.Length == 3:
                        // "walk 1 0" sets a move direction of (1, 0, 0), toward +x, which stays in
                        // the intent until the next walk.
                        intent.MoveDirection = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), 0f, float.Parse(parts[2], CultureInfo.InvariantCulture));
                        entity.GetHumanMotorUpdate().UpdateMovementIntent(intent);
                        return true;
                    case "jump":
                        // The with expression sets the jump on a copy, so the stored intent keeps
                        // IsJumpDown false and a later walk doesn't jump again.
                        entity.GetHumanMotorUpdate().UpdateMovementIntent(intent with { IsJumpDown = true });
                        return true;
                    case "stun":
                        // Each "stun" flips the current state, so two in a row stun and then
                        // recover.
                        stun.SetStun(!stun.IsStunned);
                        Debug.Log(stun.IsStunned ? "Human stunned" : "Human recovered");
                        return true;
                }
                return false;
            };
            EngineLoop.InputHandlers.Add(s_input);
        }

        /// <summary>
        /// A child particle system with playOnAwake off, so it plays only when the poof view starts
        /// it.
        /// </summary>
        private static ParticleSystem Dust(GameObject human, string name)
        {
            var dust = new GameObject(name);
            dust.transform.SetParent(human.transform, false);
            var particles = dust.AddComponent<ParticleSystem>();
            particles.playOnAwake = false;
            return particles;
        }
    }
}
