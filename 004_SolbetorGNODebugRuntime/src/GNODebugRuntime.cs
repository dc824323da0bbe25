/*
 * Runs a debug menu that survives scene loads, builds its own uGUI canvas in code, and starts
 * either a single-player scene or a LAN network session. DebugMainMenu tracks the current screen
 * and rebuilds the whole UI through DebugMainMenuUi on every Render; button callbacks change
 * fields and then call Show or Render again. Errors from ticking, callbacks and the session are
 * stored by Fail and handled at the start of the next Update, which goes through Leave. Leave
 * blocks reentry and runs ReturnToMenu to stop any session, reload the menu scene and show the
 * target screen with the reason. DebugLanSession is the serializable record of address, level,
 * player counts and state shared by the session, LAN discovery and the browser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using TMPro;
using Unity.Cinemachine;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Solbetor.Core;
using Solbetor.ExtInput;

namespace Solbetor.GNO.DebugRuntime
{
    public sealed partial class DebugMainMenu : MonoBehaviour
    {
        /// <summary>
        /// Scene that ReturnToMenu reloads whenever a local game or network session ends.
        /// </summary>
        internal const string MainMenu = "Noname_MainMenu_Debug";
        /// <summary>
        /// Playable scene names; local and network starts reject any level not found here by
        /// Array.IndexOf, and GetLevelsError gates the play buttons.
        /// </summary>
        [SerializeField] private string[] _levels;
        /// <summary>
        /// Spawned directly in single player; its Settings become the shared settings for the menu.
        /// </summary>
        [SerializeField] private DebugPlayerContext localPlayerPrefab;
        /// <summary>
        /// Handed to DebugNetworkSession; Awake requires it to carry DebugPlayerContextNgo and the
        /// same settings object as the local prefab.
        /// </summary>
        [SerializeField] private NetworkObject networkPlayerPrefab;

        /// <summary>
        /// The first menu registers here; later copies destroy themselves, and
        /// TryReportPlayerFailure reaches the live session through it.
        /// </summary>
        private static DebugMainMenu _instance;
        private DebugMainMenuUi _ui;
        private DebugNetworkSession _session;
        private DebugLanDiscovery _discovery;
        /// <summary>
        /// Left null when Awake validation fails, which disables Single Player, Multiplayer and the
        /// character selector.
        /// </summary>
        private DebugPlayerContextSettings _settings;
        private string _selectedCharacterId;
        private string _error;
        /// <summary>
        /// Pending failure; Fail keeps only the first reason until Update or Leave clears it.
        /// </summary>
        private string _failure;
        /// <summary>
        /// Index into _levels chosen on the host screen; starts at 0 and is range-checked before
        /// use.
        /// </summary>
        private int _level;
        private int _page;
        /// <summary>
        /// Raw text of the player-limit field, parsed only when Start Host is pressed.
        /// </summary>
        private string _limit = "16";
        private Screen _screen;
        /// <summary>
        /// True while ReturnToMenu runs, so further Leave calls return at once.
        /// </summary>
        private bool _leaving;

        /// <summary>
        /// Session covers both the lobby and in-game network play; Loading replaces the menu with a
        /// black full-screen overlay.
        /// </summary>
        private enum Screen
        {
            Main,
            LocalLevels,
            Multiplayer,
            HostSetup,
            Browse,
            Session,
            LocalGame,
            Loading
        }

        /// <summary>
        /// Keeps a single persistent menu, then checks the prefab setup; a failed check is shown as
        /// text instead of throwing out of Awake.
        /// </summary>
        private void Awake()
        {
            if (_instance != null) { Destroy(gameObject); return; }
            _instance = this;
            DontDestroyOnLoad(gameObject);
            // Lets Update keep ticking the session and discovery while the window is unfocused.
            Application.runInBackground = true;
            _ui = new DebugMainMenuUi(transform);
            // Any failed check clears _settings and stores the message, which Render shows under
            // the main buttons.
            try
            {
                if (localPlayerPrefab == null || networkPlayerPrefab == null)
                    throw new InvalidOperationException("Debug PlayerContext prefab references are missing.");
                _settings = localPlayerPrefab.Settings;
                if (_settings == null) throw new InvalidOperationException("NonameDebugSettings is missing on the local Debug PlayerContext prefab.");
                _settings.Validate();
                // Settings are compared by reference, so both prefabs must point at the very same
                // asset.
                if (!networkPlayerPrefab.TryGetComponent(out DebugPlayerContext remo) || remo.Settings != _settings ||
                    !networkPlayerPrefab.TryGetComponent(out DebugPlayerContextNgo _))
                    throw new InvalidOperationException("Both Debug context prefabs must use the same NonameDebugSettings and the network context requires DebugPlayerContextNgo.");
                _selectedCharacterId = _settings.DefaultCharacterId;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                _settings = null;
                _error = exception.Message;
            }
            Show(Screen.Main);
        }

        private void Update()
        {
            // Deferred failure: a host goes back to Main, a client to Multiplayer, and the reason
            // becomes the error text on that screen.
            if (_failure is not null) { string reason = _failure; _failure = null; Leave(_session?.IsHost == true ? Screen.Main : Screen.Multiplayer, reason); return; }
            try
            {
                // Unscaled time keeps ticks moving even if Time.timeScale is zero.
                _session?.Tick(Time.unscaledTime);
                // A true result from discovery triggers a redraw, but only while the browser
                // screen is showing.
                if (_discovery?.Tick(Time.unscaledTime) == true && _screen == Screen.Browse) Render();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Fail(exception.Message);
            }
        }

        /// <summary>
        /// Only records the reason; the actual teardown happens in the next Update rather than
        /// inside the caller.
        /// </summary>
        private void Fail(string reason)
        {
            if (_failure is null) _failure = reason;
        }

        /// <summary>
        /// Entry point for player code; returns false when no menu or session exists or the
        /// NetworkManager belongs to another session, leaving the caller to handle the exception.
        /// </summary>
        internal static bool TryReportPlayerFailure(NetworkManager network, Exception exception)
        {
            DebugNetworkSession session = _instance != null ? _instance._session : null;
            if (session == null || !session.OwnsNetwork(network)) return false;
            session.ReportPlayerFailure(exception);
            return true;
        }

        /// <summary>
        /// Change callback given to the session; redraws only when the session screen is visible.
        /// </summary>
        private void SessionChanged()
        {
            if (_screen == Screen.Session) Render();
        }

        /// <summary>
        /// Forces the cursor visible on every screen except active play, meaning LocalGame or
        /// Session while the state is InGame.
        /// </summary>
        private void Show(Screen screen)
        {
            _screen = screen;
            if (screen != Screen.LocalGame && (screen != Screen.Session || _session?.Info.state != DebugSessionState.InGame))
                YuCoSingletonBase<YuCoCursor>.Instance.Visible = true;
            Render();
        }

        /// <summary>
        /// Throws away and rebuilds the current screen each call; when playing, Reset draws no menu
        /// background, so only the HUD overlays the game.
        /// </summary>
        private void Render()
        {
            DebugSessionState? state = _session?.Info.state;
            // Loading, and a session still starting or loading, show only the loading overlay and
            // skip error labels.
            if (_screen == Screen.Loading || (_screen == Screen.Session && state is DebugSessionState.Starting or DebugSessionState.Loading))
            { _ui.ShowLoading(); return; }

            string levelsError = GetLevelsError();
            bool playing = _screen == Screen.LocalGame || state == DebugSessionState.InGame;
            _ui.Reset(playing);
            switch (_screen)
            {
                case Screen.Main:
                    _ui.Heading("Noname");
                    _ui.Button("Single Player", () => Show(Screen.LocalLevels), _settings != null && levelsError == null);
                    _ui.Button("Multiplayer", () => Show(Screen.Multiplayer), _settings != null);
                    _ui.Button("Exit", Exit, true);
                    break;
                case Screen.LocalLevels:
                    _ui.Heading("Single Player");
                    RenderCharacterSelector();
                    if (levelsError == null)
                        foreach (string level in _levels) _ui.Button(level, () => StartCoroutine(StartLocal(level)));
                    _ui.Button("Back", () => Show(Screen.Main));
                    break;
                case Screen.Multiplayer:
                    _ui.Heading("Multiplayer");
                    RenderCharacterSelector();
                    _ui.Button("Host", () => { _error = null; Show(Screen.HostSetup); }, _settings != null && levelsError == null);
                    _ui.Button("Client", Browse, _settings != null && levelsError == null);
                    _ui.Button("Back", () => Show(Screen.Main));
                    break;
                case Screen.HostSetup:
                    _ui.Heading("Host");
                    RenderCharacterSelector();
                    _ui.Label("Level");
                    if (levelsError == null)
                    {
                        bool hasLevel = _level >= 0 && _level < _levels.Length;
                        // Cycles the host level: with three levels 0 goes to 1, then 2, then wraps
                        // to 0; an out-of-range index shows "Select level" and jumps to 0.
                        _ui.Button(hasLevel ? _levels[_level] : "Select level", () => { _level = hasLevel ? (_level + 1) % _levels.Length : 0; Render(); });
                    }
                    _ui.Label("Max Players (2–16)");
                    _ui.IntegerField(_limit, value => _limit = value);
                    // Enabled only with valid levels and a selected index; StartHost repeats these
                    // checks.
                    _ui.Button("Start Host", StartHost, levelsError == null && _level >= 0 && _level < _levels.Length);
                    _ui.Button("Back", () => { _error = null; Show(Screen.Multiplayer); });
                    break;
                case Screen.Browse:
                    RenderBrowser();
                    break;
                case Screen.Session:
                    RenderSession(playing);
                    break;
                case Screen.LocalGame:
                    // In single player the HUD shows the active scene name and a button that
                    // leaves to Main.
                    _ui.Hud(SceneManager.GetActiveScene().name, "Main Menu", () => Leave(Screen.Main));
                    break;
            }
            // Error labels are suppressed during play so they never cover the game.
            if (levelsError != null && !playing) _ui.Label(levelsError, 60, new Color(1f, 0.68f, 0.52f));
            if (!string.IsNullOrEmpty(_error) && !playing) _ui.Label(_error, 40, new Color(1f, 0.68f, 0.52f));
        }

        private void RenderBrowser()
        {
            _ui.Heading("LAN sessions");
            RenderCharacterSelector();
            // Sorting by ip then id keeps the order stable between discovery refreshes; pages hold
            // three sessions.
            DebugLanSession[] sessions = _discovery.Sessions.OrderBy(info => info.ip).ThenBy(info => info.id).ToArray();
            // Seven sessions give (7-1)/3 = 2, so pages 0 to 2; zero sessions give -1/3 = 0 in
            // integer division, so one empty page.
            int lastPage = Math.Max(0, (sessions.Length - 1) / 3);
            // Clamps the page when sessions disappear from the list.
            _page = Math.Min(_page, lastPage);
            if (sessions.Length == 0) _ui.Label("Searching for Host…");
            foreach (DebugLanSession session in sessions.Skip(_page * 3).Take(3))
            {
                _ui.Label($"{session.ip}:{session.port}   {session.level}   " + $"{session.players}/{session.max}   {session.state}", 42);
                // Joinable sessions show Connect; others show Session Full when players reach max,
                // else Unavailable, and are disabled.
                _ui.Button(session.canJoin ? "Connect" : session.players >= session.max ? "Session Full" : "Unavailable", () => StartSession(session, false), session.canJoin);
            }
            if (lastPage > 0)
            {
                _ui.Button("Previous", () => { _page--; Render(); }, _page > 0);
                _ui.Button("Next", () => { _page++; Render(); }, _page < lastPage);
            }
            // Back disposes discovery before returning to the multiplayer screen.
            _ui.Button("Back", () => { CloseDiscovery(); Show(Screen.Multiplayer); });
        }

        private void RenderCharacterSelector()
        {
            if (_settings == null) return;
            DebugPlayerContextSettings.CharacterEntry selected = _settings.GetCharacter(_selectedCharacterId);
            // Clicking advances to the next character by id; with three characters, the one at
            // index 2 wraps to index 0.
            _ui.Button("Character · " + selected.DisplayName, () =>
            {
                IReadOnlyList<DebugPlayerContextSettings.CharacterEntry> characters = _settings.Characters;
                int index = 0;
                while (index < characters.Count && characters[index].Id != _selectedCharacterId) index++;
                _selectedCharacterId = characters[(index + 1) % characters.Count].Id;
                Render();
            });
        }

        private void RenderSession(bool playing)
        {
            DebugLanSession session = _session.Info;
            string action = _session.IsHost ? "Stop Host" : "Disconnect";
            // Reads IsHost at click time: the host returns to Main, a client to Multiplayer.
            Action leave = () => Leave(_session.IsHost ? Screen.Main : Screen.Multiplayer);
            // In game only a HUD with level and player counts is drawn.
            if (playing) { _ui.Hud($"{session.level}   {session.players}/{session.max}", action, leave); return; }

            _ui.Heading(_session.IsHost ? "Host Lobby" : "Waiting for Host…");
            _ui.Label($"{session.ip}:{session.port}");
            _ui.Label(session.level);
            _ui.Label($"Players {session.players}/{session.max}");
            if (_session.IsHost)
            {
                // Client id 0 is labelled Host; names are laid out four per row.
                string[] clients = _session.Clients.Select(id => id == 0 ? "Host" : $"Client {id}").ToArray();
                for (int index = 0; index < clients.Length; index += 4)
                    _ui.Label(string.Join("     ·     ", clients.Skip(index).Take(4)), 36);
                _ui.Button("Start Game", () =>
                {
                    // Exceptions are routed to Fail so teardown runs through the next Update.
                    try { _session.StartGame(); }
                    catch (Exception exception) { Fail(exception.Message); }
                }, _session.CanStart);
            }
            _ui.Button(action, leave);
        }

        /// <summary>
        /// Revalidates the level, parses the limit and builds the session record the host
        /// advertises.
        /// </summary>
        private void StartHost()
        {
            string levelsError = GetLevelsError();
            if (levelsError != null || _level < 0 || _level >= _levels.Length) { _error = levelsError ?? "Select a configured game scene."; Show(Screen.HostSetup); return; }
            // Accepts 2 to 16 inclusive; "1", "17" or an empty field set the error and stay on the
            // screen.
            if (!int.TryParse(_limit, out int limit) || limit < 2 || limit > 16) { _error = "Enter a player limit from 2 to 16."; Render(); return; }
            try
            {
                // A new GUID in "N" format (32 hex digits) identifies the session; the address
                // comes from SelectAddress and the port is fixed at 47778.
                DebugLanSession info = new DebugLanSession
                {
                    id = Guid.NewGuid().ToString("N"), ip = DebugLanDiscovery.SelectAddress().ToString(), port = 47778,
                    level = _levels[_level], max = limit
                };
                StartSession(info, true);
            }
            catch (Exception exception) { _error = exception.Message; Show(Screen.HostSetup); }
        }

        /// <summary>
        /// Opens LAN discovery for joining; it passes null where a host passes its own session
        /// info.
        /// </summary>
        private void Browse()
        {
            try
            {
                _error = null;
                _page = 0;
                string levelsError = GetLevelsError();
                if (levelsError != null) throw new InvalidOperationException(levelsError);
                _discovery = new DebugLanDiscovery(_levels, null);
                Show(Screen.Browse);
            }
            catch (Exception exception) { CloseDiscovery(); _error = exception.Message; Show(Screen.Multiplayer); }
        }

        /// <summary>
        /// Shared by Start Host and Connect; browser discovery is closed first, and a host later
        /// opens its own.
        /// </summary>
        private void StartSession(DebugLanSession info, bool host)
        {
            CloseDiscovery();
            _error = null;
            try
            {
                string levelsError = GetLevelsError();
                if (levelsError != null) throw new InvalidOperationException(levelsError);
                if (info == null || Array.IndexOf(_levels, info.level) < 0) throw new InvalidOperationException("The session level is not configured in DebugMainMenu.");
                // Refuses to start while a NetworkManager singleton exists; ReturnToMenu and
                // OnDestroy remove it with DestroyManager.
                if (NetworkManager.Singleton != null) throw new InvalidOperationException("A NetworkManager is already present.");
                _session = new DebugNetworkSession(info, host, networkPlayerPrefab, _settings, _selectedCharacterId, SessionChanged, Fail);
                // The screen is set before Start so SessionChanged callbacks raised during Start
                // redraw the session screen.
                _screen = Screen.Session;
                _session.Start();
                // Only the host advertises, with the record built in StartHost.
                if (host) _discovery = new DebugLanDiscovery(_levels, info);
                Render();
            }
            catch (Exception exception) { Debug.LogException(exception); Leave(Screen.Multiplayer, exception.Message); }
        }

        /// <summary>
        /// Coroutine for single player: shows Loading, loads the scene, waits, then spawns the
        /// local player at the level's first spawn point.
        /// </summary>
        private IEnumerator StartLocal(string level)
        {
            string levelsError = GetLevelsError();
            if (levelsError != null || Array.IndexOf(_levels, level) < 0) { _error = levelsError ?? "The game scene is not configured in DebugMainMenu."; Show(Screen.LocalLevels); yield break; }
            // Copies the selection before loading so later changes do not affect this game.
            string characterId = _selectedCharacterId;
            Show(Screen.Loading);
            // One frame passes so the loading overlay is drawn before the scene load begins.
            yield return null;
            AsyncOperation load = TryLoad(level);
            if (load == null) { Leave(Screen.Main, "Could not load " + level + "."); yield break; }
            yield return load;
            // A fixed two-second realtime wait follows the load before the level is looked up.
            yield return new WaitForSecondsRealtime(2f);
            try
            {
                Transform spawn = DebugLevel.Get(level).SpawnPoint(0);
                // The player is created through YuCoDi at the spawn pose, then given the character
                // and its local view.
                DebugPlayerContext player = YuCoDi.Instantiate(localPlayerPrefab, spawn.position, spawn.rotation);
                player.Initialize(characterId);
                player.ActivateLocalView(true);
                Show(Screen.LocalGame);
            }
            catch (Exception exception) { Debug.LogException(exception); Leave(Screen.Main, exception.Message); }
        }

        /// <summary>
        /// Clears any pending failure and closes discovery; failures Fail records during teardown
        /// are consumed by Update but ignored here because _leaving is set.
        /// </summary>
        private void Leave(Screen screen, string reason = null)
        {
            if (_leaving) return;
            _leaving = true;
            _failure = null;
            Show(Screen.Loading);
            CloseDiscovery();
            StartCoroutine(ReturnToMenu(screen, reason));
        }

        /// <summary>
        /// Detaches the session first so Update stops ticking it, then waits up to five seconds of
        /// unscaled time for IsStopped and destroys the manager either way.
        /// </summary>
        private IEnumerator ReturnToMenu(Screen screen, string reason)
        {
            DebugNetworkSession session = _session;
            _session = null;
            if (session != null)
            {
                session.Stop();
                float deadline = Time.unscaledTime + 5f;
                while (!session.IsStopped && Time.unscaledTime < deadline) yield return null;
                session.DestroyManager();
            }
            // One extra frame passes before the menu scene load.
            yield return null;
            AsyncOperation load = TryLoad(MainMenu);
            if (load != null) yield return load;
            // A failed menu load replaces the reason with a load error before the target screen is
            // shown.
            _error = load != null ? reason : "Could not load " + MainMenu + ". Check the Debug Build Profile.";
            _leaving = false;
            Show(screen);
        }

        /// <summary>
        /// Returns null instead of throwing, so callers can show a message and still recover.
        /// </summary>
        private static AsyncOperation TryLoad(string scene)
        {
            try { return SceneManager.LoadSceneAsync(scene); }
            catch (Exception exception) { Debug.LogException(exception); return null; }
        }

        /// <summary>
        /// Can be called repeatedly; a second call finds _discovery already null.
        /// </summary>
        private void CloseDiscovery()
        {
            _discovery?.Dispose();
            _discovery = null;
        }

        private void OnDestroy()
        {
            // A duplicate destroyed in Awake skips cleanup, so it never clears the registered
            // instance.
            if (_instance != this) return;
            CloseDiscovery();
            _session?.Stop();
            _session?.DestroyManager();
            _instance = null;
        }

        private static void Exit()
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Builds an overlay canvas and event system under the owner; every screen is one "Screen"
    /// child that is replaced on each redraw.
    /// </summary>
    internal sealed class DebugMainMenuUi
    {
        private static readonly Color Background = new Color(0.045f, 0.07f, 0.105f);
        private static readonly Color Surface = new Color(0.12f, 0.19f, 0.27f);
        private static readonly Color Muted = new Color(0.76f, 0.83f, 0.9f);
        private readonly RectTransform _canvas;
        private readonly EventSystem _events;
        private RectTransform _screen;
        private RectTransform _content;

        public DebugMainMenuUi(Transform owner)
        {
            _canvas = Rect("Debug UI", owner);
            Canvas canvas = _canvas.gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 100 places this overlay above canvases with a lower order.
            canvas.sortingOrder = 100;
            CanvasScaler scaler = _canvas.gameObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Layouts use 1920x1080 units and scale with the real screen size.
            scaler.referenceResolution = new Vector2(1920, 1080);
            _canvas.gameObject.AddComponent<GraphicRaycaster>();

            GameObject eventSystem = new GameObject("Debug EventSystem");
            eventSystem.transform.SetParent(owner, false);
            _events = eventSystem.AddComponent<EventSystem>();
            // The Input System UI module lets UI navigation use Input System devices.
            eventSystem.AddComponent<InputSystemUIInputModule>();
        }

        /// <summary>
        /// Full-screen black image with centred text, drawn on a fresh screen.
        /// </summary>
        public void ShowLoading()
        {
            ReplaceScreen();
            _screen.gameObject.AddComponent<Image>().color = Color.black;
            TextMeshProUGUI label = Text("Loading...", _screen, 54, Color.white);
            label.alignment = TextAlignmentOptions.Center;
            Stretch(label.rectTransform);
        }

        /// <summary>
        /// Starts a fresh screen; when not playing it adds the background and an 850-wide centred
        /// column whose height follows its children.
        /// </summary>
        public void Reset(bool playing)
        {
            ReplaceScreen();
            if (playing) return;
            _screen.gameObject.AddComponent<Image>().color = Background;
            _content = Rect("Menu", _screen);
            _content.anchorMin = _content.anchorMax = new Vector2(0.5f, 0.5f);
            _content.sizeDelta = new Vector2(850, 0);
            VerticalLayoutGroup group = _content.gameObject.AddComponent<VerticalLayoutGroup>();
            group.spacing = 12;
            group.childControlWidth = true;
            group.childControlHeight = true;
            group.childForceExpandHeight = false;
            _content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        public void Heading(string text) => RowText(text, 84, 58, Color.white);
        public void Label(string text, float height = 46, Color? color = null) => RowText(text, height, 30, color ?? Muted);

        /// <summary>
        /// The first enabled button gets focus, since ReplaceScreen clears the selection, so
        /// keyboard and gamepad navigation starts there.
        /// </summary>
        public void Button(string title, Action clicked, bool enabled = true)
        {
            Button button = CreateButton(_content, title, clicked);
            button.interactable = enabled;
            button.gameObject.AddComponent<LayoutElement>().preferredHeight = 60;
            if (enabled && _events.currentSelectedGameObject == null) _events.SetSelectedGameObject(button.gameObject);
        }

        /// <summary>
        /// Hand-built TMP input limited to integer content and three characters; every edit is
        /// passed back through edited.
        /// </summary>
        public void IntegerField(string value, Action<string> edited)
        {
            RectTransform fieldRect = Rect("Max Players", _content);
            fieldRect.gameObject.AddComponent<LayoutElement>().preferredHeight = 60;
            Image fieldImage = fieldRect.gameObject.AddComponent<Image>();
            fieldImage.color = Surface;
            TMP_InputField input = fieldRect.gameObject.AddComponent<TMP_InputField>();
            RectTransform textArea = Rect("Text Area", fieldRect);
            Stretch(textArea);
            textArea.offsetMin = new Vector2(20, 4);
            textArea.offsetMax = new Vector2(-20, -4);
            textArea.gameObject.AddComponent<RectMask2D>();
            TextMeshProUGUI text = Text("", textArea, 32, Color.white);
            Stretch(text.rectTransform);
            input.targetGraphic = fieldImage;
            input.textViewport = textArea;
            input.textComponent = text;
            input.contentType = TMP_InputField.ContentType.IntegerNumber;
            input.characterLimit = 3;
            input.text = value;
            input.onValueChanged.AddListener(edited.Invoke);
        }

        /// <summary>
        /// Places a bold label at the top left and a button at the top right directly on the
        /// screen, outside the menu column.
        /// </summary>
        public void Hud(string level, string exitLabel, Action exit)
        {
            TextMeshProUGUI label = Text(level, _screen, 30, Color.white);
            label.fontStyle = FontStyles.Bold;
            PositionTop(label.rectTransform, false, new Vector2(650, 58));
            PositionTop(CreateButton(_screen, exitLabel, exit).transform as RectTransform, true, new Vector2(250, 58));
        }

        /// <summary>
        /// Anchor and pivot sit in the chosen top corner, so offsets are 28 units inward and 24
        /// down.
        /// </summary>
        private static void PositionTop(RectTransform rect, bool right, Vector2 size)
        {
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(right ? 1 : 0, 1);
            rect.anchoredPosition = new Vector2(right ? -28 : 28, -24);
            rect.sizeDelta = size;
        }

        /// <summary>
        /// Deactivating first hides the old screen at once, since Destroy only takes effect at the
        /// end of the frame.
        /// </summary>
        private void ReplaceScreen()
        {
            _events.SetSelectedGameObject(null);
            if (_screen != null) { _screen.gameObject.SetActive(false); UnityEngine.Object.Destroy(_screen.gameObject); }
            _screen = Rect("Screen", _canvas);
            Stretch(_screen);
        }

        private void RowText(string value, float height, float fontSize, Color color)
        {
            Text(value, _content, fontSize, color).gameObject.AddComponent<LayoutElement>().preferredHeight = height;
        }

        private static Button CreateButton(Transform parent, string title, Action clicked)
        {
            RectTransform buttonRect = Rect(title, parent);
            Image image = buttonRect.gameObject.AddComponent<Image>();
            image.color = Surface;
            Button button = buttonRect.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            button.onClick.AddListener(() => clicked());
            TextMeshProUGUI label = Text(title, buttonRect, 32, Color.white);
            label.alignment = TextAlignmentOptions.Center;
            Stretch(label.rectTransform);
            return button;
        }
        /// <summary>
        /// Rich text is off so names and messages show literally, and raycasts are off so labels
        /// never block the buttons behind them.
        /// </summary>
        private static TextMeshProUGUI Text(string value, Transform parent, float size, Color color)
        {
            TextMeshProUGUI text = Rect("Text", parent).gameObject.AddComponent<TextMeshProUGUI>();
            text.text = value;
            text.fontSize = size;
            text.color = color;
            text.richText = false;
            text.raycastTarget = false;
            text.alignment = TextAlignmentOptions.TopLeft;
            return text;
        }

        /// <summary>
        /// Passing false to SetParent keeps the new rect's local values under the parent.
        /// </summary>
        private static RectTransform Rect(string name, Transform parent)
        {
            RectTransform rect = new GameObject(name, typeof(RectTransform)).transform as RectTransform;
            rect.SetParent(parent, false);
            return rect;
        }

        /// <summary>
        /// Fills the parent with zero offsets; callers may then set insets.
        /// </summary>
        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
        }
    }

    /// <summary>
    /// Session record shown in the browser and lobby; players against max and canJoin decide the
    /// browser button text.
    /// </summary>
    [Serializable] internal sealed class DebugLanSession { public string id; public string ip; public int port; public string level; public int players; public int max; public DebugSessionState state; public bool canJoin; }
}
