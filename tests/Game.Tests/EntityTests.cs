/*
 * Builds entities by hand. Each GameObject is made inactive, given installer components whose
 * private fields Set fills, then given a SceneGameEntity and activated, so installation sees every
 * configured installer. Each object Made creates is recorded and destroyed in Dispose. Each test
 * keeps its objects at its own x (100 to 900). The tests cover tags, health, control, intent
 * resolving, selection, interaction, zones and visual holders. Two tests run the Noname_LetsPlay
 * scene and check its log lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atomic.Entities;
using Host;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AudioEngine.Composite;
using Solbetor.Core;
using Solbetor.ExtInput;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class EntityTests : IDisposable
    {
        /// <summary>
        /// Each object created through Made, destroyed together in Dispose.
        /// </summary>
        private readonly List<GameObject> _made = new List<GameObject>();

        public void Dispose()
        {
            foreach (var go in _made) UnityEngine.Object.DestroyImmediate(go);
        }

        private GameObject Made(string name, Vector3 position)
        {
            var go = new GameObject(name);
            // Inactive, so no component added later wakes before the test has configured it.
            go.SetActive(false);
            go.transform.position = position;
            _made.Add(go);
            return go;
        }

        /// <summary>An inactive entity object with its transform installed; Wake adds the entity and activates it.</summary>
        private GameObject Entity(string name, Vector3 position) => SceneParts.Entity(Made(name, position), position);

        /// <summary>
        /// The entity is added while the object is still inactive, then activation installs it with
        /// all installers in place.
        /// </summary>
        private static SceneGameEntity Wake(GameObject go)
        {
            var entity = go.AddComponent<SceneGameEntity>();
            go.SetActive(true);
            return entity;
        }

        /// <summary>
        /// An intent whose input snapshot sets only the interact flags.
        /// </summary>
        private static PlayerIntent Press(bool down = true, bool hold = false) =>
            new PlayerIntent { Input = new YuInPlayerInput.InputSnapshot { InteractDown = down, InteractHold = hold } };

        /// <summary>
        /// Installs an AiEnabledBehaviour so the control test can read the AI flag it maintains.
        /// </summary>
        private sealed class AiEnabledInstaller : SceneGameEntityInstaller
        {
            public AiEnabledBehaviour Behaviour = new AiEnabledBehaviour();
            public override void Install(IGameEntity entity) => Behaviour.Install(entity);
        }

        /// <summary>
        /// CanActionHandle returns Handles, and Executed counts executions, so tests can steer and
        /// watch resolution.
        /// </summary>
        private sealed class Candidate : IPlayerIntentCandidate
        {
            public int ActionPriority { get; set; }
            public bool Handles = true;
            public int Executed;
            public void UpdateIntent(in PlayerIntent intent, float deltaTime) { }
            public bool CanActionHandle(in PlayerIntent intent, float deltaTime) => Handles;
            public void ActionExecute(in PlayerIntent intent, float deltaTime) => Executed++;
        }

        [Fact]
        public void SlotsAndInspectorTagsAreTheApiKeys()
        {
            var go = Entity("Crate", new Vector3(100f, 0f, 0f));
            // The tag list includes a blank entry " "; the test shows it does not become a tag.
            go.AddComponent<GameTagsInstaller>().Set("_gameTags", new GameTags().Set("_tags", new[] { "Damageable", " ", "Heavy" }));
            var entity = Wake(go);

            Assert.Same(go.transform, entity.GetTransform());
            // Writing through the position slot moves the transform itself.
            entity.GetTransformPosition().Value = new Vector3(101f, 2f, 0f);
            Assert.Equal(new Vector3(101f, 2f, 0f), go.transform.position);
            entity.GetTransformForward().Value = Vector3.right;
            // The check uses a 1e-4 tolerance, since forward is derived back from the rotation.
            Assert.True(Vector3.Distance(Vector3.right, go.transform.forward) < 1e-4f);
            Assert.True(entity.HasGameTags());
            Assert.True(entity.HasDamageableTag());
            Assert.True(entity.HasTag(new TagKey<IGameEntity>("Heavy").Id));
            Assert.False(entity.HasTag(new TagKey<IGameEntity>(" ").Id));
            // DelDamageableTag returns true when it removes the tag.
            Assert.True(entity.DelDamageableTag());
            Assert.False(entity.HasDamageableTag());
        }

        [Fact]
        public void HealthDamagesRestoresClampsDiesOnceAndKeepsGodMode()
        {
            var health = new Health();
            // Setup(10, 5) gives a maximum of 10 and a current value of 5. Damage 3 leaves 2,
            // restoring 20 clamps to 10, damage 15 reaches 0 and dies, a further 1 stays at 0 with
            // no second death, and restoring 1 raises the alive event.
            health.Setup(10, 5);
            var go = Entity("Target", new Vector3(200f, 0f, 0f));
            go.AddComponent<HealthInstaller>().Set("_health", health);
            var entity = Wake(go).GetHealth();
            var deaths = 0;
            var alive = 0;
            entity.OnDeath += () => deaths++;
            entity.OnAlive += () => alive++;

            entity.TakeDamage(3);
            Assert.Equal(2, entity.Current);
            entity.Restore(20);
            Assert.Equal(10, entity.Current);
            entity.TakeDamage(15);
            entity.TakeDamage(1);
            Assert.Equal(0, entity.Current);
            Assert.Equal(1, deaths);
            entity.Restore(1);
            Assert.Equal(1, alive);

            // God mode blocks both damage and healing, so the value stays at 1.
            entity.IsGodMode = true;
            entity.TakeDamage(1);
            entity.Restore(5);
            Assert.Equal(1, entity.Current);
        }

        [Fact]
        public void ControlMovesBetweenAiAndPlayer()
        {
            var go = Entity("Bot", new Vector3(300f, 0f, 0f));
            go.AddComponent<ControlInstaller>().Set("_control", new Control());
            go.AddComponent<SelectInstaller>().Set("_select", new Select());
            go.AddComponent<PlayerInstaller>();
            go.AddComponent<AiEnabledInstaller>();
            var entity = Wake(go);
            var control = entity.GetControl();

            // Without a player in control the entity starts under AI.
            Assert.True(entity.GetAiEnabled().Value);
            Assert.False(entity.GetPlayerControllable().Value);

            control.AcquireControl(ControlSource.Player);
            Assert.False(entity.GetAiEnabled().Value);
            Assert.True(entity.GetPlayerControllable().Value);

            control.ReleaseControl();
            // Releasing control hands it back to AI and brings back the AI flag.
            Assert.Equal(ControlSource.AI, control.Source);
            Assert.True(entity.GetAiEnabled().Value);
            Assert.False(entity.GetPlayerControllable().Value);

            // After Disable, acquiring control no longer changes the flags; AI stays enabled.
            entity.Disable();
            control.AcquireControl(ControlSource.Player);
            Assert.True(entity.GetAiEnabled().Value);
        }

        [Fact]
        public void IntentGoesToTheFirstCandidateByPriorityAndWaitsForALock()
        {
            var go = Entity("Hero", new Vector3(400f, 0f, 0f));
            go.AddComponent<PlayerIntentResolverInstaller>();
            var entity = Wake(go);
            var low = new Candidate { ActionPriority = 0 };
            var high = new Candidate { ActionPriority = 5 };
            var resolver = entity.GetPlayerIntentResolver();
            resolver.Add(low);
            resolver.Add(high);
            var command = entity.GetPlayerIntentCommand();

            // The candidate with priority 5 executes first and the priority 0 candidate does not.
            command.Invoke(Press(), 0.02f);
            Assert.Equal((1, 0), (high.Executed, low.Executed));

            high.Handles = false;
            // When the higher candidate refuses, the press falls to the next one.
            command.Invoke(Press(), 0.02f);
            Assert.Equal((1, 1), (high.Executed, low.Executed));

            // While low holds the lock, the press goes to no one, although high would handle it
            // now.
            resolver.Lock(low);
            low.Handles = false;
            high.Handles = true;
            command.Invoke(Press(), 0.02f);
            Assert.Equal((1, 1), (high.Executed, low.Executed));
            resolver.Unlock(low);
            // Unlocking lets high execute without another Invoke.
            Assert.Equal(2, high.Executed);
        }

        [Fact]
        public void SelectPicksTheCentredTargetAndSelectableCountsItsSelectors()
        {
            var views = new List<string>();
            // A target has a collider, a Selectable, and a view whose select and unselect events
            // add "name on" or "name off" to views.
            SceneGameEntity Target(string name, Vector3 position, out Selectable selectable)
            {
                var go = Entity(name, position);
                go.AddComponent<BoxCollider>();
                selectable = new Selectable();
                go.AddComponent<SelectableInstaller>().Set("_selectable", selectable);
                var onSelect = new UnityEvent();
                onSelect.AddListener(() => views.Add(name + " on"));
                var onUnselect = new UnityEvent();
                onUnselect.AddListener(() => views.Add(name + " off"));
                go.AddComponent<SelectableViewInstaller>().Set("_onSelect", onSelect).Set("_onUnSelect", onUnselect);
                return Wake(go);
            }
            SceneGameEntity Selector(string name, Vector3 position)
            {
                var go = Entity(name, position);
                go.AddComponent<SelectInstaller>().Set("_select", new Select());
                return Wake(go);
            }

            // Centred is 3 straight ahead of the selectors, and Aside is 1.5 to the side and 2
            // ahead.
            var centred = Target("Centred", new Vector3(500f, 0f, 3f), out var centredSelectable);
            Target("Aside", new Vector3(501.5f, 0f, 2f), out _);
            // Drops any view events from building the targets, so views holds only selection
            // changes.
            views.Clear();
            var first = Selector("First", new Vector3(500f, 0f, 0f));
            var second = Selector("Second", new Vector3(500.2f, 0f, 0f));
            Run.Frames(2);

            Assert.Same(centred, first.GetSelect().Selected);
            Assert.Same(centred, second.GetSelect().Selected);
            // Two selectors pick Centred, yet its view turns on only once.
            Assert.Equal(new[] { "Centred on" }, views);

            // Turned 180°, the first selector loses the target. The second still selects it, so no
            // "off" is shown.
            first.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Run.Frames(15);
            Assert.Null(first.GetSelect().Selected);
            Assert.True(centredSelectable.Selected);
            Assert.Equal(new[] { "Centred on" }, views);

            // While its condition fails the target shows unselected; the selector that stayed
            // selects it again once the condition holds.
            var allowed = false;
            // With the condition false the target shows unselected on the next frame. Making it
            // true restores selection from the selector that stayed on it.
            centredSelectable.Condition.Add(() => allowed);
            Run.Frames(1);
            Assert.False(centred.GetSelectableSelected().Value);
            allowed = true;
            Run.Frames(1);
            Assert.True(centred.GetSelectableSelected().Value);
            Assert.Equal(new[] { "Centred on", "Centred off", "Centred on" }, views);

            // A destroyed trigger collider leaves its object alone.
            var trigger = Made("CentredTrigger", Vector3.zero);
            trigger.SetActive(true);
            var triggerCollider = trigger.AddComponent<SphereCollider>();
            centredSelectable.Set("_triggerCollider", triggerCollider);
            // The collider is destroyed before TriggerEnabled is set false, and the trigger's
            // object stays active.
            UnityEngine.Object.DestroyImmediate(triggerCollider);
            centredSelectable.TriggerEnabled = false;
            Assert.True(trigger.activeSelf);

            // Destroying the last selector unselects the target and shows "off".
            UnityEngine.Object.DestroyImmediate(second.gameObject);
            Run.Frames(1);
            Assert.False(centred.GetSelectableSelected().Value);
            Assert.Equal(new[] { "Centred on", "Centred off", "Centred on", "Centred off" }, views);
        }

        [Fact]
        public void InteractableHoldsPressesRepeatsAndCancels()
        {
            // Hold mode with a 0.1 s hold and a 0.5 s repeat delay.
            var interactable = new Interactable().Set("_mode", InteractionMode.Hold).Set("_holdDuration", 0.1f).Set("_repeatDelay", 0.5f);
            var go = Entity("Valve", new Vector3(600f, 0f, 0f));
            go.AddComponent<InteractableInstaller>().Set("_interactable", interactable);
            var valve = Wake(go).GetInteractable();
            var events = new List<string>();
            valve.OnHoldBegin += () => events.Add("begin");
            valve.OnHoldEnd += () => events.Add("end");
            valve.OnInteracted += _ => events.Add("done");

            var completed = 0;
            // Interact is called on 8 frames in a row. The hold completes once, and the repeat
            // delay refuses any further completion.
            for (var i = 0; i < 8; i++)
            {
                if (valve.Interact(null)) completed++;
                Run.Frames(1);
            }
            Assert.Equal(1, completed);
            Assert.Equal(new[] { "begin", "end", "done" }, events);

            // These 30 frames let the repeat delay run out before the next check.
            Run.Frames(30);
            events.Clear();
            valve.Interact(null);
            Run.Frames(1);
            Assert.True(valve.HoldProgress > 0f);
            // One press with no further calls: progress drops back to 0 and only begin and end are
            // raised, without done.
            Run.Frames(2);
            Assert.Equal(0f, valve.HoldProgress);
            Assert.Equal(new[] { "begin", "end" }, events);

            // In press mode the first call succeeds, and an immediate second call is refused.
            interactable.Set("_mode", InteractionMode.Press);
            Assert.True(valve.Interact(null));
            Assert.False(valve.Interact(null));
        }

        [Fact]
        public void SceneVisitorInteractsWithTheSelectedLeverAndTheZonesAroundIt()
        {
            using var log = new LogCapture();
            Run.Host("Noname_LetsPlay", 77, "wait 30", "interact", "wait 5", "interact", "wait 40");

            Assert.Contains("Lever selected", log.Lines);
            // The lever is used twice in the script, yet each sound and the sparks play once.
            Assert.Single(log.Lines, l => l.StartsWith("Audio: lever_click"));
            Assert.Single(log.Lines, l => l == "Particles: Sparks play");
            Assert.Single(log.Lines, l => l.StartsWith("Audio: lever_switch"));
            var lamp = GameObject.Find("Lamp");
            Assert.True(lamp.transform.Find("Light").gameObject.activeSelf);
            // The lever's handle ends at 45° about z, and the lamp's light is on.
            Assert.Equal(45f, GameObject.Find("Handle").transform.localEulerAngles.z, 2);

            // The visitor also passes zones near the lever: health goes 5 to 8 and then 8 to 7,
            // the coin plays its sound and sparkle, and both coin and medkit are removed.
            Assert.Contains("Visitor health 5 -> 8", log.Lines);
            Assert.Contains("Visitor health 8 -> 7", log.Lines);
            Assert.Contains("Audio: coin at (0, 0.5, 0) volume 1", log.Lines);
            Assert.Contains("Particles: CoinSparkle(Clone) play", log.Lines);
            Assert.Null(GameObject.Find("Coin"));
            Assert.Null(GameObject.Find("Medkit"));
        }

        [Fact]
        public void ReactionsForwardCycleRandomlyAndAfterADelay()
        {
            using var log = Run.LetsPlay("wait 1");
            static IInteractable Switch(string name) => GameObject.Find(name).GetComponent<SceneGameEntity>().GetInteractable();
            string[] Reactions() => log.Lines.Where(l => l.StartsWith("Bulb") || l.StartsWith("Audio: relay") || l.StartsWith("Audio: dice")).ToArray();

            // The cycle switch forwards to the bulb after index 0 at once, and after 0.2 to 0.6 s
            // to the bulb after its own index 1 (wrapping), with the relay's click.
            Switch("CycleSwitch").Interact(null);
            // Only the immediate forward has happened right after the interaction.
            Assert.Equal(new[] { "BulbB on" }, Reactions());
            Run.Frames(11);
            // After 11 frames the delayed forward has not yet fired.
            Assert.Single(Reactions());
            Run.Frames(26);
            // After 37 frames in all, the wrapped-around bulb and the relay click have followed.
            Assert.Equal(new[] { "BulbB on", "BulbA on", "Audio: relay_click at (5, 0, 4) volume 1" }, Reactions());

            // The dice switch toggles a random bulb at once and another after the delay.
            Switch("DiceSwitch").Interact(null);
            // Three earlier reactions plus the dice's immediate bulb toggle make four.
            Assert.Equal(4, Reactions().Length);
            Run.Frames(37);
            // After the delay, index 4 is the second bulb toggle and index 5 the dice roll sound.
            Assert.Equal(new[] { "Audio: dice_roll at (7, 0, 4) volume 1" }, Reactions()[5..]);
            Assert.Matches("^Bulb[AB] (on|off)$", Reactions()[4]);
        }

        [Fact]
        public void ZonesCollectCoolDownAndForwardThroughProxies()
        {
            // The session's gem on the island is a physics body until collecting is turned on.
            Run.LetsPlay("wait 60");
            var collector = GameObject.Find("Visitor").GetComponent<SceneGameEntity>();
            var zoneGo = GameObject.Find("Gem2");
            var collider = zoneGo.GetComponent<SphereCollider>();
            var body = zoneGo.GetComponent<Rigidbody>();
            var ball = zoneGo.GetComponent<CollectRigidbodyZone>();
            // After 60 frames the gem rests at y 0.3.
            Assert.Equal(0.3f, zoneGo.transform.position.y, 2);
            // A velocity is given so the test can see turning collecting on clear it.
            body.linearVelocity = Vector3.up;

            // Collecting is off, so the gem refuses the collector.
            Assert.False(ball.Interact(collector));
            ball.CollectEnabled = true;
            // Turning collecting on makes the body kinematic and the collider a trigger, and stops
            // the body.
            Assert.True(body.isKinematic && collider.isTrigger && body.linearVelocity == Vector3.zero);
            IGameEntity collectedBy = null;
            ball.OnInteracted += e => collectedBy = e;
            Assert.True(ball.Interact(collector));
            Assert.Same(collector, collectedBy);
            // Being collected deactivates the gem's object.
            Assert.False(zoneGo.activeSelf);

            var heal = Made("Heal", new Vector3(800f, 0f, 0f));
            var healing = heal.AddComponent<HealingZone>().Set("_cooldown", 0.5f);
            var visual = Made("HealVisual", Vector3.zero);
            visual.SetActive(true);
            // The view shows its visual while the healing zone is idle and hides it during
            // cooldown.
            heal.AddComponent<VisualizerInteractableZoneView>().Set("_interactable", healing).Set("_visual", visual);
            var proxyGo = Made("HealProxy", new Vector3(800f, 0f, 0f));
            var proxy = proxyGo.AddComponent<InteractableZoneProxy>().Set("_interactableZone", healing);
            heal.SetActive(true);
            proxyGo.SetActive(true);
            var heard = 0;
            proxy.OnInteracted += _ => heard++;

            Assert.True(visual.activeSelf);
            // The proxy passes the call to the healing zone. A second call during the 0.5 s
            // cooldown is refused.
            Assert.True(proxy.Interact(collector));
            Assert.False(healing.IsIdle);
            Assert.False(proxy.Interact(collector));
            Run.Frames(1);
            // The view hides the visual on the next frame.
            Assert.False(visual.activeSelf);
            Run.Frames(30);
            // After 31 frames the cooldown is over: the zone is idle and the visual shows again.
            Assert.True(healing.IsIdle);
            Assert.True(visual.activeSelf);
            Assert.True(proxy.Interact(collector));
            // The proxy's event counts both successful interactions.
            Assert.Equal(2, heard);
        }

        [Fact]
        public void ShownHolderHidesAfterItsTime()
        {
            var holderGo = Made("HeadHolder", new Vector3(900f, 0f, 0f));
            var visual = Made("HeadVisual", Vector3.zero);
            var holder = holderGo.AddComponent<YuCoVisualHolderMono>().Set("_visual", visual);
            holderGo.SetActive(true);
            var holders = new YuCoSerializableDictionary<VisualHolderPoint, YuCoVisualHolderMono> { { VisualHolderPoint.Head, holder } };
            // The head point is shown for 0.25 s.
            var durations = new YuCoSerializableDictionary<VisualHolderPoint, float> { { VisualHolderPoint.Head, 0.25f } };
            var go = Entity("Holder", new Vector3(900f, 0f, 0f));
            go.AddComponent<VisualHoldersInstaller>().Set("_visualHolders", new VisualHolders().Set("_visualHolders", holders).Set("_visualDurations", durations));
            var entity = Wake(go);

            entity.GetVisualHolders().GetPoint(VisualHolderPoint.Head).ShowHolder();
            // ShowHolder shows the visual at once.
            Assert.True(visual.activeSelf);
            Run.Frames(14);
            // After 14 frames the head is still shown, and after 2 more the 0.25 s has run out and
            // the visual is hidden.
            Assert.True(holder.IsShownHolder);
            Run.Frames(2);
            Assert.False(holder.IsShownHolder);
            Assert.False(visual.activeSelf);
        }
    }
}
