/*
 * Runs the in-game NGUI menu for both online and offline play. Awake picks the room source, and
 * each frame Update mirrors that room's paused flag into either the paused window or the HUD
 * window. Clicks in the paused and end-of-game windows become room calls such as spawning,
 * resuming or leaving. Every window change goes through the SetPanel coroutine, which queues
 * transitions behind a busy flag and records currentPanel; Update reads currentPanel to stop while
 * loading or after the game ends. Gameplay code sets HP, ammo, wave and pickup labels through the
 * static Instance, and options widgets are loaded from and saved to PlayerPrefs.
 */
using ArabicSupport;
using I2.Loc;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NGUIGameMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy. The static setters below dereference it
    /// directly, so they need a live menu in the scene.
    /// </summary>
    public static NGUIGameMenu Instance;

    // Online / offline
    private RoomMultiplayerMenu room;
    /// <summary>
    /// Awake resolves both room components, and GlobalManager.Instance.OnlineGame decides which one
    /// each method reads.
    /// </summary>
    private RoomSingleplayerMenu roomSP;
    
    public Camera hudCamera;

    // InGame panels
    public UIWindow hudPanel;
    /// <summary>
    /// Update compares currentPanel against these windows by reference to decide whether its
    /// per-frame logic runs.
    /// </summary>
    public UIWindow pausedPanel;
    public UIWindow loadingPanel;
    public UIWindow endMpPanelWin;
    public UIWindow endMpPanelLose;

    public UIWindow endSpPanelWin;
    public UIWindow endSpPanelLose;

    // Paused panel
    public GameObject playerListTableObj;
    public GameObject optionsObj;
    public GameObject missionInfoObj;

    // Endgame
    public UILabel gameEndedWinLabel;
    public UILabel gameEndedLoseLabel;

    public UILabel gameEndedSpWinLabel;
    public UILabel gameEndedSpLoseLabel;

    // In-game menu
    public GameObject inGameTeamScoreView;
    public GameObject inGameInfoView;

    public UILabel inGameBlueScoreLabel;
    public UILabel inGameRedScoreLabel;
    public UILabel inGameInfoLabel;

    // Player stats
    public GameObject statsObj;
    public UILabel hpLabel;
    public UILabel ammoLabel;
    public UILabel waveLabel;

    // Settings
    public UISlider optionsVolumeSlider;
    public UISlider optionsSensitivitySlider;
    public UIToggle optionsLowQualityButton;
    public UIToggle optionsMediumQualityButton;
    public UIToggle optionsHighQualityButton;
    public UIToggle optionsChatToggle;
    public UIToggle joystickLeftToggle;
    public UIToggle joystickRightToggle;
    public UIToggle autoAimChatToggle;

    // Room / Mission info
    public UILabel roomLabelName;
    public UILabel missionInfoLabel;

    // Lower label interface
    public UILabel lowerInfoLabel;
    public UIButton pickupButton;

    // Actions info label
    public UILabel actionsInfoLabel;

    // Buttons & buttons texts
    public List<UIButton> menuButtons = new List<UIButton>();

    /// <summary>
    /// The last state passed to UpdateButtonNamesState. Update checks it for CHAT or OPTIONS to
    /// restore the normal buttons when a pause starts, and to skip table refreshes while those
    /// views are open.
    /// </summary>
    private MenuState currentMenuState;
    /// <summary>
    /// The _JOIN states are used before the local player has spawned and put "Join" in the first
    /// slot. The plain states replace it with "Resume".
    /// </summary>
    public enum MenuState
    {
        NONE,
        MENU_DEAD_MATCH,
        MENU_DEAD_MATCH_JOIN,

        MENU_TEAM_DEAD_MATCH,
        MENU_TEAM_DEAD_MATCH_JOIN,

        MENU_CHAT,
        MENU_OPTIONS
    }

    // Paused menu close & continue
    private UIWindow currentPanel;
    /// <summary>
    /// The last room paused value seen. Update acts only when the room's flag differs from it, so a
    /// window switch happens once per change rather than every frame.
    /// </summary>
    private bool isPausedCache;
    /// <summary>
    /// Set by leave and restart clicks; once true, Update returns immediately.
    /// </summary>
    private bool leaving;

    // Players table
    public List<PlayerListEntry> playerListTable = new List<PlayerListEntry>();

    public enum EInGameMenuState
    {
        TEAM_SCORE_VIEW,
        INFO_VIEW,
        NONE
    }
    /// <summary>
    /// Tracks which in-game view is active; SetInGameState returns early when asked for this same
    /// value.
    /// </summary>
    private EInGameMenuState inGameState = EInGameMenuState.NONE;

    // Game mode
    private string gameMode = string.Empty;
    private MissionsManager missionsManager;

    // Mission / Room refresh
    private float refreshTableTimer;

    // MP
    private List<PhotonPlayer> playersTeam1 = new List<PhotonPlayer>();
    private List<PhotonPlayer> playersTeam2 = new List<PhotonPlayer>();
    private List<PhotonPlayer> playersWaiting = new List<PhotonPlayer>();

    // SP
    private List<GameManager.Player> playersTeam1_offline = new List<GameManager.Player>();
    /// <summary>
    /// Offline counterparts of the team lists, refilled the same way.
    /// </summary>
    private List<GameManager.Player> playersTeam2_offline = new List<GameManager.Player>();
    private List<GameManager.Player> playersWaiting_offline = new List<GameManager.Player>();

    /// <summary>
    /// One row of the paused-screen player table. Serializable so the rows can be wired in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class PlayerListEntry
    {
        public GameObject obj;
        public UILabel playerNameLabel;
        public UILabel killsLabel;
        public UILabel deathsLabel;
        public UILabel pingLabel;
        public UITexture rankTexture;
    }

    /// <summary>
    /// Set by any Join or team click. It picks Resume versus Join and the button count for the chat
    /// and options layouts.
    /// </summary>
    private bool joinedGame;
    /// <summary>
    /// Lock shared by all SetPanel coroutines so only one transition runs at a time.
    /// </summary>
    private bool settingPanelBusy = false;

    /// <summary>
    /// Latch set by the pickup button and reported through SetLowerInfoText. It is reset only when
    /// that method receives empty text.
    /// </summary>
    private bool pickupWeaponPressed = false;
    /// <summary>
    /// Accumulates frame time while lower text is shown, delaying the pickup button's appearance.
    /// </summary>
    private float pickupShowTimer = 0f;

    // Init
    void Awake()
    {
        // Set first so other objects' Start or Update can reach the menu through the static
        // accessors.
        Instance = this;

        // Kept for the offline table and the paused-interface choice, which both branch on the
        // current mission type.
        missionsManager = GlobalManager.Instance.missions;

        // Always set game state to running
        Time.timeScale = 1f;

        // Get room instance
        GameObject _RoomSelector = GameObject.Find("RoomSelector");
        OnlineOfflineGOSelect roomPersistent = _RoomSelector.GetComponent<OnlineOfflineGOSelect>();

        // Both components are fetched whatever the mode; only the one matching OnlineGame is used
        // later.
        room = roomPersistent.onlineObj.GetComponent<RoomMultiplayerMenu>();
        roomSP = roomPersistent.offlineObj.GetComponent<RoomSingleplayerMenu>();

        // Online, the mode comes from the Photon room's custom properties and is cast to string.
        if(GlobalManager.Instance.OnlineGame)
            gameMode = (string)PhotonNetwork.room.customProperties["GameMode"];
        else
            gameMode = GameManager.gameMode;

        // In DM the label is the room name plus a kill target online, for example "Arena\nVictory
        // at 20 score", and just a newline offline.
        if (gameMode == "DM")
        {
            roomLabelName.text = (GlobalManager.Instance.OnlineGame ? PhotonNetwork.room.name : string.Empty) + "\n" + (GlobalManager.Instance.OnlineGame ? "Victory at " + room.GetWinNeededKills(gameMode) + " score" : string.Empty);
        }
        else // Challenges
        {
            // The wave count text depends on PhotonNetwork.offlineMode, not on OnlineGame: 8 waves
            // in offline mode, 10 otherwise.
            if (PhotonNetwork.offlineMode)
                roomLabelName.text = (GlobalManager.Instance.OnlineGame ? PhotonNetwork.room.name : string.Empty) + "\n" + "Clear 8 Zombie Waves!";
            else
                roomLabelName.text = (GlobalManager.Instance.OnlineGame ? PhotonNetwork.room.name : string.Empty) + "\n" + "Clear 10 Zombie Waves!";
        }

        // Init zombies wave UI
        SetWaveLabelText(string.Empty);

        // Init player menu state
        SetInGameState(EInGameMenuState.NONE);
    }

    // Use this for initialization
    void Start()
    {
        // Set random seed
        UnityEngine.Random.InitState((int)Time.realtimeSinceStartup + DateTime.Now.Second + DateTime.Now.Millisecond + DateTime.Now.Minute);

        // Remove lower label text
        lowerInfoLabel.text = string.Empty;

        // Start to hide pickup button
        NGUITools.SetActive(pickupButton.gameObject, false);

        // Remove actions text
        actionsInfoLabel.text = string.Empty;

        // Runs DelayStart after 0.01 seconds, so settings and the first window are applied after
        // every Start has run. The method is called by name, so renaming it breaks this call.
        Invoke("DelayStart", 0.01f);

        // Update paused menu
        if(gameMode == "DM" || GlobalManager.Instance.OnlineGame == false) // Challenges or online DM
        {
            // Any offline game, and online DM, use the DM button set. That includes an offline
            // "DOOM" game, because the first test matches.
            UpdateButtonNamesState(MenuState.MENU_DEAD_MATCH_JOIN);
        }
        else if(gameMode == "TDM" || gameMode == "DOOM") // Online TDM or Challenge DOOM
        {
            // Online TDM or DOOM gets the team layout. Any other online mode changes no buttons
            // and currentMenuState stays NONE.
            UpdateButtonNamesState(MenuState.MENU_TEAM_DEAD_MATCH_JOIN);
        }

        // Chooses between the player table and mission info, depending on online state and mission
        // type.
        UpdatePausedInterface(false);
    }

    // Short delay before enabling menu interface
    void DelayStart()
    {
        // Set all saved player settings to interface
        RefreshPlayerSettings();
        
        // Display paused view
        isPausedCache = GlobalManager.Instance.OnlineGame ? room.isPaused : roomSP.isPaused;
        // Seeds the cache from the active room, so Update sees no change on its first frame and
        // does not repeat this transition.
        if (isPausedCache)
        {
            // Instant show with no fade. currentPanel is normally still null here, so nothing is
            // hidden.
            StartCoroutine(SetPanel(pausedPanel, currentPanel, true));
            // Fills the table now because the online timer path only runs in later Updates, and
            // offline there is no timer at all.
            UpdatePlayersTable();
        }
        else
        {
            // Not paused, so the HUD is shown instantly instead.
            StartCoroutine(SetPanel(hudPanel, currentPanel, true));
        }
    }

    // Configure settings from saved data
    private void RefreshPlayerSettings()
    {
        // Set volume saved audio
        if (PlayerPrefs.HasKey("Volume"))
        {
            // Volume is restored only when saved; otherwise the slider and AudioListener keep
            // their current values.
            optionsVolumeSlider.value = PlayerPrefs.GetFloat("Volume");
            AudioListener.volume = optionsVolumeSlider.value;
        }
        
        // Set sensitivity saved sensitivity
        optionsSensitivitySlider.value = 0.5f;
        if (PlayerPrefs.HasKey("Sensitivity"))
        {
            optionsSensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity");
        }

        // Set quality settings
        string[] names = QualitySettings.names;
        int minQuality = 0;
        // Maps the three toggles onto the quality list. With 6 levels: low = 0, mid = 6/2 = 3,
        // high = 5. If the live level is 1, no toggle is on.
        int midQuality = names.Length / 2;
        int maxQuality = names.Length - 1;

        // The toggles reflect the live QualitySettings level, not the "Quality" key that
        // OnQualityToggleChange saves.
        optionsLowQualityButton.value = minQuality == QualitySettings.GetQualityLevel();
        optionsMediumQualityButton.value = midQuality == QualitySettings.GetQualityLevel();
        optionsHighQualityButton.value = maxQuality == QualitySettings.GetQualityLevel();

        // Set chat enable
        int chatEnable = 1;
        if (PlayerPrefs.HasKey("ChatEnable"))
        {
            // Missing or positive values mean chat is enabled; 0 disables it.
            chatEnable = PlayerPrefs.GetInt("ChatEnable", 1);
        }
        optionsChatToggle.value = chatEnable > 0;

        // Set joystick left-right
        int joystickLeft = 1;
        if (PlayerPrefs.HasKey("JoystickLeft"))
        {
            joystickLeft = PlayerPrefs.GetInt("JoystickLeft", 1);
        }
        // Left and right toggles are always set as opposites, defaulting to left.
        joystickLeftToggle.value = joystickLeft > 0;
        joystickRightToggle.value = !(joystickLeft > 0);

        // Set auto aim
        int autoAim = 1;
        if (PlayerPrefs.HasKey("AutoAim"))
        {
            autoAim = PlayerPrefs.GetInt("AutoAim", 1);
        }
        autoAimChatToggle.value = autoAim > 0;
        // Pushes the loaded auto aim choice to the global flag, so gameplay matches the toggle
        // from the start.
        GlobalManager.AUTO_AIM = autoAimChatToggle.value;
    }

    void OnDestroy()
    {
        // Clears the static reference so later static calls do not reach a destroyed menu.
        Instance = null;
    }

    // Called every frame
    void Update()
    {
        // Nothing if we are loading pool
        if (currentPanel == loadingPanel)
            return;
        
        // Stop logic if we leaving room
        if(leaving)
            return;

        // Stop logic if exit panel is open
        if (currentPanel == endMpPanelWin || currentPanel == endMpPanelLose || currentPanel == endSpPanelWin || currentPanel == endSpPanelLose)
            return;

        // Handle panels state if we are playing
        if (GlobalManager.Instance.OnlineGame)
        {
            // Online
            if (isPausedCache != room.isPaused && !room.roundEnded)
            {
                // Cache state
                isPausedCache = room.isPaused;

                // Reached only when the room's paused flag has changed while the round is still
                // running; after roundEnded, pause changes no longer switch windows.
                if (isPausedCache)
                {
                    // Reset buttons if we was in-chat when paused
                    if (currentMenuState == MenuState.MENU_CHAT || currentMenuState == MenuState.MENU_OPTIONS)
                    {
                        // A pause arriving while chat or options was open brings back the table
                        // view and the buttons that match the game mode and joinedGame.
                        UpdatePausedInterface(false);
                        MenuState pausedState = GetPausedMenuStateFromGameMode();
                        UpdateButtonNamesState(pausedState);
                    }

                    // Show actual paused panel
                    StartCoroutine(SetPanel(pausedPanel, currentPanel, true));
                    // Refreshes the table immediately on pausing instead of waiting for the timer.
                    UpdatePlayersTable();
                }
                else
                {
                    StartCoroutine(SetPanel(hudPanel, currentPanel, true));
                }
            }

            // Update frame info if paused
            if (isPausedCache)
            {
                // Online paused refresh: the timer counts down by frame time, then resets to 1
                // second and refreshes. The refresh frame does not subtract, so the interval is
                // about one second plus one frame.
                if (refreshTableTimer > 0f)
                {
                    refreshTableTimer -= Time.deltaTime;
                }
                else
                {
                    refreshTableTimer = 1.0f;
                    // Skipped while options or chat is shown, because the table is hidden then.
                    if(currentMenuState != MenuState.MENU_CHAT && currentMenuState != MenuState.MENU_OPTIONS)
                        UpdatePlayersTable();
                }
            }
        }
        else
        {
            // Offline
            if (isPausedCache != roomSP.isPaused && !roomSP.roundEnded)
            {
                // Cache state
                isPausedCache = roomSP.isPaused;

                // Offline mirror of the online edge handling. There is no periodic refresh
                // offline, so the table updates only when a pause starts.
                if (isPausedCache)
                {
                    // Reset buttons if we was in-chat when paused
                    if (currentMenuState == MenuState.MENU_CHAT || currentMenuState == MenuState.MENU_OPTIONS)
                    {
                        UpdatePausedInterface(false);
                        MenuState pausedState = GetPausedMenuStateFromGameMode();
                        UpdateButtonNamesState(pausedState);
                    }

                    // Show actual paused panel
                    StartCoroutine(SetPanel(pausedPanel, currentPanel, true));
                    UpdatePlayersTable();
                }
                else
                {
                    // Unpausing returns to the HUD instantly.
                    StartCoroutine(SetPanel(hudPanel, currentPanel, true));
                }
            }
        }
    }

    // Handle button mouse click
    public void OnClick()
    {
        // UIButton.current is the button raising this NGUI click. Its GameObject name is the
        // runtime name assigned in UpdateButtonNamesState, which the handlers compare.
        GameObject buttonObj = UIButton.current.gameObject;
        // Routing uses the name of the button's direct parent, so each button must sit directly
        // under an object named exactly as below.
        GameObject panelObj = UIButton.current.transform.parent.gameObject;
        string buttonName = buttonObj.name;
        string panelName = panelObj.name;

        // Paused menu
        if (panelName == "PausedPanel")
        {
            HandlePausedPanelClick(buttonName);
        }
        else if(panelName == "Options")
        {
            HandleOptionsClick(buttonName);
        }
        else if(panelName == "EndPanelSPWin")
        {
            HandleEndSPWinClick(buttonName);
        }
        else if (panelName == "EndPanelSPLose")
        {
            HandleEndSPLoseClick(buttonName);
        }
        else if (panelName == "EndPanelMPWin")
        {
            HandleEndMPWinClick(buttonName);
        }
        else if (panelName == "EndPanelMPLose")
        {
            HandleEndMPLoseClick(buttonName);
        }
    }

    private void HandlePausedPanelClick(string buttonName)
    {
        // Online and offline rooms expose different spawn calls, so paused clicks are split by
        // mode.
        if (GlobalManager.Instance.OnlineGame)
        {
            HandlePausedPanelButtonPressed_Online(buttonName);
        }
        else
        {
            HandlePausedPanelButtonPressed_Offline(buttonName);
        }
    }

    // Online
    private void HandlePausedPanelButtonPressed_Online(string buttonText)
    {
        /***************** DEATHMATCH SELECTION *****************/
        if (buttonText == "Join") // Normal DM
        {
            // Reads the room's own gameMode for TDM but this menu's copy for DOOM. In team modes
            // Join spawns through SpawnPlayerTDM(true), the same call as "Team A".
            if (room.gameMode == "TDM" || gameMode == "DOOM")
            {
                room.SpawnPlayerTDM(true);
                this.joinedGame = true;
                UpdateButtonNamesState(MenuState.MENU_TEAM_DEAD_MATCH);
            }
            else
            {
                room.SpawnPlayerDM();
                this.joinedGame = true;
                UpdateButtonNamesState(MenuState.MENU_DEAD_MATCH);
            }
        }

        /***************** TEAM DEATHMATCH SELECTION *****************/
        else if (buttonText == "Team A")
        {
            // true spawns on the first team, false on the second, as the Team B branch below
            // shows.
            room.SpawnPlayerTDM(true);
            this.joinedGame = true;
            UpdateButtonNamesState(MenuState.MENU_TEAM_DEAD_MATCH);
        }
        else if (buttonText == "Team B")
        {
            room.SpawnPlayerTDM(false);
            this.joinedGame = true;
            UpdateButtonNamesState(MenuState.MENU_TEAM_DEAD_MATCH);
        }

        /* MAIN BUTTONS */
        else if (buttonText == "Options")
        {
            UpdatePausedInterface(true);
            UpdateButtonNamesState(MenuState.MENU_OPTIONS);
        }
        else if (buttonText == "Leave Room")
        {
            // m_LeaveRoom guards against a second LeaveRoom from repeated clicks; the loading
            // window then fades in.
            if (!room.m_LeaveRoom)
            {
                room.LeaveRoom();
                leaving = true;
                StartCoroutine(SetPanel(loadingPanel, currentPanel));
            }
        }
        else if (buttonText == "Send") // Message sended
        {
            
        }
        else if (buttonText == "Back") // Back on chat
        {
            // Leaves options or chat and restores the table and buttons for the current mode and
            // joinedGame.
            UpdatePausedInterface(false);
            MenuState pausedState =  GetPausedMenuStateFromGameMode();
            UpdateButtonNamesState(pausedState);
        }
        else if (buttonText == "Resume") // Resume battle
        {
            // Resume only clears the room's pause once the player has joined; Update then sees the
            // change and shows the HUD on the next frame.
            if (room.joinedBattle == true)
                room.isPaused = false;
        }
    }

    // Offline
    private void HandlePausedPanelButtonPressed_Offline(string buttonText)
    {
        /***************** DEATHMATCH SELECTION *****************/
        if (buttonText == "Join") // Normal DM
        {
            // Offline, Join always calls SpawnPlayer_SP and switches to the DM button set,
            // whatever the game mode.
            roomSP.SpawnPlayer_SP();
            this.joinedGame = true;
            UpdateButtonNamesState(MenuState.MENU_DEAD_MATCH);
        }

        /* MAIN BUTTONS */
        else if (buttonText == "Options")
        {
            UpdatePausedInterface(true);
            UpdateButtonNamesState(MenuState.MENU_OPTIONS);
        }
        else if (buttonText == "Leave Room")
        {
            // The same double-leave guard as online, using the offline room.
            if (!roomSP.m_LeaveRoom)
            {
                roomSP.LeaveRoom();
                leaving = true;
                StartCoroutine(SetPanel(loadingPanel, currentPanel));
            }
        }
        else if (buttonText == "Send") // Message sended
        {

        }
        else if (buttonText == "Back") // Back on chat
        {
            UpdatePausedInterface(false);
            MenuState pausedState = GetPausedMenuStateFromGameMode();
            UpdateButtonNamesState(pausedState);
        }
        else if (buttonText == "Resume") // Resume battle
        {
            // As online, pause is cleared only for a joined player, and Update switches to the
            // HUD.
            if(roomSP.joinedBattle == true)
                roomSP.isPaused = false;
        }
    }

    private void HandleOptionsClick(string buttonName)
    {
        
    }
    private void HandleEndSPWinClick(string buttonName)
    {
        // Both Leave and Continue leave whichever room is active and fade in the loading window.
        if (buttonName == "LeaveButton")
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                room.LeaveRoom();
                leaving = true;
            }
            else
            {
                roomSP.LeaveRoom();
                leaving = true;
            }

            StartCoroutine(SetPanel(loadingPanel, currentPanel));
        }
        else if (buttonName == "ContinueButton")
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                room.LeaveRoom();
                leaving = true;
            }
            else
            {
                roomSP.LeaveRoom();
                leaving = true;
            }

            StartCoroutine(SetPanel(loadingPanel, currentPanel));
        }
    }

    /// <summary>
    /// The lose window offers a restart in addition to the same two leave buttons.
    /// </summary>
    private void HandleEndSPLoseClick(string buttonName)
    {
        if (buttonName == "LeaveButton")
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                room.LeaveRoom();
                leaving = true;
            }
            else
            {
                roomSP.LeaveRoom();
                leaving = true;
            }

            StartCoroutine(SetPanel(loadingPanel, currentPanel));
        }
        else if (buttonName == "ContinueButton")
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                room.LeaveRoom();
                leaving = true;
            }
            else
            {
                roomSP.LeaveRoom();
                leaving = true;
            }

            StartCoroutine(SetPanel(loadingPanel, currentPanel));
        }
        else if (buttonName == "RestartButton")
        {
            // Restart shows loading instantly and sets leaving so Update stops. It then reloads
            // the current scene asynchronously without calling LeaveRoom.
            StartCoroutine(SetPanel(loadingPanel, currentPanel, true));

            leaving = true;
            Application.LoadLevelAsync(Application.loadedLevel);
        }
    }

    /// <summary>
    /// The multiplayer end windows handle only LeaveButton; other button names do nothing.
    /// </summary>
    private void HandleEndMPWinClick(string buttonName)
    {
        if (buttonName == "LeaveButton")
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                room.LeaveRoom();
                leaving = true;
                StartCoroutine(SetPanel(loadingPanel, currentPanel));
            }
            else
            {
                roomSP.LeaveRoom();
                leaving = true;
                StartCoroutine(SetPanel(loadingPanel, currentPanel));
            }
        }
    }

    private void HandleEndMPLoseClick(string buttonName)
    {
        if (buttonName == "LeaveButton")
        {
            if (GlobalManager.Instance.OnlineGame)
            {
                room.LeaveRoom();
                leaving = true;
                StartCoroutine(SetPanel(loadingPanel, currentPanel));
            }
            else
            {
                roomSP.LeaveRoom();
                leaving = true;
                StartCoroutine(SetPanel(loadingPanel, currentPanel));
            }
        }
    }

    /// <summary>
    /// Uses the same mode test as Start, plus joinedGame. Offline, or in DM, it returns DM or
    /// DM_JOIN; online TDM or DOOM returns the team states; any other online mode returns NONE,
    /// which hides every button.
    /// </summary>
    private MenuState GetPausedMenuStateFromGameMode()
    {
        MenuState pausedState = MenuState.NONE;
        if (gameMode == "DM" || GlobalManager.Instance.OnlineGame == false)
        {
            pausedState = joinedGame ? MenuState.MENU_DEAD_MATCH : MenuState.MENU_DEAD_MATCH_JOIN;
        }
        else if (gameMode == "TDM" || gameMode == "DOOM")
        {
            pausedState = joinedGame ? MenuState.MENU_TEAM_DEAD_MATCH : MenuState.MENU_TEAM_DEAD_MATCH_JOIN;
        }

        return pausedState;
    }

    // Editor (NGUI GUI) callback functions
    private void UpdateButtonNamesState(MenuState state)
    {
        // Button GameObjects are renamed, not just relabelled, because OnClick handlers compare
        // against the name and the localization lookup uses it as the term.
        currentMenuState = state;
        
        // Set button texts by state
        int NUM_BUTTONS_TO_ENABLE = 0;

        // NONE matches no case, so the count stays 0 and all buttons are hidden.
        switch (currentMenuState)
        {
            case MenuState.MENU_DEAD_MATCH_JOIN:
                NUM_BUTTONS_TO_ENABLE = 3;
                menuButtons[0].name = "Join";
                menuButtons[1].name = "Options";
                menuButtons[2].name = "Leave Room";
                break;
            case MenuState.MENU_DEAD_MATCH:
                NUM_BUTTONS_TO_ENABLE = 3;
                menuButtons[0].name = "Resume";
                menuButtons[1].name = "Options";
                menuButtons[2].name = "Leave Room";
                break;
            case MenuState.MENU_TEAM_DEAD_MATCH_JOIN:
                NUM_BUTTONS_TO_ENABLE = 3;
                menuButtons[0].name = "Join";
                menuButtons[1].name = "Options";
                menuButtons[2].name = "Leave Room";
                break;
            case MenuState.MENU_TEAM_DEAD_MATCH:
                NUM_BUTTONS_TO_ENABLE = 3;
                menuButtons[0].name = "Resume";
                menuButtons[1].name = "Options";
                menuButtons[2].name = "Leave Room";
                break;
            case MenuState.MENU_CHAT:
                // Chat adds a Resume button only after joining: 4 buttons instead of 3.
                if (joinedGame)
                {
                    NUM_BUTTONS_TO_ENABLE = 4;
                    menuButtons[0].name = "Send";
                    menuButtons[1].name = "Back";
                    menuButtons[2].name = "Resume";
                    menuButtons[3].name = "Leave Room";
                }
                else
                {
                    NUM_BUTTONS_TO_ENABLE = 3;
                    menuButtons[0].name = "Send";
                    menuButtons[1].name = "Back";
                    menuButtons[2].name = "Leave Room";
                }
                break;
            case MenuState.MENU_OPTIONS:
                // Example: options before joining gives Back and Leave Room in slots 0–1, and
                // slots 2–5 are deactivated below.
                if (joinedGame)
                {
                    NUM_BUTTONS_TO_ENABLE = 3;
                    menuButtons[0].name = "Back";
                    menuButtons[1].name = "Resume";
                    menuButtons[2].name = "Leave Room";
                }
                else
                {
                    NUM_BUTTONS_TO_ENABLE = 2;
                    menuButtons[0].name = "Back";
                    menuButtons[1].name = "Leave Room";
                }
                break;
        }

        // Disable / enable buttons
        for (int i = 0; i < 6; ++i)
        {
            // Assumes menuButtons holds at least six entries; slots at or past the count are
            // deactivated.
            menuButtons[i].gameObject.SetActive(i < NUM_BUTTONS_TO_ENABLE);
        }

        // Buttons text string
        for (int i = 0; i < NUM_BUTTONS_TO_ENABLE; ++i)
        {
            // The true argument includes inactive children, so a label is found even on a button
            // that was just enabled.
            menuButtons[i].GetComponentInChildren<UILabel>(true).text = ScriptLocalization.Get(menuButtons[i].name);
        }
    }

    // Update players table interface ------------
    private void UpdatePlayersTable()
    {
        // Dispatches on the mode chosen at load, because online reads Photon properties and
        // offline reads GameManager players.
        if(GlobalManager.Instance.OnlineGame)
        {
            UpdatePlayersTable_Online();
        }
        else
        {
            UpdatePlayersTable_Offline();
        }
    }

    // Online
    private void UpdatePlayersTable_Online()
    {
        // Only DM, TDM and DOOM fill the table; any other online mode leaves the rows as they
        // were.
        List<PhotonPlayer> playersList = room.allPlayers;

        // Deathmatch mode, display all players
        if (gameMode == "DM")
        {
            // Enable only used player slots
            for (int i = 0; i < playerListTable.Count; ++i)
            {
                // DM shows one row per player, starting at index 0, with no header.
                playerListTable[i].obj.SetActive(i < playersList.Count);
            }

            // Update players
            for (int i = 0; i < playersList.Count; ++i)
            {
                PhotonPlayer teamPlayer = playersList[i];

                playerListTable[i].playerNameLabel.text = teamPlayer.name;

                // Spectators, identified by the "TeamName" property, keep a name but show blank
                // stats.
                bool isSpectator = (string)teamPlayer.customProperties["TeamName"] == "Spectators";
                if (isSpectator)
                {
                    // Clean values
                    playerListTable[i].killsLabel.text = string.Empty;
                    playerListTable[i].deathsLabel.text = string.Empty;
                    playerListTable[i].pingLabel.text = string.Empty;
                }
                else
                {
                    // A missing property counts as 0; a present one must hold an int, or the cast
                    // throws.
                    int kills = teamPlayer.customProperties["Kills"] != null ? (int)teamPlayer.customProperties["Kills"] : 0;
                    int deaths = teamPlayer.customProperties["Deaths"] != null ? (int)teamPlayer.customProperties["Deaths"] : 0;
                    int ping = teamPlayer.customProperties["Ping"] != null ? (int)teamPlayer.customProperties["Ping"] : 0;

                    playerListTable[i].killsLabel.text = kills.ToString();
                    playerListTable[i].deathsLabel.text = deaths.ToString();
                    // A ping of 0, including a missing one, is shown as blank rather than "0".
                    playerListTable[i].pingLabel.text = ping > 0 ? ping.ToString() : string.Empty;
                }
            }
        }
        // Team modes, display in-game players on top, waiting players on bottom
        else if (gameMode == "TDM" || gameMode == "DOOM")
        {
            // Players are grouped by comparing their "TeamName" property with the room's two team
            // names.
            string team_1_name = room.team_1.teamName;
            string team_2_name = room.team_2.teamName;

            // Refresh lists
            playersTeam1.Clear();
            playersTeam2.Clear();
            playersWaiting.Clear();

            // Setup players on lists
            for (int i = 0; i < playersList.Count; ++i)
            {
                PhotonPlayer teamPlayer = playersList[i];

                if ((string)teamPlayer.customProperties["TeamName"] == team_1_name)
                {
                    playersTeam1.Add(teamPlayer);
                }
                else if ((string)teamPlayer.customProperties["TeamName"] == team_2_name)
                {
                    playersTeam2.Add(teamPlayer);
                }
                else
                {
                    // Anyone on neither team, spectators included, is listed under Waiting.
                    playersWaiting.Add(teamPlayer);
                }
            }
            
            // 2 headers: INGAME (team 1, then team 2) - WAITING
            // N players per list
            int playersInGame = playersTeam1.Count + playersTeam2.Count;
            // Each non-empty section takes a header row plus one row per player. Example: 3 + 2 in
            // game and 1 waiting gives (1 + 5) + (1 + 1) = 8 rows.
            int totalUsedLabels = (playersInGame > 0 ? 1 + playersInGame : 0) + (playersWaiting.Count > 0 ? 1 + playersWaiting.Count : 0);
            for (int i = 0; i < playerListTable.Count; ++i)
            {
                playerListTable[i].obj.SetActive(i < totalUsedLabels);
            }

            int counter = 0;

            // Update all players on team 1 and team 2
            if (playersInGame > 0)
            {
                // Header
                playerListTable[counter].playerNameLabel.text = "In Game";
                playerListTable[counter].killsLabel.text = string.Empty;
                playerListTable[counter].deathsLabel.text = string.Empty;
                playerListTable[counter].pingLabel.text = string.Empty;
                ++counter;
                
                // Players
                for (int i = 0; i < playersInGame; ++i)
                {
                    // Walks both teams as one list: with 3 players on team 1, i = 3 maps to
                    // playersTeam2[0].
                    PhotonPlayer teamPlayer = i < playersTeam1.Count ? playersTeam1[i] : playersTeam2[i - playersTeam1.Count];

                    playerListTable[counter].playerNameLabel.text = teamPlayer.name;

                    int kills = teamPlayer.customProperties["Kills"] != null ? (int)teamPlayer.customProperties["Kills"] : 0;
                    int deaths = teamPlayer.customProperties["Deaths"] != null ? (int)teamPlayer.customProperties["Deaths"] : 0;
                    int ping = teamPlayer.customProperties["Ping"] != null ? (int)teamPlayer.customProperties["Ping"] : 0;

                    playerListTable[counter].killsLabel.text = kills.ToString();
                    playerListTable[counter].deathsLabel.text = deaths.ToString();
                    playerListTable[counter].pingLabel.text = ping > 0 ? ping.ToString() : string.Empty;
                    ++counter;
                }
            }

            // Update all players on waiting
            if (playersWaiting.Count > 0)
            {
                // Header
                playerListTable[counter].playerNameLabel.text = "Waiting";
                playerListTable[counter].killsLabel.text = string.Empty;
                playerListTable[counter].deathsLabel.text = string.Empty;
                playerListTable[counter].pingLabel.text = string.Empty;
                ++counter;

                // Players
                for (int i = 0; i < playersWaiting.Count; ++i)
                {
                    PhotonPlayer teamPlayer = playersWaiting[i];

                    playerListTable[counter].playerNameLabel.text = teamPlayer.name;

                    // Waiting players show only ping; kills and deaths are blanked.
                    int ping = teamPlayer.customProperties["Ping"] != null ? (int)teamPlayer.customProperties["Ping"] : 0;

                    playerListTable[counter].killsLabel.text = string.Empty;
                    playerListTable[counter].deathsLabel.text = string.Empty;
                    playerListTable[counter].pingLabel.text = ping > 0 ? ping.ToString() : string.Empty;
                    ++counter;
                }
            }
        }
    }

    // Offline
    private void UpdatePlayersTable_Offline()
    {
        // Reads the live offline player list from GameManager.
        List <GameManager.Player> playersList = GameManager.Instance.players;
        
        // Deathmatch mode, display all players. A team deathmatch mission, which runs with the
        // default gameMode "DM", goes to the team branch below.
        if ((gameMode == "DM" && missionsManager.GetCurrentMissionType() != MissionsManager.MissionType.TEAM_DEATHMATCH) || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.DEATHMATCH)
        {
            // Enable only used player slots
            for (int i = 0; i < playerListTable.Count; ++i)
            {
                // This branch also runs for a DEATHMATCH mission under any mode. Offline rows
                // never show ping.
                playerListTable[i].obj.SetActive(i < playersList.Count);
            }

            // Update players
            for (int i = 0; i < playersList.Count; ++i)
            {
                GameManager.Player teamPlayer = playersList[i];

                playerListTable[i].playerNameLabel.text = teamPlayer.name;

                int kills = teamPlayer.kills;
                int deaths = teamPlayer.deaths;

                playerListTable[i].killsLabel.text = kills.ToString();
                playerListTable[i].deathsLabel.text = deaths.ToString();

                playerListTable[i].pingLabel.text = string.Empty;
            }
        }
        // Team deathmatch mode, display team A on top, team B on bottom
        else if (gameMode == "TDM" || gameMode == "DOOM" || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH)
        {
            // Team names come from the offline room and are compared with each player's teamName
            // field.
            string team_1_name = roomSP.team_1.teamName;
            string team_2_name = roomSP.team_2.teamName;

            // Refresh lists
            playersTeam1_offline.Clear();
            playersTeam2_offline.Clear();
            playersWaiting_offline.Clear();

            // Setup players on lists
            for (int i = 0; i < playersList.Count; ++i)
            {
                GameManager.Player teamPlayer = playersList[i];

                if (teamPlayer.teamName == team_1_name)
                {
                    playersTeam1_offline.Add(teamPlayer);
                }
                else if (teamPlayer.teamName == team_2_name)
                {
                    playersTeam2_offline.Add(teamPlayer);
                }
                else
                {
                    playersWaiting_offline.Add(teamPlayer);
                }
            }

            // 2 headers: TEAM A - TEAM B
            // N players per list
            int totalUsedLabels = 2 + playersTeam1_offline.Count + playersTeam2_offline.Count;
            // Both team headers are always counted and shown, even for an empty team. Example: 4
            // and 4 players give 2 + 8 = 10 rows.
            for (int i = 0; i < playerListTable.Count; ++i)
            {
                playerListTable[i].obj.SetActive(i < totalUsedLabels);
            }

            int counter = 0;

            // Update all players on team 1
            {
                // Header
                playerListTable[counter].playerNameLabel.text = "Team A";
                playerListTable[counter].killsLabel.text = string.Empty;
                playerListTable[counter].deathsLabel.text = string.Empty;
                playerListTable[counter].pingLabel.text = string.Empty;
                ++counter;

                // Players
                for (int i = 0; i < playersTeam1_offline.Count; ++i)
                {
                    GameManager.Player teamPlayer = playersTeam1_offline[i];

                    playerListTable[counter].playerNameLabel.text = teamPlayer.name;

                    int kills = teamPlayer.kills;
                    int deaths = teamPlayer.deaths;

                    playerListTable[counter].killsLabel.text = kills.ToString();
                    playerListTable[counter].deathsLabel.text = deaths.ToString();

                    playerListTable[counter].pingLabel.text = string.Empty;
                    ++counter;
                }
            }

            // Update all players on team 2
            {
                // Header
                playerListTable[counter].playerNameLabel.text = "Team B";
                playerListTable[counter].killsLabel.text = string.Empty;
                playerListTable[counter].deathsLabel.text = string.Empty;
                playerListTable[counter].pingLabel.text = string.Empty;
                ++counter;

                // Players
                for (int i = 0; i < playersTeam2_offline.Count; ++i)
                {
                    GameManager.Player teamPlayer = playersTeam2_offline[i];

                    playerListTable[counter].playerNameLabel.text = teamPlayer.name;

                    int kills = teamPlayer.kills;
                    int deaths = teamPlayer.deaths;

                    playerListTable[counter].killsLabel.text = kills.ToString();
                    playerListTable[counter].deathsLabel.text = deaths.ToString();

                    playerListTable[counter].pingLabel.text = string.Empty;
                    ++counter;
                }
            }
        }
    }

    // Manage photon callback ---------------------
    public void OnLoadingLevel(AsyncOperation _async)
    {

    }

    private void HandleServerGameOverResponse(string serverResponse)
    {
        if (serverResponse.Contains("Success"))
        {
            char[] delimiterChars = { ' ' };
            string[] data = serverResponse.Split(delimiterChars);

            int size = int.Parse(data[1]);
            if (size > 0)
            {
            }
        }
    }

    // GUI Callback -----------------------------------------------------
    public void OnVolumeSliderValueChange()
    {
        // Audio velocity
        float volume = Mathf.Clamp(optionsVolumeSlider.value, 0f, 1f);
        // Applied to the listener at once and saved under "Volume", which RefreshPlayerSettings
        // reads on the next load.
        AudioListener.volume = optionsVolumeSlider.value;

        // Save settings
        PlayerPrefs.SetFloat("Volume", optionsVolumeSlider.value);
    }

    /// <summary>
    /// Stored under "Sensitivity", the same key RefreshPlayerSettings reads.
    /// </summary>
    public void OnSensitivitySliderValueChange()
    {
        // Sensitivity velocity
        float sensitivity = Mathf.Clamp(optionsSensitivitySlider.value, 0f, 1f);

        // Save settings
        PlayerPrefs.SetFloat("Sensitivity", optionsSensitivitySlider.value);

        // Update GameInput if already created
        if (GameInput.Instance != null)
        {
            // GameInput may not exist yet, so it is refreshed only when present.
            GameInput.Instance.RefreshSensitivity();
        }
    }

    public void OnQualityToggleChange()
    {
        // Set quality settings
        string[] names = QualitySettings.names;
        int minQuality = 0;
        int midQuality = names.Length / 2;
        int maxQuality = names.Length - 1;

        // Starts from the live level, so if no toggle is on nothing changes.
        int currentQualitySetting = QualitySettings.GetQualityLevel();

        if (optionsLowQualityButton.value)
            currentQualitySetting = minQuality;

        if (optionsMediumQualityButton.value)
            currentQualitySetting = midQuality;

        // Checked low, mid, high, so if several toggles are on the highest one wins. With 6 levels
        // and medium on, the result is 3.
        if (optionsHighQualityButton.value)
            currentQualitySetting = maxQuality;

        // Apply new quality only if was changed
        if (currentQualitySetting != QualitySettings.GetQualityLevel())
        {
            // Apply quality including expensive changes
            QualitySettings.SetQualityLevel(currentQualitySetting, true);

            // Save current value
            PlayerPrefs.SetInt("Quality", currentQualitySetting);
        }
    }

    /// <summary>
    /// Saved as 1 or 0, matching the "&gt; 0" test in RefreshPlayerSettings.
    /// </summary>
    public void OnChatToggleChange()
    {
        // Save settings
        PlayerPrefs.SetInt("ChatEnable", optionsChatToggle.value ? 1 : 0);

        // Update chat enable message refresh timer
        MultiplayerChat.UpdateChatEnable();
    }

    /// <summary>
    /// If both toggles read true the right side wins, because it is written last; if neither is on,
    /// the stored value is unchanged.
    /// </summary>
    public void OnJoystickToggleChange()
    {
        // Save settings
        if (joystickLeftToggle.value)
        {
            PlayerPrefs.SetInt("JoystickLeft", 1);
        }
        if (joystickRightToggle.value)
        {
            PlayerPrefs.SetInt("JoystickLeft", 0);
        }

        // Refresh game input
        if (GameInput.Instance != null)
        {
            GameInput.Instance.RefreshJoystickPosition(false);
        }
    }

    /// <summary>
    /// Saves and applies at once, so gameplay sees the new auto aim setting without reloading.
    /// </summary>
    public void OnAutoAimToggleChange()
    {
        // Save settings
        PlayerPrefs.SetInt("AutoAim", autoAimChatToggle.value ? 1 : 0);

        // Update auto aim game behaviour
        GlobalManager.AUTO_AIM = autoAimChatToggle.value;
    }

    // In-game menu state
    private void UpdatePausedInterface(bool options)
    {
        // Options mode shows only the options view.
        if (options)
        {
            NGUITools.SetActive(playerListTableObj, false);
            NGUITools.SetActive(optionsObj, true);
            NGUITools.SetActive(missionInfoObj, false);
        }
        else
        {
            // The table appears online or for DM and TDM missions; any other offline mission shows
            // mission info instead.
            bool active = GlobalManager.Instance.OnlineGame || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.DEATHMATCH || missionsManager.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH;

            if (active)
            {
                NGUITools.SetActive(playerListTableObj, true);
                NGUITools.SetActive(optionsObj, false);
                NGUITools.SetActive(missionInfoObj, false);
            }
            else
            {
                NGUITools.SetActive(playerListTableObj, false);
                NGUITools.SetActive(optionsObj, false);
                NGUITools.SetActive(missionInfoObj, true);
            }
        }
    }

    // Set in-game state
    public void SetInGameState(EInGameMenuState state)
    {
        // Already on this state
        if (state == inGameState)
            return;

        // Stored before the switch, so a repeat call with the same state is skipped by the check
        // above.
        inGameState = state;

        switch(inGameState)
        {
            // Show scoring team view, hide others
            case EInGameMenuState.TEAM_SCORE_VIEW:
                NGUITools.SetActive(inGameTeamScoreView, true);
                NGUITools.SetActive(inGameInfoView, false);
                break;

            // Show info player view, hide others
            case EInGameMenuState.INFO_VIEW:
                NGUITools.SetActive(inGameTeamScoreView, false);
                NGUITools.SetActive(inGameInfoView, true);
                break;

            // Hide all views
            case EInGameMenuState.NONE:
                NGUITools.SetActive(inGameTeamScoreView, false);
                NGUITools.SetActive(inGameInfoView, false);
                break;
        }
    }

    // Update in-game team score label
    public void UpdateInGameTeamScore(int blueScore, int redScore)
    {
        // Scores are shown as plain integers with no formatting.
        inGameBlueScoreLabel.text = blueScore.ToString();
        inGameRedScoreLabel.text = redScore.ToString();
    }

    // Update in-game info label
    public void UpdateInGameInfoText(string text)
    {
        inGameInfoLabel.text = text;
    }

    // Update in-game end game panel
    public void GameEndMP(bool win, int totalKills, int cashReward, int xpReward)
    {
        // Win
        if(win)
        {
            // Unlocks the achievement on every winning call.
            GlobalManager.UnlockAchievement("Multiplayer win");

            // Show end game panel
            StartCoroutine(SetPanel(endMpPanelWin, currentPanel));
            // Example: 12 kills, 300 cash and 50 XP give "Kills: 12\nReward: 300 $\n+50 Xp", with
            // the words localized. The text may be set before the window shows, because SetPanel
            // can still be waiting on a fade.
            gameEndedWinLabel.text = "" + ScriptLocalization.Get("Kills") + ": " + totalKills + "\n"
                         + "" + ScriptLocalization.Get("Reward") + ": " + cashReward + " $" + "\n"
                         + "+" + xpReward + " " + ScriptLocalization.Get("Xp");
        }
        // Lose
        else
        {
            // Show end game panel
            StartCoroutine(SetPanel(endMpPanelLose, currentPanel));
            gameEndedLoseLabel.text = "" + ScriptLocalization.Get("Kills") + ": " + totalKills + "\n"
                         + "" + ScriptLocalization.Get("Reward") + ": " + cashReward + " $" + "\n"
                         + "+" + xpReward + " " + ScriptLocalization.Get("Xp");
        }
    }

    // Update in-game end game panel
    public void GameEndSP(bool win, int totalKills, int cashReward, int xpReward)
    {
        // Win
        if (win)
        {
            // The singleplayer win unlocks a different achievement, then builds the same
            // three-line text.
            GlobalManager.UnlockAchievement("Complete mission");

            // Show end game panel
            StartCoroutine(SetPanel(endSpPanelWin, currentPanel));
            gameEndedSpWinLabel.text = "" + ScriptLocalization.Get("Kills") + ": " + totalKills + "\n"
                         + "" + ScriptLocalization.Get("Reward") + ": " + cashReward + " $" + "\n"
                         + "+" + xpReward + " " + ScriptLocalization.Get("Xp");
        }
        // Lose
        else
        {
            // Show end game panel
            StartCoroutine(SetPanel(endSpPanelLose, currentPanel));
            gameEndedSpLoseLabel.text = "" + ScriptLocalization.Get("Kills") + ": " + totalKills + "\n"
                         + "" + ScriptLocalization.Get("Reward") + ": " + cashReward + " $" + "\n"
                         + "+" + xpReward + " " + ScriptLocalization.Get("Xp");
        }
    }

    // Return to hud on game restart
    public void RestartGame()
    {
        // Show hud panel
        StartCoroutine(SetPanel(hudPanel, currentPanel));
    }

    // Handler for any panel we want to set. It handle all requirements needed
    private IEnumerator SetPanel(UIWindow panel, UIWindow oldPanel = null, bool instant = false, float delay = 0f)
    {
        // Wait if panel is busy
        while (settingPanelBusy)
        {
            // Polls once per frame until an earlier transition releases the lock. oldPanel is the
            // value currentPanel had when this coroutine started, which may differ after the wait.
            yield return new WaitForEndOfFrame();
        }

        // Adjust as we require
        bool waitForFade = true; // Use when we want to wait for fade until display next panel
        // Both flags are fixed: with waitForFade true and instantHide false, every non-instant
        // transition waits for the old window's fade.
        bool instantHide = false; // Can be equal to waitForFade so we hide old panel as soon as new panel is displayed

        // Lock panels proccess
        settingPanelBusy = true;

        // Delay begin
        if (delay > 0f)
        {
            // Waits in real time, so a zero timeScale does not stall the delay.
            yield return new GalraTix.WaitForSecondsRealtime(delay);
        }

        // Execute this code after wait for end of frame so we can update the panel before it's display
        if (oldPanel != null)
        {
            // oldPanel is null on the first transition, so there is nothing to hide.
            oldPanel.Hide(instant);

            // Wait for old panel to hide
            if (instant == false && instantHide == false && waitForFade == true)
            {
                // Also real time, so the fade wait finishes even when timeScale is 0.
                yield return new GalraTix.WaitForSecondsRealtime(oldPanel.fadeDuration);
            }
        }
        
        // currentPanel changes only here, so during a fade Update still sees the previous window.
        panel.Show(instant);
        currentPanel = panel;

        // Unlock panels process
        settingPanelBusy = false;
    }

    // Public set Player Stats visibility
    public static void SetPlayerStatsVisible(bool visible)
    {
        // Toggles only when visibility actually differs from the requested value.
        if (NGUIGameMenu.Instance.statsObj.activeInHierarchy != visible)
        {
            NGUITools.SetActive(NGUIGameMenu.Instance.statsObj, visible);
        }
    }

    // Public player hp label
    public static void SetPlayerHp(int hp)
    {
        // Example: 75 shows as "HP 75".
        NGUIGameMenu.Instance.hpLabel.text = "HP " + hp;
    }
    
    // Public player ammo label
    public static void SetPlayerAmmo(string text)
    {
        NGUIGameMenu.Instance.ammoLabel.text = text;
    }

    // Pickup weapon button callback
    public void OnPickupWeaponPressed()
    {
        pickupWeaponPressed = true;
    }

    /// <summary>
    /// Called repeatedly with the current prompt. It returns true only while the pickup button is
    /// visible and has been pressed; the press latch stays true until empty text is passed.
    /// </summary>
    public static bool SetLowerInfoText(string text)
    {
        float MIN_DISPLAY_WAIT_FOR = 0.06f;

        NGUIGameMenu.Instance.lowerInfoLabel.text = text;

        // Empty text resets both the latch and the timer, so the next prompt starts its delay from
        // zero.
        if(text.Length == 0)
        {
            NGUIGameMenu.Instance.pickupWeaponPressed = false;
            NGUIGameMenu.Instance.pickupShowTimer = 0f;
        }
        else if(NGUIGameMenu.Instance.pickupShowTimer < MIN_DISPLAY_WAIT_FOR)
        {
            // The timer stops growing once it reaches the threshold. At 60 fps (about 0.0167 s per
            // call) it passes 0.06 on the fourth call.
            NGUIGameMenu.Instance.pickupShowTimer += Time.deltaTime;
        }

        // Display button until we requested it
        bool displayButton = text.Length > 0 && NGUIGameMenu.Instance.pickupShowTimer >= MIN_DISPLAY_WAIT_FOR;

        // The button stays hidden until the text has been shown for the minimum time.
        NGUITools.SetActive(NGUIGameMenu.Instance.pickupButton.gameObject, displayButton);

        return displayButton ? NGUIGameMenu.Instance.pickupWeaponPressed : false;
    }

    public static void SetActionsInfoText(string text)
    {
        NGUIGameMenu.Instance.actionsInfoLabel.text = text;
    }

    public void SetRoomInfoText(string text)
    {
        roomLabelName.text = text;
    }

    public void SetMissionInfoText(string text)
    {
        missionInfoLabel.text = text;
    }

    // Sets Wave label text
    public void SetWaveLabelText(string text)
    {
        // Prevent changes if label text remain unchanged
        if (waveLabel.text == text)
            return;

        // The label is active only while it has text. The early return above also skips this when
        // the text is unchanged.
        NGUITools.SetActive(waveLabel.gameObject, text.Length > 0);
        if (text.Length > 0)
        {
            waveLabel.text = text;
        }
        else
        {
            waveLabel.text = string.Empty;
        }
    }
}
