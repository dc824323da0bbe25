/*
 * Tests the floor-is-lava play session of Noname_LetsPlay together with its gameplay music and
 * player input. The tests drive the game with Run.LetsPlay scripts, which return a LogCapture.
 * Session progress is read from the "[PlaySession] " log lines with that 14-character prefix cut
 * off. The player is moved by teleporting its motor and then running frames so the lava and gem
 * triggers can react.
 */
using System.Linq;
using AtomicEntities.GameEntity.Core;
using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using AtomicEntities.PlayerContext.Elements;
using Game.LetsPlay;
using Solbetor.Core;
using Solbetor.GameFlow;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The floor-is-lava session, the LetsPlay music and the LetsPlay input of Noname_LetsPlay.</summary>
    public class LetsPlayTests
    {
        /// <summary>
        /// The player entity is looked up afresh on each read.
        /// </summary>
        private static IGameEntity Player => Object.FindFirstObjectByType<ScenePlayerContext>().GetGameEntity();
        private static string Material(string name) => GameObject.Find(name).GetComponent<MeshRenderer>().sharedMaterial.name;
        private static string[] Session(LogCapture log) => log.Lines.Where(l => l.StartsWith("[PlaySession]")).Select(l => l.Substring(14)).ToArray();

        private static void MovePlayer(float x, float z, int frames)
        {
            // The position is set through the motor with y = 0, and the following frames let the
            // triggers fire.
            Player.GetHumanMotor().Motor.SetTransformPositionAndRotation(new Vector3(x, 0f, z), Quaternion.identity);
            Run.Frames(frames);
        }

        [Fact]
        public void FloorIsLavaTurnsTheStripToLavaRespawnsThePlayerAndCompletesWhenAllGemsAreCollected()
        {
            // After 20 frames the session starts. The 70 frames that follow log the start sequence
            // and timer ticks up to 00:01.
            using var log = Run.LetsPlay("wait 20", "session start", "wait 70");
            Assert.Equal("Lava", Material("LavaStrip"));
            Assert.Equal("Ground", Material("Island"));
            var text = YuCoApplication.Current.Get<IYuCoLocalization>();
            Assert.Equal(new[] { "State Starting", "Score 0/2", $"Title '{text.Get("floor_is_lava_title")}' task '{text.Get("floor_is_lava_task")}'",
                "State Playing", "Timer 00:00", "Timer 00:01" }, Session(log));

            // Point (-7, -5) lies on the lava strip; two frames later the player has been
            // respawned at spawn point zero.
            MovePlayer(-7f, -5f, 2);
            Run.Near(new Vector3(0f, 0f, -4f), Player.GetTransform().position);
            // Gems are collected at (-3, -6) and (-11, -5). Skip(6) drops the six start lines, so
            // the rest reads: the respawn, both scores, the completion summary with one lava hit,
            // and the cleared HUD.
            MovePlayer(-3f, -6f, 20);
            Assert.False(GameObject.Find("Gem1"));
            MovePlayer(-11f, -5f, 20);
            Assert.Equal(new[] { "State Respawn", "State Playing", "Score 1/2", "Score 2/2", "Complete: collected 2/2, lava hits 1, time 00:01",
                "Score 0/0", "Title '' task ''", "State Completed" }, Session(log).Skip(6));
            // The lava strip gets its own material back; the gems stand again, no longer collectable.
            Assert.StartsWith("Ground", Material("LavaStrip"));
            // After completion the gem object stands again but can no longer be collected.
            Assert.False(GameObject.Find("Gem1").GetComponent<CollectZone>().CollectEnabled);
        }

        [Fact]
        public void CancelCountsEachLavaLandingOnceAndDisposeCancelsToo()
        {
            // A respawn places the player on the floor at once: a frame without a physics step
            // after it must not see the lava again.
            using var log = Run.LetsPlay("wait 20", "session start", "wait 2");
            // Six landings, three frames apart, count as exactly six lava hits.
            for (var i = 0; i < 6; i++)
                MovePlayer(-7f, -5f, 3);
            Run.Lines("session cancel", "wait 2");
            // [^4..] takes the last four session lines.
            Assert.Equal(new[] { "State Canceled", "Cancel: collected 0/2, lava hits 6, time 00:00", "Score 0/0", "Title '' task ''" }, Session(log)[^4..]);
            Assert.StartsWith("Ground", Material("LavaStrip"));

            // A new session starts when the player joins again; destroying the session cancels it.
            Run.Lines("session start", "wait 1");
            MovePlayer(-3f, -6f, 20);
            Object.Destroy(GameObject.Find("PlaySession"));
            Run.Frames(1);
            Assert.Equal(new[] { "Cancel: collected 1/2, lava hits 0, time 00:00", "Score 0/0", "Title '' task ''", "State Canceled" }, Session(log)[^4..]);
            Assert.True(GameObject.Find("Gem1").activeSelf);
            Assert.StartsWith("Ground", Material("LavaStrip"));
        }

        [Fact]
        public void GamePlayMusicStartsTwoSecondsAfterPlayBeginsAndStopsInTheMenu()
        {
            // After 280 frames, play has begun and two seconds have passed, so the gameplay music
            // is running.
            using var log = Run.LetsPlay("wait 280");
            var music = GameObject.Find("LetsPlayMusic").GetComponent<AudioSource>();
            Assert.Contains("[LetsPlayAudioPlayer] : Playing", log.Lines);
            Assert.Equal("music_gameplay", music.clip.name);
            Assert.True(music.isPlaying);

            // Pausing leaves the music on; the menu stops it.
            Run.Lines("pause");
            Assert.True(music.isPlaying);
            YuCoSingletonBase<YuGfGameFlow>.Instance.GamePlay = YuGfGamePlayState.Menu;
            Assert.False(music.isPlaying);
        }

        [Fact]
        public void LetsPlayInputTakesControlDrivesTheMotorAndIntentAndDropsItsItemOnRelease()
        {
            // Holding D for 30 frames gives the player control and moves it past x = 1.5.
            Run.LetsPlay("wait 20", "key D down", "wait 30", "key D up");
            var player = Player;
            Assert.True(player.GetControl().IsControlledBy(ControlSource.Player));
            Assert.True(player.GetTransform().position.x > 1.5f);

            // The intent command reaches the carrier: holding aim charges the throw.
            var carrier = (Carrier)player.GetCarrier();
            var crate = GameObject.Find("Crate");
            carrier.Pickup(crate.GetComponent<SceneGameEntity>().GetCarryable());
            // Holding the right button for 40 frames routes the aim intent to the carrier, which
            // charges a throw.
            Run.Lines("mouse right down", "wait 39");
            Assert.True(carrier.IsThrowCharging);
            EngineLoop.Input("mouse right up");

            // Releasing the input drops what it picked up and gives control back to the AI.
            Object.FindFirstObjectByType<ScenePlayerContext>().gameObject.SetActive(false);
            Assert.Null(carrier.CarriedItem);
            Run.Frames(1);
            Assert.Null(crate.transform.parent);
            Assert.True(player.GetControl().IsControlledBy(ControlSource.AI));
        }
    }
}
