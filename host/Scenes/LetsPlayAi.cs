// The AI enemy of Noname_LetsPlay (009 AI installers, 016): on a floor of its own it fetches a ball and throws it at the target station in its range.
using System;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.Core;
using Solbetor.Kinematic.Engine;
using UnityEngine;
using UnityEngine.Events;

using static Host.SceneParts;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The scene hook for the LetsPlay AI part forwards to Build below.
        /// </summary>
        static partial void BuildLetsPlayAi() => LetsPlayAi.Build();
    }

    internal static class LetsPlayAi
    {
        /// <summary>
        /// The enemy stands at (0, 0, 30) facing the ball 4 m ahead on a floor from z 27 to 41. It
        /// senses items within 8 m and targets (damageable entities with an active transfer) within
        /// 12 m, as the target station at (0, 0.5, 40) while it holds its cargo; the log tells its
        /// decisions, plans, pickups and throws.
        /// </summary>
        public static void Build()
        {
            var floor = new GameObject("AiFloor").AddComponent<BoxCollider>();
            floor.transform.position = new Vector3(0f, -0.5f, 34f);
            // Centred at z 34 with a depth of 14, the floor spans z 27 to 41, and its top is at y
            // 0.
            floor.size = new Vector3(14f, 1f, 14f);

            // At y 0.21 the ball's 0.4 box sits just above the floor's top.
            var ball = Entity("Ball", new Vector3(0f, 0.21f, 34f));
            ball.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            var dispatcher = ball.AddComponent<YuCoCollisionDispatcher>();
            // Logs the name of each object the ball starts colliding with.
            dispatcher.OnEnter += hit => Debug.Log($"Ball hits {hit.gameObject.name}");
            // Each installer type is paired with an array listing field name, then value,
            // alternately.
            Installers(ball,
                (typeof(SelectableInstaller), new object[] { "_selectable", new Selectable() }),
                (typeof(InteractableInstaller), new object[] { "_interactable", new Interactable() }),
                (typeof(CarryableInstaller), new object[] { "_carryable", new Carryable().Set("_rigidbody", ball.AddComponent<Rigidbody>()) }),
                (typeof(CollisionDispatcherInstaller), new object[] { "_dispatcher", dispatcher, "_collision", new CollisionDispatcher() }));

            var target = Entity("Target", new Vector3(0f, 0.5f, 40f));
            target.AddComponent<BoxCollider>();
            // Starts active, so the target meets the sensor rule of Build's summary; each change
            // of that flag is logged.
            var transfer = new CarryableTransfer().Set("_isActive", new ReactiveBool(true));
            transfer.OnActiveChanged += active => Debug.Log(active ? "Target holds its cargo" : "Target is empty");
            // The Damageable tag is the other half of that target rule.
            Installers(target,
                (typeof(GameTagsInstaller), new object[] { "_gameTags", new GameTags().Set("_tags", new[] { "Target", "Damageable" }) }),
                (typeof(InteractableInstaller), new object[] { "_interactable", new Interactable() }),
                (typeof(CarryableTransferInstaller), new object[] { "_carryableTransfer", transfer }));

            var enemy = Entity("Enemy", new Vector3(0f, 0f, 30f));
            var capsule = enemy.AddComponent<CapsuleCollider>();
            capsule.center = Vector3.up;
            capsule.radius = 0.4f;
            // Kinematic, so physics forces do not push the enemy.
            enemy.AddComponent<Rigidbody>().isKinematic = true;
            var motorBehaviour = enemy.AddComponent<YuKiHumanMotorBehaviour>().Set("_motor", enemy.AddComponent<YuKiMotor>().Set("_capsule", capsule));
            var animator = enemy.AddComponent<YuKiHumanAnimator>().Set("_humanAnimatorBehaviour",
                new YuKiHumanAnimatorBehaviour().Set("_humanMotorBehaviour", motorBehaviour).Set("_animator", enemy.AddComponent<Animator>()));
            var holdPoint = new GameObject("HoldPoint").transform;
            holdPoint.SetParent(enemy.transform, false);
            // In the enemy's local space, 1.2 up and 0.8 ahead, where a carried item is held.
            holdPoint.localPosition = new Vector3(0f, 1.2f, 0.8f);
            var carrier = new Carrier().Set("_root", enemy.transform).Set("_holdPoint", holdPoint);
            carrier.OnCarried += carried => Debug.Log(carried ? "Enemy picks up the ball" : "Enemy throws the ball");

            // The movement requests steer the motor, as the scene's event bindings do.
            var intent = new YuKiHumanMotorBehaviourIntent { RotationMode = YuCoRotationMode.LookForward };
            var onMove = new UnityEvent<Vector3>();
            var onRotate = new UnityEvent<Vector3>();
            // Each request replaces one field of the stored intent and sends the whole intent, so
            // a move keeps the last rotation and a rotation keeps the last move.
            onMove.AddListener(direction => motorBehaviour.UpdateMovementIntent(intent = intent with { MoveDirection = direction }));
            onRotate.AddListener(direction => motorBehaviour.UpdateMovementIntent(intent = intent with { RotateDirection = direction }));
            var decision = new DecisionVariable();
            // Each new decision of the utility AI is logged.
            decision.Subscribe(task => Debug.Log($"Enemy decides {task}"));

            // AiInstaller takes nested installers set by field name; the blackboard's movement
            // gets the two request events above, which leads AI movement into the motor.
            Installers(enemy,
                (typeof(ControlInstaller), new object[] { "_control", new Control() }),
                (typeof(HumanMotorInstaller), new object[] { "_humanAnimator", animator }),
                (typeof(HumanMotorUpdateInstaller), new object[] { "_motorUpdateSource", enemy }),
                (typeof(SelectInstaller), new object[] { "_select", new Select() }),
                (typeof(PlayerIntentResolverInstaller), null),
                (typeof(InteractSelectedInstaller), new object[] { "_interactSelected", new InteractSelected() }),
                (typeof(CarrierInstaller), new object[] { "_carrier", carrier, "_trajectoryPreview", enemy.AddComponent<CarrierTrajectoryPreview>() }),
                (typeof(AiInstaller), new object[]
                {
                    "_aiEnabled", new AiEnabledBehaviour(),
                    "_blackboard", new AiBlackboardInstaller().Set("_role", new ReactiveVariable<AiRole>(AiRole.Default))
                        .Set("_movement", new AiMovementBehaviour().Set("_onMoveRequest", onMove).Set("_onRotateRequest", onRotate)),
                    "_enemyTargetSensor", new AiEnemyTargetSensorInstaller().Set("_sensor", Sensor(12f)),
                    "_carryableSensor", new AiCarryableSensorInstaller().Set("_sensor", Sensor(8f)),
                    "_utility", new AiUtilityInstaller().Set("_currentDecision", decision).Set("_utilityBehaviour", new AiUtilityBehaviour()),
                    "_goap", new AiGoapInstaller(),
                    "_action", new AiActionInstaller(),
                    "_planSync", new AiPlanSyncInstaller(),
                }));
            // The subscription to the GOAP action list is made only in WhenInit.
            var entity = enemy.GetComponent<SceneGameEntity>();
            var shown = "";
            entity.WhenInit(() => entity.GetAiGoapActionList().Subscribe(plan =>
            {
                var names = string.Join(", ", plan.ConvertAll(a => a.Name));
                // shown is updated inside the message, so a later plan with the same action names
                // is not logged again.
                if (names != shown) Debug.Log($"Enemy plans [{shown = names}]");
            }));
        }

        /// <summary>
        /// A mask of ~0 sets every bit, so the sensor covers all layers within the given constant
        /// radius.
        /// </summary>
        private static EntityPhysicSensorInstaller Sensor(float radius) =>
            new EntityPhysicSensorInstaller().Set("_layerMask", (LayerMask)~0).Set("_radius", new Const<float>(radius));
    }
}
