/*
 * Holds the audio event keys for this content and drives music from the gameplay state. A
 * singleton component listens to the gameplay event bus while enabled: it starts the current audio
 * handle two seconds after the state becomes Playing and stops it on Menu. PlayMiniGame and
 * StopMiniGame switch the handle by key between mini-game music and gameplay music; StopMiniGame
 * plays the gameplay key rather than stopping playback.
 */
using AudioEngine;
using Solbetor.Core;
using Solbetor.GameFlow;

namespace Game.LetsPlay
{
	/// <summary>
	/// Event keys passed to AudioEventPlayer.PlayHandleByKey.
	/// </summary>
	public static class LetsPlayBankAPI
	{
		public const string MusicGamePlayEvent = "LetsPlay.Music_GamePlay";
		public const string AlarmClockFireEvent = "LetsPlay.Alarm_Clock_Fire";
		public const string AlarmClockTickEvent = "LetsPlay.Alarm_Clock_Tick";
		public const string ChestOpeningEvent = "LetsPlay.Chest_Opening";
		public const string LigthSwitchEvent = "LetsPlay.Ligth_Switch";
		public const string SpaceBarClickEvent = "LetsPlay.SpaceBar_Click";
		public const string ChildHelloVoiceEvent = "LetsPlay.Child_Hello_Voice";
		public const string ChildNoVoiceEvent = "LetsPlay.Child_No_Voice";
		public const string CollectItemEvent = "LetsPlay.Collect_Item";
		public const string ChildLaughingEvent = "LetsPlay.Child_Laughing";
		public const string TimerTickEvent = "LetsPlay.Timer_Tick";
		public const string ChildLetsPlayVoiceEvent = "LetsPlay.Child_Lets_Play_Voice";
		public const string ChildLetsGoVoiceEvent = "LetsPlay.Child_Lets_Go_Voice";
		public const string ChildAgainVoiceEvent = "LetsPlay.Child_Again_Voice";
		public const string ChildLetsStartVoiceEvent = "LetsPlay.Child_Lets_Start_Voice";
		public const string ChildIDidItVoiceEvent = "LetsPlay.Child_I_Did_It_Voice";
		public const string ChildDigit1VoiceEvent = "LetsPlay.Child_Digit_1_Voice";
		public const string ChildDigit2VoiceEvent = "LetsPlay.Child_Digit_2_Voice";
		public const string ChildDigit3VoiceEvent = "LetsPlay.Child_Digit_3_Voice";
		public const string MusicMenuEvent = "LetsPlay.Music_Menu";
		public const string MusicMiniGameEvent = "LetsPlay.Music_MiniGame";
	}
	
	public sealed class LetsPlayAudioPlayer : YuCoSingletonBase<LetsPlayAudioPlayer>
	{
		private readonly YuGfGamePlayEventBusListener _eventBus = new();
		[UnityEngine.SerializeField] private AudioEventPlayer _audioEventPlayer;
		/// <summary>
		/// Holds the pending delayed start so a Menu event can cancel it.
		/// </summary>
		private UnityEngine.Coroutine _playDelay;

		public void PlayMiniGame()
		{
			_audioEventPlayer.PlayHandleByKey(LetsPlayBankAPI.MusicMiniGameEvent);
		}
		
		public void StopMiniGame()
		{
			_audioEventPlayer.PlayHandleByKey(LetsPlayBankAPI.MusicGamePlayEvent);
		}

		private void OnEnable()
		{
			_eventBus.OnEvent += OnEvent;
			// The handler is attached before Subscribe; OnDisable undoes both.
			_eventBus.Subscribe();
		}

		private void OnEvent(YuGfGamePlayEventBus obj)
		{
			UnityEngine.Debug.Log($"[{GetType().Name}] : {obj.NewPlayState}");
			if (obj.NewPlayState == YuGfGamePlayState.Playing)
			{
				// Play state starts the current handle after a 2 second delay; Menu cancels that
				// pending delay.
				_playDelay = this.ExtCoroutineActionDelay(_audioEventPlayer.PlayHandle, 2f);
				return;
			}

			// States other than Playing and Menu are logged and otherwise ignored.
			if (obj.NewPlayState == YuGfGamePlayState.Menu)
			{
				if (_playDelay != null) StopCoroutine(_playDelay);
				_audioEventPlayer.StopHandle();
			}
		}

		private void OnDisable()
		{
			_eventBus.OnEvent -= OnEvent;
			_eventBus.Unsubscribe();
		}
	}
}
