// The host's part: the objects, components and prefabs a scene file of the game would hold, with
// its values, built on the engine stand-in. Level 0 is the menu (its persistent managers), level 1
// the game scene. Missing art is blank: clips, materials and textures are empty placeholders.
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using GalraTix;

/// <summary>
/// Builds both levels in code from static helpers. Setup fills the prefab fields and BuildGame
/// reads them later, so Setup has to run before level 1 is loaded or BuildGame fails on
/// PlayerPrefab.name.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// These level numbers go to Engine.RegisterScene here and to Engine.LoadLevel in the caller,
	/// which loads the menu level before the game level.
	/// </summary>
	public const int MenuLevel = 0;
	public const int GameLevel = 1;

	/// <summary>
	/// Null until Setup runs. The online room uses it by name, and the offline GameManager and
	/// PhotonNetwork registration use the object.
	/// </summary>
	public static GameObject PlayerPrefab;
	public static GameObject BotPrefab;
	public static GameObject ZombiePrefab;
	public static GameObject BloodPrefab;
	/// <summary>
	/// One skin object, shared by the leaderboard and the player prefab's target manager.
	/// </summary>
	public static GUISkin Skin;

	/// <summary>
	/// Makes the prefabs and registers both levels; call after Engine.Reset.
	/// </summary>
	public static void Setup()
	{
		// The skin is made before the prefabs because MakePlayer copies Skin into its
		// PlayerTargetManager; if it were made later, the prefab would keep null.
		Skin = new GUISkin();
		Engine.Build(() =>
		{
			PlayerPrefab = MakePlayer();
			BotPrefab = MakeBot();
			ZombiePrefab = MakeZombie();
			BloodPrefab = Engine.Prefab("BloodFx");
		});
		// Only the player and zombie prefabs are registered with PhotonNetwork. The bot goes to
		// the offline GameManager as an object reference and the blood effect goes to the pool.
		PhotonNetwork.RegisterPrefab(PlayerPrefab);
		PhotonNetwork.RegisterPrefab(ZombiePrefab);
		// Each level number maps to the method that fills that level with objects when it is
		// loaded.
		Engine.RegisterScene(MenuLevel, BuildMenu);
		Engine.RegisterScene(GameLevel, BuildGame);
	}

	/// <summary>
	/// What the player does in the menu before this scene: logs in, loads the profile and the
	/// missions and starts one offline.
	/// </summary>
	public static void PlayMenuChoices(string userName, int mission)
	{
		GlobalManager global = GlobalManager.Instance;
		global.StartCoroutine(global.RequestRegisterData(userName, false, false, false, false));
		// Runs the engine while waitingForServer is set, so the profile below is loaded only after
		// the register request has been answered.
		Engine.RunUntil(() => !global.waitingForServer, 60);
		// The login menu stores the name before the profile is loaded, so LoadData keeps it.
		PlayerPrefs.SetString("Username", userName);
		global.LoadData(false);
		global.missions.LoadMissions();
		// The mission argument indexes this three-entry array, so only 0, 1 and 2 are valid; 3 or
		// a negative value throws IndexOutOfRangeException. With 0, as Program passes,
		// MissionOne's missionId is started.
		MissionsManager.MissionData[] missions = { global.missions.MissionOne, global.missions.MissionTwo, global.missions.MissionThree };
		global.missions.StartMission(missions[mission].missionId);
		// The game is marked offline after the mission has been started.
		global.OnlineGame = false;
	}

	// ---- level 0: the menu's managers, kept across levels

	public static void BuildMenu()
	{
		// The global manager survives level loads, so a second load of the menu level reuses it
		// instead of adding another. AdManager and Leaderboard below sit outside this check and
		// are made on every build.
		if (!GlobalManager.Instance)
		{
			GameObject globalObj = new GameObject("GlobalManager");
			// All managers sit on one object and share its lifetime. Each is linked to the global
			// manager through a field rather than looked up.
			GlobalManager global = globalObj.AddComponent<GlobalManager>();
			global.profile = globalObj.AddComponent<PlayerProfile>();
			global.missions = globalObj.AddComponent<MissionsManager>();
			global.gifts = globalObj.AddComponent<GiftManager>();
			global.resources = globalObj.AddComponent<GameResources>();
			global.blackTex = new Texture2D();
			// Each entry pairs a lookup name with a texture of the same name; only the first two
			// ranks have one.
			global.resources.textures = new GameResources.GameTexture[]
			{
				new GameResources.GameTexture { name = "rank_1", texture = new Texture2D { name = "rank_1" } },
				new GameResources.GameTexture { name = "rank_2", texture = new Texture2D { name = "rank_2" } },
			};
			// Keeps the object and all its components alive when level 1 is loaded; Program still
			// reads GlobalManager.Instance there.
			UnityEngine.Object.DontDestroyOnLoad(globalObj);
		}
		new GameObject("AdManager").AddComponent<AdManager>();
		LeaderboardManager leaderboard = new GameObject("Leaderboard").AddComponent<LeaderboardManager>();
		leaderboard.blackGUISkin = Skin;
		leaderboard.unityBlackScreen = new Texture2D();
	}

	// ---- level 1: the game scene

	public static void BuildGame()
	{
		// EventsManager keeps its handlers in static lists, so listeners can register even before
		// this object exists. Its Awake only sets Instance, which SendEvent passes as the sender.
		new GameObject("EventsManager").AddComponent<EventsManager>();
		new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
		new GameObject("MasterClientManager").AddComponent<MasterClientManager>();
		new GameObject("GameInput").AddComponent<GameInput>();

		GameObject vo = new GameObject("VOManager");
		vo.AddComponent<AudioSource>();
		VOManager voManager = vo.AddComponent<VOManager>();
		// Two kill lines and one on-fire line; Clips names each clip after its string.
		voManager.killClips = Clips("vo_kill_1", "vo_kill_2");
		voManager.onFireClips = Clips("vo_onfire_1");

		Transform controls = new GameObject("Controls").transform;
		// Each on-screen control is an EasyButton plus its typed component on one object;
		// GameInput finds the CrouchButton with FindObjectOfType.
		OnScreenButton<ActivateButton>("ActivateButton", controls);
		OnScreenButton<AimButton>("AimButton", controls);
		OnScreenButton<ChangeButton>("ChangeButton", controls);
		OnScreenButton<ChangeLeftButton>("ChangeLeftButton", controls);
		OnScreenButton<CrouchButton>("CrouchButton", controls);

		GameObject roomCamera = new GameObject("Main Camera");
		// The MainCamera tag lets Camera.main, which DrawPlayerName relies on, find this camera.
		// The player prefab's LookObject carries the same tag.
		roomCamera.tag = "MainCamera";
		// Placed 20 units above and 40 behind the origin and pitched 20 degrees down.
		roomCamera.transform.position = new Vector3(0, 20, -40);
		roomCamera.transform.eulerAngles = new Vector3(20, 0, 0);
		roomCamera.AddComponent<Camera>();
		roomCamera.AddComponent<AudioListener>();
		AmplifyColorEffect contrast = roomCamera.AddComponent<AmplifyColorEffect>();
		// PostEffectsHelper is handed the AmplifyColorEffect of the same camera.
		roomCamera.AddComponent<PostEffectsHelper>().contrastEffect = contrast;

		// The room selector comes first, so it picks the online or offline room before they wake.
		GameObject selectorObj = new GameObject("RoomSelector");
		OnlineOfflineGOSelect selector = selectorObj.AddComponent<OnlineOfflineGOSelect>();
		// Both rooms are children of the selector at its origin; the room menus below are added to
		// these objects.
		selector.onlineObj = Child("OnlineRoom", selectorObj.transform, Vector3.zero);
		selector.offlineObj = Child("OfflineRoom", selectorObj.transform, Vector3.zero);

		Transform spawns = new GameObject("SpawnPoints").transform;
		// Each team gets four points in one row 12 units apart. Team A sits at x -40, -28, -16, -4
		// with z -40, and team B at x 40, 52, 64, 76 with z 40.
		List<Transform> teamA = Points("SpawnA", spawns, new Vector3(-40, 0, -40), 4, 12f);
		List<Transform> teamB = Points("SpawnB", spawns, new Vector3(40, 0, 40), 4, 12f);
		// The combined list holds team A's points, then team B's, eight in all. The three lists
		// are shared by reference between the online and offline rooms.
		List<Transform> all = new List<Transform>(teamA);
		all.AddRange(teamB);

		// A root object (null parent) kept inactive; the offline room gets it as enableHelper.
		GameObject helper = Child("Helper", null, Vector3.zero);
		helper.SetActive(false);

		RoomMultiplayerMenu online = selector.onlineObj.AddComponent<RoomMultiplayerMenu>();
		online.team_1.spawnPoints = teamA;
		online.team_2.spawnPoints = teamB;
		online.team_1.teamName = "Team A";
		online.team_2.teamName = "Team B";
		online.allSpawnPoints = all;
		// The online room is given only the prefab's name; Setup registers that prefab with
		// PhotonNetwork.
		online.playerPrefabName = PlayerPrefab.name;
		online.roomCamera = roomCamera;

		// The offline room gets the prefab objects directly: the player's own and the bot used for
		// AI players.
		GameManager gameManager = selector.offlineObj.AddComponent<GameManager>();
		gameManager.myPlayerPrefab = PlayerPrefab;
		gameManager.aiPlayerPrefab = BotPrefab;
		RoomSingleplayerMenu offline = selector.offlineObj.AddComponent<RoomSingleplayerMenu>();
		offline.team_1.spawnPoints = teamA;
		offline.team_2.spawnPoints = teamB;
		offline.allSpawnPoints = all;
		offline.enableHelper = helper;
		offline.roomCamera = roomCamera;

		Transform waypoints = new GameObject("Waypoints").transform;
		// Ten waypoints start from (-45, 0, -45), four per row 10 units apart, with rows 20 units
		// apart; Waypoint9 (i % 4 = 1, i / 4 = 2) lands at (-35, 0, -5). AIController collects
		// AiWaypoint objects once in its Awake, so a bot made before these would find none.
		foreach (Transform point in Points("Waypoint", waypoints, new Vector3(-45, 0, -45), 10, 10f))
			point.gameObject.AddComponent<AiWaypoint>();

		BuildSpawner();

		// The effects pool holds the blood prefab with a preload amount of 5.
		GamePoolsCreator pools = new GameObject("GamePools").AddComponent<GamePoolsCreator>();
		pools.m_PoolName = "Effects";
		pools.m_GamePoolObjects = new List<GameObject> { BloodPrefab };
		pools.m_PreloadAmount = 5;

		BuildMenuUi();
	}

	private static void BuildSpawner()
	{
		GameObject spawnerObj = new GameObject("ZombieSpawner");
		ZombieSpawner spawner = spawnerObj.AddComponent<ZombieSpawner>();
		spawner.SpawnEnable = true;
		// The spawner's own transform is its spawn root, so the ring points below are its
		// children.
		spawner.spawnPointsRoot = spawnerObj.transform;
		// Zombies spawn 70 to 200 units from the player they head for, on a ring around the map.
		for (int i = 0; i < 8; i++)
		{
			// Eight points 45 degrees apart at radius 110: i = 0 gives (0, 0, 110), i = 1 about
			// (77.8, 0, 77.8) and i = 2 (110, 0, 0).
			float angle = i * 45f * Mathf.Deg2Rad;
			GameObject point = Child("ZombieSpawn" + i, spawnerObj.transform, new Vector3(Mathf.Sin(angle) * 110f, 0, Mathf.Cos(angle) * 110f));
			point.transform.localScale = new Vector3(4, 1, 2);
		}
		// One spawn object, the zombie prefab; each wave's own objects list is left empty.
		spawner.objects = new ZombieSpawner.SpawnObject[] { new ZombieSpawner.SpawnObject { prefab = ZombiePrefab } };
		spawner.zombieWaves = new List<ZombieSpawner.ZombieWave>();
		// Ten waves whose values rise with w, with integer division for crawlers, runners and
		// elites. Wave 0 spawns 4 with 3 alive, no special zombies, level 1, 40 hp and 5 damage.
		// Wave 9 spawns 22 with 12 alive, 4 crawlers, 4 runners, 3 elites, level 10, 130 hp and 14
		// damage.
		for (int w = 0; w < 10; w++)
		{
			spawner.zombieWaves.Add(new ZombieSpawner.ZombieWave
			{
				objects = new List<ZombieSpawner.ObjectIdxCount>(),
				spawnCount = 4 + 2 * w,
				aliveCount = 3 + w,
				crawlers = w / 2,
				runners = w / 2,
				elites = w / 3,
				waveDelay = 3f,
				zombieLevel = 1 + w,
				hpStart = 40 + 10 * w,
				damageStart = 5 + w,
			});
		}
	}

	private static void BuildMenuUi()
	{
		GameObject root = new GameObject("UI Root");
		// The menu component sits on the UI root and gets every panel, label and button through
		// its fields, all set here after it is added.
		NGUIGameMenu menu = root.AddComponent<NGUIGameMenu>();
		GameObject uiCamera = Child("UICamera", root.transform, Vector3.zero);
		menu.hudCamera = uiCamera.AddComponent<Camera>();

		// Panel creates each panel inactive, so the HUD, loading and end panels start hidden until
		// the menu shows them.
		menu.hudPanel = Panel("HudPanel", root.transform);
		// The paused panel is up when the scene starts; the others are hidden.
		menu.pausedPanel = Panel("PausedPanel", root.transform);
		menu.pausedPanel.gameObject.SetActive(true);
		menu.loadingPanel = Panel("LoadingPanel", root.transform);
		menu.endMpPanelWin = Panel("EndPanelMPWin", root.transform);
		menu.endMpPanelLose = Panel("EndPanelMPLose", root.transform);
		menu.endSpPanelWin = Panel("EndPanelSPWin", root.transform);
		menu.endSpPanelLose = Panel("EndPanelSPLose", root.transform);

		// HUD
		Transform hud = menu.hudPanel.transform;
		// The views are hidden until the menu picks one.
		menu.inGameTeamScoreView = Child("TeamScoreView", hud, Vector3.zero);
		menu.inGameTeamScoreView.SetActive(false);
		menu.inGameBlueScoreLabel = Label("BlueScore", menu.inGameTeamScoreView.transform);
		menu.inGameRedScoreLabel = Label("RedScore", menu.inGameTeamScoreView.transform);
		menu.inGameInfoView = Child("InfoView", hud, Vector3.zero);
		menu.inGameInfoView.SetActive(false);
		menu.inGameInfoLabel = Label("InfoLabel", menu.inGameInfoView.transform);
		// Unlike the two views, Stats is left active, so its HP and ammo labels show whenever the
		// HUD panel does.
		menu.statsObj = Child("Stats", hud, Vector3.zero);
		menu.hpLabel = Label("HpLabel", menu.statsObj.transform);
		menu.ammoLabel = Label("AmmoLabel", menu.statsObj.transform);
		menu.waveLabel = Label("WaveLabel", hud);
		menu.lowerInfoLabel = Label("LowerInfoLabel", hud);
		menu.actionsInfoLabel = Label("ActionsInfoLabel", hud);
		// The pickup button calls the menu's OnPickupWeaponPressed, and Button also gives it a
		// child label.
		menu.pickupButton = Button("PickupButton", hud, menu.OnPickupWeaponPressed);

		// Paused panel: six menu buttons, the players table, the options and the mission info.
		Transform paused = menu.pausedPanel.transform;
		menu.roomLabelName = Label("RoomLabel", paused);
		for (int i = 0; i < 6; i++)
			menu.menuButtons.Add(Button("MenuButton" + i, paused, menu.OnClick));
		menu.playerListTableObj = Child("PlayersTable", paused, Vector3.zero);
		// Ten rows, each a child of the table with name, kills, deaths and ping labels and a rank
		// texture, added to playerListTable in order.
		for (int i = 0; i < 10; i++)
		{
			GameObject row = Child("Row" + i, menu.playerListTableObj.transform, Vector3.zero);
			menu.playerListTable.Add(new NGUIGameMenu.PlayerListEntry
			{
				obj = row,
				playerNameLabel = Label("Name", row.transform),
				killsLabel = Label("Kills", row.transform),
				deathsLabel = Label("Deaths", row.transform),
				pingLabel = Label("Ping", row.transform),
				rankTexture = Child("Rank", row.transform, Vector3.zero).AddComponent<UITexture>(),
			});
		}
		menu.missionInfoObj = Child("MissionInfo", paused, Vector3.zero);
		menu.missionInfoLabel = Label("MissionInfoLabel", menu.missionInfoObj.transform);

		Transform options = Child("Options", paused, Vector3.zero).transform;
		menu.optionsObj = options.gameObject;
		// The volume slider starts at the current listener volume and sensitivity starts at 0. The
		// start value is assigned before the handler is attached.
		menu.optionsVolumeSlider = Slider("Volume", options, menu.OnVolumeSliderValueChange, AudioListener.volume);
		menu.optionsSensitivitySlider = Slider("Sensitivity", options, menu.OnSensitivitySliderValueChange);
		// Group 1 joins the three quality toggles and group 2 the two joystick sides. Chat and
		// auto aim are in group 0, which in NGUI leaves a toggle on its own.
		menu.optionsLowQualityButton = Toggle("LowQuality", options, 1, menu.OnQualityToggleChange);
		menu.optionsMediumQualityButton = Toggle("MediumQuality", options, 1, menu.OnQualityToggleChange);
		menu.optionsHighQualityButton = Toggle("HighQuality", options, 1, menu.OnQualityToggleChange);
		menu.optionsChatToggle = Toggle("Chat", options, 0, menu.OnChatToggleChange);
		menu.joystickLeftToggle = Toggle("JoystickLeft", options, 2, menu.OnJoystickToggleChange);
		menu.joystickRightToggle = Toggle("JoystickRight", options, 2, menu.OnJoystickToggleChange);
		menu.autoAimChatToggle = Toggle("AutoAim", options, 0, menu.OnAutoAimToggleChange);

		// End panels
		menu.gameEndedWinLabel = EndPanel(menu.endMpPanelWin, menu, false);
		menu.gameEndedLoseLabel = EndPanel(menu.endMpPanelLose, menu, false);
		menu.gameEndedSpWinLabel = EndPanel(menu.endSpPanelWin, menu, true);
		menu.gameEndedSpLoseLabel = EndPanel(menu.endSpPanelLose, menu, true);
		Button("RestartButton", menu.endSpPanelLose.transform, menu.OnClick);
	}

	/// <summary>
	/// Buttons are added before the result label, and the label is returned so the caller can store
	/// it on the menu.
	/// </summary>
	private static UILabel EndPanel(UIWindow panel, NGUIGameMenu menu, bool singlePlayer)
	{
		Button("LeaveButton", panel.transform, menu.OnClick);
		if (singlePlayer)
			Button("ContinueButton", panel.transform, menu.OnClick);
		return Label("ResultLabel", panel.transform);
	}

	// ---- prefabs

	private static GameObject MakePlayer()
	{
		// The player prefab gets movement from FPScontroller and FPSinput, a camera at eye height
		// 1.6, and a WeaponManager on a child offset to the right and front. Its head and body hit
		// boxes both feed one PlayerDamage.
		GameObject player = Engine.Prefab("Player");
		PlayerDamage damage = player.AddComponent<PlayerDamage>();
		player.AddComponent<FPScontroller>();
		player.AddComponent<FPSinput>();
		FactionComp faction = player.AddComponent<FactionComp>();
		faction.faction = "Player";
		faction.usingPool = false;
		GameObject look = Child("LookObject", player.transform, new Vector3(0, 1.6f, 0));
		look.tag = "MainCamera";
		look.AddComponent<Camera>();
		player.AddComponent<AutoAimController>();
		PlayerTargetManager targets = player.AddComponent<PlayerTargetManager>();
		targets.guiSKin = Skin;
		targets.hpLine = new Texture2D();
		Child("Weapons", player.transform, new Vector3(0.3f, 1.4f, 0.5f)).AddComponent<WeaponManager>();
		HitBoxes(player, damage);
		return player;
	}

	private static GameObject MakeBot()
	{
		GameObject bot = Engine.Prefab("Bot");
		// NavMeshAgent and Brain are added before AIController, whose Awake reads both with
		// GetComponent.
		NavMeshAgent agent = bot.AddComponent<NavMeshAgent>();
		// AIController's arrival test compares remainingDistance with this 0.5 stopping distance.
		agent.stoppingDistance = 0.5f;
		bot.AddComponent<Brain>();
		bot.AddComponent<AIController>();
		bot.AddComponent<DrawPlayerName>();
		PlayerDamage damage = bot.AddComponent<PlayerDamage>();
		FactionComp faction = bot.AddComponent<FactionComp>();
		// Bots share the player's "Player" faction, while zombies use "Zombie".
		faction.faction = "Player";
		faction.usingPool = false;
		HitBoxes(bot, damage);
		return bot;
	}

	private static GameObject MakeZombie()
	{
		GameObject zombie = Engine.Prefab("Zombie");
		PhotonView view = zombie.AddComponent<PhotonView>();
		Animation animation = zombie.AddComponent<Animation>();
		// Clip names and lengths pair by index. The loop runs over clips.Length, so a lengths
		// array shorter than clips throws IndexOutOfRangeException.
		string[] clips = { "Idle", "Walk", "Run", "Attack1", "Attack2", "Die", "Crawl", "CrawlIdle", "CrawlDie", "crawl attack" };
		float[] lengths = { 2f, 1f, 0.8f, 1.6f, 2f, 2f, 1.2f, 2f, 2f, 1f };
		for (int i = 0; i < clips.Length; i++)
			animation.AddClip(clips[i], lengths[i]);
		NavMeshAgent agent = zombie.AddComponent<NavMeshAgent>();
		// Zombies stop 1.5 units from their destination, farther than bots at 0.5.
		agent.stoppingDistance = 1.5f;
		zombie.AddComponent<Brain>();
		PlayerDamage damage = zombie.AddComponent<PlayerDamage>();
		FactionComp faction = zombie.AddComponent<FactionComp>();
		faction.faction = "Zombie";
		faction.usingPool = false;
		zombie.AddComponent<AudioSource>();
		ZombieAiController ai = zombie.AddComponent<ZombieAiController>();
		// Each name must match a clip added above, including "crawl attack" with its lower case
		// and space.
		ai.idleAnimations = new[] { "Idle" };
		ai.walkAnimationName = new[] { "Walk" };
		ai.runAnimationName = new[] { "Run" };
		ai.attackAnimations = new[] { "Attack1", "Attack2" };
		ai.dieAnimations = new[] { "Die" };
		ai.crawlAnimation = "Crawl";
		ai.crawlIdleAnimation = "CrawlIdle";
		ai.crawlDieAnimation = "CrawlDie";
		ai.crawlAttackAnimation = "crawl attack";
		ai.canCrawl = true;
		ai.canBeElite = true;
		// Two skins for normal zombies and one for elites, which canBeElite allows.
		ai.materialList = new List<Material> { new Material { name = "zombie_skin_1" }, new Material { name = "zombie_skin_2" } };
		ai.materialListElite = new List<Material> { new Material { name = "zombie_elite" } };
		// The PhotonView observes the AI controller component.
		view.observed = ai;
		ZombieSounds sounds = zombie.AddComponent<ZombieSounds>();
		sounds.idleClips = Clips("zombie_idle");
		sounds.walkClips = Clips("zombie_walk");
		sounds.runClips = Clips("zombie_run");
		sounds.attackClips = Clips("zombie_attack");
		sounds.dieClips = Clips("zombie_die");
		Child("Mesh", zombie.transform, Vector3.zero).AddComponent<Renderer>();
		HitBoxes(zombie, damage);
		return zombie;
	}

	private static void HitBoxes(GameObject owner, PlayerDamage damage)
	{
		// Head at height 1.7 with maxDamage 20, body at 1.1 with 10; both report to the owner's
		// single PlayerDamage.
		HitBox(owner, damage, "Head", new Vector3(0, 1.7f, 0), 20f);
		HitBox(owner, damage, "Body", new Vector3(0, 1.1f, 0), 10f);
	}

	private static void HitBox(GameObject owner, PlayerDamage damage, string boxName, Vector3 position, float maxDamage)
	{
		// Each box is a child with a collider and a HitBox named after the box.
		GameObject box = Child(boxName, owner.transform, position);
		box.AddComponent<Collider>();
		HitBox hitBox = box.AddComponent<HitBox>();
		hitBox.hitBoxName = boxName;
		hitBox.maxDamage = maxDamage;
		hitBox.playerDamage = damage;
	}

	// ---- building helpers

	private static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		// With a null parent the object stays at the root and its local position is its world
		// position. The parent is set before the position so the offset is taken relative to it.
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>
	/// Lays points in rows of four: index i goes to column i % 4 at step spacing and to row i / 4
	/// at twice the step. Each name gets the index appended, as in SpawnA0.
	/// </summary>
	private static List<Transform> Points(string name, Transform parent, Vector3 start, int count, float step)
	{
		List<Transform> points = new List<Transform>();
		for (int i = 0; i < count; i++)
			points.Add(Child(name + i, parent, start + new Vector3((i % 4) * step, 0, (i / 4) * step * 2f)).transform);
		return points;
	}

	private static AudioClip[] Clips(params string[] names)
	{
		// One AudioClip per name, named after it; no names gives an empty array.
		return Array.ConvertAll(names, n => new AudioClip { name = n });
	}

	private static void OnScreenButton<T>(string name, Transform parent) where T : Component
	{
		// T is added next to the EasyButton on the same object.
		GameObject button = Child(name, parent, Vector3.zero);
		button.AddComponent<EasyButton>();
		button.AddComponent<T>();
	}

	private static UIWindow Panel(string name, Transform parent)
	{
		// Panels start inactive; callers that need one shown, like the paused panel, activate it
		// afterwards.
		GameObject panel = Child(name, parent, Vector3.zero);
		panel.SetActive(false);
		return panel.AddComponent<UIWindow>();
	}

	private static UILabel Label(string name, Transform parent)
	{
		return Child(name, parent, Vector3.zero).AddComponent<UILabel>();
	}

	private static UIButton Button(string name, Transform parent, Action onClick)
	{
		// Each button gets a child UILabel named "Label". Program reads the button text through
		// GetComponentInChildren<UILabel>, which finds that label.
		UIButton button = Child(name, parent, Vector3.zero).AddComponent<UIButton>();
		button.onClick.Add(onClick);
		Label("Label", button.transform);
		return button;
	}

	private static UISlider Slider(string name, Transform parent, Action onChange, float value = 0f)
	{
		UISlider slider = Child(name, parent, Vector3.zero).AddComponent<UISlider>();
		slider.value = value;
		slider.onChange.Add(onChange);
		return slider;
	}

	private static UIToggle Toggle(string name, Transform parent, int group, Action onChange)
	{
		// The group is set before the handler is attached.
		UIToggle toggle = Child(name, parent, Vector3.zero).AddComponent<UIToggle>();
		toggle.group = group;
		toggle.onChange.Add(onChange);
		return toggle;
	}
}
