// Carrying in Noname_LetsPlay (009): a porter that carries and throws a crate, and a transfer station it can empty, fill and knock out.
using System;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using Solbetor.Core;
using Solbetor.ExtInput;
using Solbetor.Kinematic.Engine;
using UnityEngine;

using static Host.SceneParts;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills in the partial hook declared on Scenes by handing the whole build to
        /// LetsPlayCarrying.Build.
        /// </summary>
        static partial void BuildLetsPlayCarrying() => LetsPlayCarrying.Build();
    }

    internal static class LetsPlayCarrying
    {
        /// <summary>
        /// Keeps the input closure from the last Build so the next Build can take it out of
        /// EngineLoop.InputHandlers before adding its own; otherwise every Build would leave
        /// another handler registered.
        /// </summary>
        private static Func<string, bool> s_input;
        /// <summary>
        /// Keeps the per-frame sender from the last Build so it can be unsubscribed from
        /// EngineLoop.BeforeFrame before the new one is added, for the same reason as s_input.
        /// </summary>
        private static Action s_sendIntent;

        /// <summary>
        /// The porter, a scene actor beside the player, stands at (20, 0, 0) facing the crate; the
        /// station is 3 m to its right. Input lines drive it: pickup, drop (interact presses), charge
        /// (holds aim), throw (primary attack), hold / unhold (holds interact), turn DEG (its heading).
        /// </summary>
        public static void Build()
        {
            // The 20 × 1 × 20 box is centred at y -0.5, so its top is at y 0 and spans x 10 to 30
            // and z -10 to 10, which holds the crate, the porter and the station.
            var floor = new GameObject("CarryingFloor").AddComponent<BoxCollider>();
            floor.transform.position = new Vector3(20f, -0.5f, 0f);
            floor.size = new Vector3(20f, 1f, 20f);

            // The crate's 0.4 m box has a half-height of 0.2, so at y 0.21 its bottom sits 0.01
            // above the floor top; it is 1.5 m ahead of the porter along +z.
            var crate = Entity("Crate", new Vector3(20f, 0.21f, 1.5f));
            crate.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            // This same dispatcher instance goes to CollisionDispatcherInstaller below as
            // "_dispatcher", so the log handler hangs on the component that installer receives.
            var dispatcher = crate.AddComponent<YuCoCollisionDispatcher>();
            dispatcher.OnEnter += hit => Debug.Log($"Crate hits {hit.gameObject.name}");
            // The crate's Rigidbody is created inline and passed to the Carryable, so the carry
            // logic and the physics act on one body.
            Installers(crate,
                (typeof(SelectableInstaller), new object[] { "_selectable", new Selectable() }),
                (typeof(InteractableInstaller), new object[] { "_interactable", new Interactable() }),
                (typeof(CarryableInstaller), new object[] { "_carryable", new Carryable().Set("_rigidbody", crate.AddComponent<Rigidbody>()) }),
                (typeof(CollisionDispatcherInstaller), new object[] { "_dispatcher", dispatcher, "_collision", new CollisionDispatcher() }));

            // With the default 1 m box, a centre at y 0.5 puts the station's base on the floor
            // top; x 23 is 3 m to the porter's right.
            var station = Entity("Station", new Vector3(23f, 0.5f, 0f));
            station.AddComponent<BoxCollider>();
            // The transfer starts with its active flag true, which the handler below logs as the
            // station holding its cargo.
            var transfer = new CarryableTransfer().Set("_isActive", new ReactiveBool(true)).Set("_deactivateOnExtract", true);
            transfer.OnActiveChanged += active => Debug.Log(active ? "Station holds its cargo" : "Station is empty");
            transfer.OnExtracted += _ => Debug.Log("Porter takes the cargo from Station");
            transfer.OnInserted += _ => Debug.Log("Porter puts the cargo into Station");
            Installers(station,
                (typeof(GameTagsInstaller), new object[] { "_gameTags", new GameTags().Set("_tags", new[] { "Station", "Damageable" }) }),
                (typeof(SelectableInstaller), new object[] { "_selectable", new Selectable() }),
                (typeof(InteractableInstaller), new object[] { "_interactable", new Interactable() }),
                (typeof(CarryableTransferInstaller), new object[] { "_carryableTransfer", transfer }));

            var porter = Entity("Porter", new Vector3(20f, 0f, 0f));
            var capsule = porter.AddComponent<CapsuleCollider>();
            // Unity's default capsule height is 2, so a centre one unit up makes it span from the
            // porter's feet at y 0 to y 2.
            capsule.center = Vector3.up;
            capsule.radius = 0.4f;
            // Kinematic, so gravity and collisions don't push the porter; only script moves its
            // transform.
            porter.AddComponent<Rigidbody>().isKinematic = true;
            // In porter-local space: 1.2 m up and 0.8 m in front, the point handed to the Carrier
            // as "_holdPoint".
            var holdPoint = Child(porter, "HoldPoint", new Vector3(0f, 1.2f, 0.8f));
            // HeadCargo starts inactive and becomes the "_visual" of the Head holder, which the
            // VisualHolders map below registers under VisualHolderPoint.Head.
            var cargo = Child(porter, "HeadCargo", new Vector3(0f, 2f, 0f)).gameObject;
            cargo.SetActive(false);
            var head = Child(porter, "Head", Vector3.zero).gameObject.AddComponent<YuCoVisualHolderMono>().Set("_visual", cargo);
            // The trajectory line and its hit marker are created at the scene root, not under the
            // porter.
            var line = new GameObject("Trajectory").AddComponent<LineRenderer>();
            var marker = new GameObject("TrajectoryHit");
            var preview = porter.AddComponent<CarrierTrajectoryPreview>()
                .Set("_renderer", porter.AddComponent<YuCoThrowTrajectoryRenderer>().Set("_line", line).Set("_hitMarker", marker));
            // The same carrier instance goes to CarrierInstaller below along with the trajectory
            // preview.
            var carrier = new Carrier().Set("_root", porter.transform).Set("_holdPoint", holdPoint);
            carrier.OnCarried += carried => Debug.Log(carried ? "Porter picks up the crate" : "Porter lets go of the crate");
            carrier.OnThrowChargingChanged += charging => Debug.Log(charging ? "Porter charges a throw" : "Porter stops charging");
            Installers(porter,
                (typeof(SelectInstaller), new object[] { "_select", new Select() }),
                (typeof(PlayerIntentResolverInstaller), null),
                (typeof(InteractSelectedInstaller), new object[] { "_interactSelected", new InteractSelected() }),
                (typeof(VisualHoldersInstaller), new object[] { "_visualHolders", new VisualHolders()
                    .Set("_visualHolders", new YuCoSerializableDictionary<VisualHolderPoint, YuCoVisualHolderMono> { { VisualHolderPoint.Head, head } })
                    .Set("_visualDurations", new YuCoSerializableDictionary<VisualHolderPoint, float>()) }),
                (typeof(CarrierInstaller), new object[] { "_carrier", carrier, "_trajectoryPreview", preview }));
            // Taken after the installers are added; the human motor is attached to this entity
            // afterwards through AddHumanMotor.
            var entity = porter.GetComponent<SceneGameEntity>();
            entity.AddHumanMotor(porter.AddComponent<YuKiHumanMotorBehaviour>().Set("_motor", porter.AddComponent<YuKiMotor>().Set("_capsule", capsule)));

            // State shared by both closures: the input handler sets these flags and the per-frame
            // sender reads them, then resets the one-shot ones.
            bool aim = false, hold = false, interact = false, attack = false;
            EngineLoop.InputHandlers.Remove(s_input);
            s_input = text =>
            {
                var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                switch (words[0])
                {
                    // Both words set the same one-frame interact press.
                    case "pickup": case "drop": interact = true; return true;
                    // Aim stays held across frames until a throw frame clears it.
                    case "charge": aim = true; return true;
                    case "throw": attack = true; return true;
                    // Hold isn't reset by the sender, so InteractHold is sent every frame until
                    // "unhold".
                    case "hold": hold = true; return true;
                    case "unhold": hold = false; return true;
                    // Needs exactly two words; the invariant culture means "90.5" always parses
                    // with a dot, and "turn 90" turns forward from +z to +x. Other word counts
                    // fall through to default.
                    case "turn" when words.Length == 2:
                        porter.transform.rotation = Quaternion.Euler(0f, float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), 0f);
                        return true;
                    // Returns false for any line this scene doesn't handle.
                    default: return false;
                }
            };
            EngineLoop.InputHandlers.Add(s_input);
            EngineLoop.BeforeFrame -= s_sendIntent;
            s_sendIntent = () =>
            {
                // Unity's overloaded bool check skips the frame once the entity is destroyed.
                if (!entity) return;
                // Logged before the intent is sent, so it reports the charged force as it stood at
                // the moment of release.
                if (attack && carrier.IsCarried) Debug.Log($"Porter throws with force {carrier.CurrentThrowForce:0.0}");
                var input = new YuInPlayerInput.InputSnapshot { InteractDown = interact, InteractHold = hold, IsAimCameraHold = aim, PrimaryAttackDown = attack };
                entity.GetPlayerIntentCommand().Invoke(new PlayerIntent { Input = input }, Time.deltaTime);
                // Interact is cleared every frame, so "pickup" or "drop" reaches exactly one
                // intent.
                interact = false;
                // Aim and attack are cleared together only after a throw is sent: "charge", then
                // some frames later "throw", sends aim alone each frame, then aim with attack
                // once, then neither.
                if (attack) aim = attack = false;
            };
            EngineLoop.BeforeFrame += s_sendIntent;
        }
    }
}
