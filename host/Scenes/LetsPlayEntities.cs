// The game entities of Noname_LetsPlay (009): a visitor that selects and interacts, a lever with reactions, a lamp, zones.
using System;
using System.Linq;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AudioEngine.Composite;
using Solbetor.Core;
using UnityEngine;
using UnityEngine.Events;

using static Host.SceneParts;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills in the partial hook declared on Scenes by handing the build to
        /// LetsPlayEntities.Build.
        /// </summary>
        static partial void BuildLetsPlayEntities() => LetsPlayEntities.Build();
    }

    internal static class LetsPlayEntities
    {
        /// <summary>
        /// Keeps the last registered closure so a later Build can remove it from
        /// EngineLoop.InputHandlers before adding a new one, instead of leaving both registered.
        /// </summary>
        private static Func<string, bool> s_interactInput;

        /// <summary>
        /// The visitor, a scene actor beside the player, faces the lever (its selection) and stands
        /// in the zones (its interact capsule). The input line "interact" presses interact for it.
        /// </summary>
        public static void Build()
        {
            var visitor = Entity("Visitor", Vector3.zero);
            var capsule = visitor.AddComponent<CapsuleCollider>();
            // Kinematic, so physics doesn't move the visitor; it stays at the origin inside the
            // zones placed around it.
            visitor.AddComponent<Rigidbody>().isKinematic = true;
            var health = new Health();
            health.Setup(10, 5);
            // Logs each health change with its old and new value, which shows the spikes' damage
            // and the medkit's restore.
            health.OnHealthChanged += (from, to) => Debug.Log($"Visitor health {from} -> {to}");
            // Unlike the porter's pairs, these entries name one field and its value directly; the
            // null entries pass no field.
            Installers(visitor,
                (typeof(GameTagsInstaller), "_gameTags", new GameTags().Set("_tags", new[] { "Visitor", "Damageable" })),
                (typeof(ControlInstaller), "_control", new Control()),
                (typeof(SelectInstaller), "_select", new Select()),
                (typeof(PlayerIntentResolverInstaller), null, null),
                (typeof(InteractSelectedInstaller), "_interactSelected", new InteractSelected()),
                (typeof(PlayerInstaller), null, null),
                (typeof(HealthInstaller), "_health", health),
                (typeof(InteractZoneInstaller), "_interactZone", new InteractZone().Set("_capsuleCollider", capsule)));

            // The lamp gets no collider and no Selectable here; it is reached as a proxy target of
            // the lever below.
            var lamp = Entity("Lamp", new Vector3(3f, 0f, 6f));
            var light = new GameObject("Light");
            // Parenting with worldPositionStays false keeps a zero local pose, so the light sits
            // at the lamp's position.
            light.transform.SetParent(lamp.transform, false);
            var lampSwitch = lamp.AddComponent<VisibleToggleable>().Set("_gameObjects", new[] { light });
            Installers(lamp,
                (typeof(InteractableInstaller), "_interactable", new Interactable()),
                (typeof(ToggleInteractableInstaller), "_toggleables", new Toggleable[] { lampSwitch }));

            // Two metres ahead of the visitor along +z, which is the direction the visitor faces
            // toward its selection.
            var lever = Entity("Lever", new Vector3(0f, 0f, 2f));
            lever.AddComponent<BoxCollider>();
            var handle = new GameObject("Handle");
            handle.transform.SetParent(lever.transform, false);
            // The handle swings between +45 and -45 degrees about its local z axis as the toggle
            // flips.
            var rotate = lever.AddComponent<TransformRotateTweenToggleable>()
                .Set("_toggleTransform", handle.transform).Set("_trueRotation", new Vector3(0f, 0f, 45f)).Set("_falseRotation", new Vector3(0f, 0f, -45f));
            var leverSound = lever.AddComponent<AudioToggleable>().Set("_audio", Sound("lever_switch"));
            var click = lever.AddComponent<AudioClickable>().Set("_audio", Sound("lever_click"));
            var sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            // Off on awake, so the sparks appear only when the click reaction plays them.
            sparks.playOnAwake = false;
            sparks.transform.SetParent(lever.transform, false);
            var sparksClick = lever.AddComponent<ParticleClickable>().Set("_particle", new YuCoParticleSystemSource().Set("_particle", new YuCoParticle { source = sparks }));
            var selectedView = new UnityEvent<bool>();
            selectedView.AddListener(selected => Debug.Log($"Lever {(selected ? "selected" : "unselected")}"));
            // One interaction with the lever fans out to two toggleables (handle and switch
            // sound), two clickables (click sound and sparks) and the lamp as a proxy target.
            Installers(lever,
                (typeof(SelectableInstaller), "_selectable", new Selectable()),
                (typeof(SelectableViewInstaller), "_onChange", selectedView),
                (typeof(InteractableInstaller), "_interactable", new Interactable().Set("_repeatDelay", 0.5f)),
                (typeof(ToggleInteractableInstaller), "_toggleables", new Toggleable[] { rotate, leverSound }),
                (typeof(ClickInteractableInstaller), "_clickables", new Clickable[] { click, sparksClick }),
                (typeof(ProxyInteractableInstaller), "_proxyTargets", new[] { lamp.GetComponent<SceneGameEntity>() }));

            // Three metres behind the visitor; each interaction takes 1 health, with "_cooldown"
            // set to 1.
            var spikes = Zone<TakeDamageZone>("Spikes", new Vector3(0f, 0f, -3f)).Set("_cooldown", 1f);
            spikes.OnInteracted += entity => entity.GetHealth().TakeDamage(1);
            // Half a metre to the visitor's left; each interaction restores 3 health, with
            // "_onceInteract" set to true.
            var medkit = Zone<HealingZone>("Medkit", new Vector3(-0.5f, 0f, 0f)).Set("_onceInteract", true);
            medkit.OnInteracted += entity => entity.GetHealth().Restore(3);
            var medkitModel = new GameObject("MedkitModel");
            medkitModel.transform.SetParent(medkit.transform, false);
            // The visualizer is given the medkit zone and its model child as its "_visual".
            medkit.gameObject.AddComponent<VisualizerInteractableZoneView>().Set("_interactable", medkit).Set("_visual", medkitModel);
            var coin = Zone<CollectZone>("Coin", new Vector3(0f, 0.5f, 0f));
            coin.gameObject.AddComponent<AudioInteractableZoneView>().Set("_audio", Sound("coin"));
            // The sparkle comes from EngineLoop.CreatePrefab rather than a plain GameObject, and
            // its particle wrapper sets a 1 s destroyTimer.
            var sparkle = EngineLoop.CreatePrefab("CoinSparkle").AddComponent<ParticleSystem>();
            coin.gameObject.AddComponent<ParticleInteractableZoneView>().Set("_particle", new YuCoParticleSystemSource().Set("_particle", new YuCoParticle { source = sparkle, destroyTimer = 1f }));
            // A separate trigger at (0, -0.5, 0.5), near the visitor rather than at the spikes' z
            // -3, whose proxy points at the spikes zone.
            var spikesEdge = new GameObject("SpikesEdge");
            spikesEdge.transform.position = new Vector3(0f, -0.5f, 0.5f);
            spikesEdge.AddComponent<SphereCollider>().isTrigger = true;
            spikesEdge.AddComponent<InteractableZoneProxy>().Set("_interactableZone", spikes);

            // Two switches north-east of the lever forward to two bulbs: one in turn (and the next after
            // a delay, with a relay click), one at random (and again at random after a delay).
            var bulbs = new[] { Bulb("BulbA", new Vector3(5f, 0f, 7f)), Bulb("BulbB", new Vector3(7f, 0f, 7f)) };
            // The cycle switch carries both a cycle reaction and a delayed cycle reaction; the
            // delayed one starts at "_cycleIndex" 1 and plays the relay click.
            Switch("CycleSwitch", new Vector3(5f, 0f, 4f),
                (typeof(CycleInteractableInstaller), new object[] { "_targets", bulbs }),
                (typeof(CycleDelayInteractableInstaller), new object[] { "_targets", bulbs, "_cycleIndex", 1, "_executeAfterInteract", Sound("relay_click") }));
            // The dice switch pairs a random reaction with a delayed random one that plays the
            // dice roll.
            Switch("DiceSwitch", new Vector3(7f, 0f, 4f),
                (typeof(RandomInteractableInstaller), new object[] { "_targets", bulbs }),
                (typeof(RandomDelayInteractableInstaller), new object[] { "_targets", bulbs, "_executeAfterInteract", Sound("dice_roll") }));

            // Looked up after its installers exist, so the handler below can send intents to it.
            var visitorEntity = visitor.GetComponent<SceneGameEntity>();
            EngineLoop.InputHandlers.Remove(s_interactInput);
            s_interactInput = line =>
            {
                // Only the exact line "interact" is taken; anything else, including added spaces,
                // returns false.
                if (line != "interact") return false;
                // If the visitor is destroyed the line is still reported as handled, but no intent
                // is sent.
                if (visitorEntity)
                    visitorEntity.GetPlayerIntentCommand().Invoke(new PlayerIntent { Input = new Solbetor.ExtInput.YuInPlayerInput.InputSnapshot { InteractDown = true } }, Time.deltaTime);
                return true;
            };
            EngineLoop.InputHandlers.Add(s_interactInput);
        }

        /// <summary>A bulb that toggles its light when interacted with and logs the light's state.</summary>
        private static SceneGameEntity Bulb(string name, Vector3 position)
        {
            var bulb = Entity(name, position);
            // The light object sits 1 m above the bulb and is what the VisibleToggleable shows or
            // hides.
            var light = Child(bulb, "Light", Vector3.up).gameObject;
            var changed = new UnityEvent<bool>();
            changed.AddListener(on => Debug.Log($"{name} {(on ? "on" : "off")}"));
            Installers(bulb,
                (typeof(InteractableInstaller), new object[] { "_interactable", new Interactable() }),
                (typeof(ToggleInteractableInstaller), new object[]
                    { "_toggleables", new Toggleable[] { bulb.AddComponent<VisibleToggleable>().Set("_gameObjects", new[] { light }) }, "_onValueChanged", changed }));
            // Returned as the entity so the switches can list the bulbs as their "_targets".
            return bulb.GetComponent<SceneGameEntity>();
        }

        /// <summary>A selectable switch whose interactions go to its reactions.</summary>
        private static void Switch(string name, Vector3 position, params (Type type, object[] fields)[] reactions)
        {
            var go = Entity(name, position);
            go.AddComponent<BoxCollider>();
            // Prepend puts each item at the front, so after two calls the order is Selectable,
            // Interactable, then the given reactions.
            Installers(go, reactions.Prepend((typeof(InteractableInstaller), new object[] { "_interactable", new Interactable() }))
                .Prepend((typeof(SelectableInstaller), new object[] { "_selectable", new Selectable() })).ToArray());
        }

        /// <summary>
        /// Builds a bare trigger zone (Unity's default sphere radius 0.5) and gives the sphere to
        /// the zone component as "_collider".
        /// </summary>
        private static T Zone<T>(string name, Vector3 position) where T : BaseInteractableZone
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var collider = go.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            return go.AddComponent<T>().Set("_collider", collider);
        }

        /// <summary>
        /// AudioClip.Create with 4410 samples, one channel at 44100 Hz makes a 0.1 s mono clip
        /// named after the sound; streaming is off.
        /// </summary>
        private static AudioEventComposite Sound(string clip) =>
            new AudioEventComposite().Set("_clips", new[] { AudioClip.Create(clip, 4410, 1, 44100, false) });
    }
}
