/*
 * Drives the in-game pause and HUD menu by loading a mission or online mode, clicking buttons by
 * label, stepping frames and checking which panels, buttons and table rows are active. The helpers
 * read everything from the NGUIGameMenu singleton. A level reload therefore swaps the instance
 * they see, so a test that must compare old and new copies keeps the old one in a local. Waits of
 * 30 frames after clicks and around Escape let the menu's frame-driven transitions finish before
 * anything is asserted.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Mission = MissionsManager.MissionType;

public class MenuTests : GameTest
{
	/// <summary>
	/// Read on every access rather than cached, because restarting or leaving a level destroys this
	/// menu and the next level creates another.
	/// </summary>
	private static NGUIGameMenu Menu
	{
		get { return NGUIGameMenu.Instance; }
	}

	/// <summary>
	/// Joins the labels of the active menu buttons in list order with commas, such as
	/// "Join,Options,Leave Room". Hidden buttons are skipped, so the string shows only what the
	/// player can press right now.
	/// </summary>
	private static string Buttons()
	{
		return string.Join(",", Menu.menuButtons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<UILabel>().text));
	}

	/// <summary>
	/// Encodes each active table row as name/kills/deaths/ping and joins the rows with '|'. A
	/// header row has empty fields and reads "Team A///". A blank ping leaves a trailing slash, as
	/// in "Player/0/0/".
	/// </summary>
	private static string Rows()
	{
		return string.Join("|", Menu.playerListTable.Where(r => r.obj.activeSelf).Select(r => string.Join("/", r.playerNameLabel.text, r.killsLabel.text, r.deathsLabel.text, r.pingLabel.text)));
	}

	private static bool Shown(UIWindow panel)
	{
		return panel.gameObject.activeSelf;
	}

	/// <summary>
	/// Holds Escape for exactly one frame. The 30 frames before the press let any transition from
	/// the previous click finish. The 30 frames after it let the pause panel settle before the
	/// caller asserts.
	/// </summary>
	private static void Escape()
	{
		Engine.Frames(30);
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
		Engine.Frames(30);
	}

	/// <summary>
	/// Single throws when no button, or more than one, under the panel has this GameObject name, so
	/// a renamed or duplicated end-panel button fails the test here.
	/// </summary>
	private static void EndButton(UIWindow panel, string name)
	{
		panel.GetComponentsInChildren<UIButton>().Single(b => b.name == name).Click();
	}

	/// <summary>
	/// Offline, the menu opens paused and shows mission info instead of the player table. Joining
	/// turns Join into Resume. Leave Room is expected to clear the mission only on its first click,
	/// and the scene change to level 0 happens a frame later and destroys the menu.
	/// </summary>
	[Fact]
	public void OfflineMenuJoinsPausesResumesAndLeavesOnce()
	{
		Load(Mission.KILL_ENEMIES);
		Assert.True(Shown(Menu.pausedPanel));
		Assert.True(Menu.missionInfoObj.activeSelf);
		Assert.False(Menu.playerListTableObj.activeSelf);
		Assert.Equal("Join,Options,Leave Room", Buttons());
		Click("Join");
		Engine.Frames(30);
		Assert.True(Shown(Menu.hudPanel));
		Assert.False(Shown(Menu.pausedPanel));
		Escape();
		Assert.True(Shown(Menu.pausedPanel));
		Assert.Equal("Resume,Options,Leave Room", Buttons());
		Click("Resume");
		Engine.Frames(30);
		Assert.True(Shown(Menu.hudPanel));
		Escape();
		// The mission is kept so it can be put back after the first click, which shows that a
		// second Leave Room click does not clear it again.
		MissionsManager missions = GlobalManager.Instance.missions;
		MissionsManager.MissionData mission = missions.CurrentMission;
		Click("Leave Room");
		Assert.Null(missions.CurrentMission);
		missions.CurrentMission = mission;
		Click("Leave Room");
		Assert.Same(mission, missions.CurrentMission);
		// The level switch happens on the next frame, not inside the click.
		Engine.Frame();
		Assert.Equal(0, Application.loadedLevel);
		Assert.Null(NGUIGameMenu.Instance);
	}

	/// <summary>
	/// Options replaces the player table with the options view and offers Back in place of Join or
	/// Resume. Before joining, Back brings Join back. After joining, the options list offers Resume
	/// directly next to Back.
	/// </summary>
	[Fact]
	public void OptionsReplaceTheTableAndResumeIsOfferedOnlyAfterJoining()
	{
		Load(Mission.DEATHMATCH);
		Assert.True(Menu.playerListTableObj.activeSelf);
		Click("Options");
		Assert.Equal("Back,Leave Room", Buttons());
		Assert.True(Menu.optionsObj.activeSelf);
		Assert.False(Menu.playerListTableObj.activeSelf);
		Click("Back");
		Assert.Equal("Join,Options,Leave Room", Buttons());
		Assert.True(Menu.playerListTableObj.activeSelf);
		Click("Join");
		// No wait is needed after this Join, because Escape itself steps 30 frames before
		// pressing.
		Escape();
		Click("Options");
		Assert.Equal("Back,Resume,Leave Room", Buttons());
		Click("Resume");
		Engine.Frames(30);
		Assert.True(Shown(Menu.hudPanel));
		Escape();
		Assert.Equal("Resume,Options,Leave Room", Buttons());
		Assert.True(Menu.playerListTableObj.activeSelf);
	}

	/// <summary>
	/// Online, the local player starts as a spectator, and Join moves them into the mode's team:
	/// "Player" for DM and "Team A" for TDM. The room label is expected to show the map name over
	/// the mode's goal text.
	/// </summary>
	[Theory]
	[InlineData("DM", "Player", "Arena\nVictory at 20 score")]
	[InlineData("TDM", "Team A", "Arena\nClear 10 Zombie Waves!")]
	public void OnlineJoinSpawnsIntoTheModesTeam(string mode, string team, string roomText)
	{
		LoadOnline(mode);
		Assert.Equal(roomText, Menu.roomLabelName.text);
		Assert.Equal("Spectators", PhotonNetwork.player.customProperties["TeamName"]);
		Click("Join");
		GameObject me = GlobalManager.Instance.MyPlayerInstance;
		Assert.Equal("Player", me.name);
		Assert.Equal(team, PhotonNetwork.player.customProperties["TeamName"]);
		Engine.Frames(30);
		Assert.True(Shown(Menu.hudPanel));
		// The new player's own camera must become Camera.main, and the player object must be
		// listed in its team's faction.
		Assert.Same(me.GetComponentInChildren<Camera>(), Camera.main);
		Assert.Contains(me, FactionManager.GetObjectsFromFaction(team));
		Escape();
		Assert.Equal("Resume,Options,Leave Room", Buttons());
		// The first button is renamed so that Click("Team B") reaches it. The test expects such a
		// click to switch the player's team property and spawn a new player object.
		Menu.menuButtons[0].name = "Team B";
		Click("Team B");
		Assert.Equal("Team B", PhotonNetwork.player.customProperties["TeamName"]);
		Assert.NotSame(me, GlobalManager.Instance.MyPlayerInstance);
	}

	/// <summary>
	/// Each options control applies its setting at once and writes it to PlayerPrefs. After a
	/// reload, both the controls and the game state must be read back from those prefs.
	/// </summary>
	[Fact]
	public void OptionsAreSavedAppliedAndReadBackAtTheNextStart()
	{
		Load(Mission.KILL_ENEMIES);
		Assert.True(Menu.optionsMediumQualityButton.value);
		Click("Options");
		Menu.optionsVolumeSlider.value = 0.3f;
		Menu.optionsSensitivitySlider.value = 0.8f;
		// Choosing low quality clears the medium button, because the quality buttons act as one
		// group, and it sets quality level 0.
		Menu.optionsLowQualityButton.value = true;
		Menu.optionsChatToggle.value = false;
		// Turning the right joystick on clears the left one, in the toggle and in GameInput, and
		// stores JoystickLeft as 0.
		Menu.joystickRightToggle.value = true;
		Menu.autoAimChatToggle.value = false;
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal(0.8f, GameInput.Instance.sensitivity);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.False(Menu.optionsMediumQualityButton.value);
		Assert.False(MultiplayerChat.chatEnabled);
		Assert.False(GameInput.Instance.joystickLeft);
		Assert.False(Menu.joystickLeftToggle.value);
		Assert.False(GlobalManager.AUTO_AIM);
		Assert.Equal(new[] { 0.3f, 0.8f }, new[] { PlayerPrefs.GetFloat("Volume"), PlayerPrefs.GetFloat("Sensitivity") });
		// The default of 9 separates a missing key from a stored 0, so this check requires all
		// four keys to exist with value 0.
		Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { "Quality", "ChatEnable", "JoystickLeft", "AutoAim" }.Select(k => PlayerPrefs.GetInt(k, 9)));
		Menu.optionsHighQualityButton.value = true;
		Assert.Equal(5, PlayerPrefs.GetInt("Quality"));

		// The live values are moved away from the saved ones, so the reload has to restore them
		// from PlayerPrefs rather than keep whatever was left in memory.
		GlobalManager.AUTO_AIM = true;
		AudioListener.volume = 1f;
		Engine.LoadLevel(GameScene.GameLevel);
		Engine.Frames(5);
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.Equal(0.8f, Menu.optionsSensitivitySlider.value);
		Assert.True(Menu.optionsHighQualityButton.value);
		Assert.False(Menu.optionsChatToggle.value);
		Assert.True(Menu.joystickRightToggle.value);
		Assert.False(Menu.autoAimChatToggle.value);
		Assert.False(GlobalManager.AUTO_AIM);
	}

	/// <summary>
	/// A zombie kill ends a SURVIVE mission in a loss. Restart reloads level 1 with the same
	/// mission, and after a win Continue goes to level 0 and clears the mission.
	/// </summary>
	[Fact]
	public void SinglePlayerEndPanelsRestartTheLevelOrContinueToTheMenu()
	{
		GameManager gm = Load(Mission.SURVIVE);
		NGUIGameMenu menu = Menu;
		Click("Join");
		Kill(gm.myPlayer, "Zombie");
		Engine.Frames(30);
		Assert.True(Shown(menu.endSpPanelLose));
		Assert.False(Shown(menu.pausedPanel));
		Assert.Equal("Kills: 0\nReward: 0 $\n+0 Xp", menu.gameEndedSpLoseLabel.text);
		EndButton(menu.endSpPanelLose, "RestartButton");
		Engine.Frame();
		Assert.Equal(1, Application.loadedLevel);
		// Comparing against the local kept at the start proves the restart built a new menu.
		Assert.NotSame(menu, Menu);
		Assert.Equal(Mission.SURVIVE, GlobalManager.Instance.missions.GetCurrentMissionType());
		Engine.Frames(5);
		Click("Join");
		Assert.NotNull(GameManager.Instance.myPlayer.shooter);
		// GameEndSP takes the win flag, kills, cash and xp, and the label shows them in that
		// order: 3, 250 $, +1000 Xp.
		Menu.GameEndSP(true, 3, 250, 1000);
		Engine.Frames(30);
		Assert.Equal("Kills: 3\nReward: 250 $\n+1000 Xp", Menu.gameEndedSpWinLabel.text);
		EndButton(Menu.endSpPanelWin, "ContinueButton");
		Engine.Frame();
		Assert.Equal(0, Application.loadedLevel);
		Assert.Null(GlobalManager.Instance.missions.CurrentMission);
	}

	/// <summary>
	/// A later GameEndMP call replaces the panel opened by an earlier one. The Leave button loads
	/// level 0 and leaves the Photon room.
	/// </summary>
	[Fact]
	public void MultiplayerEndPanelsShowTheResultAndLeave()
	{
		LoadOnline("DM");
		Menu.GameEndMP(false, 4, 10, 20);
		Engine.Frames(30);
		Assert.True(Shown(Menu.endMpPanelLose));
		Assert.Equal("Kills: 4\nReward: 10 $\n+20 Xp", Menu.gameEndedLoseLabel.text);
		Menu.GameEndMP(true, 12, 150, 40);
		Engine.Frames(30);
		Assert.True(Shown(Menu.endMpPanelWin));
		Assert.False(Shown(Menu.endMpPanelLose));
		Assert.Equal("Kills: 12\nReward: 150 $\n+40 Xp", Menu.gameEndedWinLabel.text);
		EndButton(Menu.endMpPanelWin, "LeaveButton");
		Engine.Frame();
		Assert.Equal(0, Application.loadedLevel);
		Assert.Null(PhotonNetwork.room);
	}

	/// <summary>
	/// The offline deathmatch table starts with six active rows, with the local player first. Score
	/// changes made during play appear once Escape pauses the game. One change is set directly on a
	/// bot, and the other is a kill credited to "Player" that also gives that bot a death.
	/// </summary>
	[Fact]
	public void OfflineDeathmatchTableIsRefreshedWhenPausing()
	{
		GameManager gm = Load(Mission.DEATHMATCH);
		Assert.Equal(6, Rows().Split('|').Length);
		Assert.StartsWith("Player/0/0/|", Rows());
		Click("Join");
		gm.players[1].kills = 2;
		Kill(gm.players[2], "Player");
		Escape();
		string[] rows = Rows().Split('|');
		Assert.Equal("Player/1/0/", rows[0]);
		Assert.Equal(gm.players[1].name + "/2/0/", rows[1]);
		Assert.Equal(gm.players[2].name + "/0/1/", rows[2]);
	}

	/// <summary>
	/// Rows are grouped under Team A and Team B headers. The format string starts at index 1, so
	/// players[0] has no row before Join. After Join, the local player's row heads Team A.
	/// </summary>
	[Fact]
	public void OfflineTeamTableListsTeamAThenTeamB()
	{
		GameManager gm = Load(Mission.TEAM_DEATHMATCH);
		string[] names = gm.players.Select(p => p.name).ToArray();
		Assert.Equal(string.Format("Team A///|{1}/0/0/|{2}/0/0/|Team B///|{3}/0/0/|{4}/0/0/|{5}/0/0/", names), Rows());
		Click("Join");
		Escape();
		Assert.StartsWith("Team A///|Player/0/0/|", Rows());
	}

	/// <summary>
	/// In DM every player sits under a single "Player" header. In TDM the table splits into "In
	/// Game" for players with a team and "Waiting" for the local spectator and Cid, and waiting
	/// rows show no kills or deaths. A ping of 0 prints as blank, while 45 prints as is.
	/// </summary>
	[Theory]
	[InlineData("DM", "Player///|Bob/3/1/|Cid/2/0/45|Dan/0/0/")]
	[InlineData("TDM", "In Game///|Bob/3/1/|Dan/0/0/|Waiting///|Player///|Cid///45")]
	public void OnlineTableShowsSpectatorsWaitingAndBlankZeroPing(string mode, string rows)
	{
		LoadOnline(mode);
		PhotonPlayer bob = PhotonNetwork.AddPlayer("Bob");
		bob.customProperties["TeamName"] = "Team A";
		bob.customProperties["Kills"] = 3;
		bob.customProperties["Deaths"] = 1;
		bob.customProperties["Ping"] = 0;
		PhotonPlayer cid = PhotonNetwork.AddPlayer("Cid");
		cid.customProperties["Kills"] = 2;
		cid.customProperties["Ping"] = 45;
		PhotonNetwork.AddPlayer("Dan").customProperties["TeamName"] = "Team B";
		// The 70-frame wait gives the table time to include the three added remote players before
		// it is read.
		Engine.Frames(70);
		Assert.Equal(rows, Rows());
	}

	/// <summary>
	/// The mission info text, the in-game info view and its "0 / 3" progress, the ammo and action
	/// labels, and the wave label are all checked. An empty wave text hides the wave label. The
	/// team-score state swaps the two in-game views.
	/// </summary>
	[Fact]
	public void HudShowsInfoPromptsAndViews()
	{
		Load(Mission.KILL_ENEMIES);
		NGUIGameMenu menu = Menu;
		Assert.Equal("Eliminate 3 enemies.\nMission Level: 1", menu.missionInfoLabel.text);
		Assert.False(menu.inGameInfoView.activeSelf || menu.inGameTeamScoreView.activeSelf);
		Click("Join");
		Engine.Frames(30);
		Assert.True(menu.inGameInfoView.activeSelf);
		Assert.False(menu.inGameTeamScoreView.activeSelf);
		Assert.Equal("0 / 3", menu.inGameInfoLabel.text);
		NGUIGameMenu.SetPlayerAmmo("12 / 30");
		NGUIGameMenu.SetActionsInfoText("Reloading");
		Assert.Equal("12 / 30", menu.ammoLabel.text);
		Assert.Equal("Reloading", menu.actionsInfoLabel.text);
		menu.SetWaveLabelText("Wave 2");
		Assert.True(menu.waveLabel.gameObject.activeSelf);
		Assert.Equal("Wave 2", menu.waveLabel.text);
		menu.SetWaveLabelText("");
		Assert.False(menu.waveLabel.gameObject.activeSelf);
		menu.SetInGameState(NGUIGameMenu.EInGameMenuState.TEAM_SCORE_VIEW);
		Assert.False(menu.inGameInfoView.activeSelf);
		Assert.True(menu.inGameTeamScoreView.activeSelf);

		GameObject button = menu.pickupButton.gameObject;
		string shown = "";
		// The frame is stepped after each check. The same prompt is set four times in a row, and
		// the pickup button is expected to appear only on the fourth call, giving "0001", while
		// each call returns false.
		for (int i = 0; i < 4; i++, Engine.Frame())
		{
			Assert.False(NGUIGameMenu.SetLowerInfoText("Take Smg"));
			shown += button.activeSelf ? "1" : "0";
		}
		Assert.Equal("0001", shown);
		Assert.Equal("Take Smg", menu.lowerInfoLabel.text);
		// After a click, the next call with the prompt returns true once. An empty prompt returns
		// false and hides the button, and after four more calls and frames it shows again.
		menu.pickupButton.Click();
		Assert.True(NGUIGameMenu.SetLowerInfoText("Take Smg"));
		Assert.False(NGUIGameMenu.SetLowerInfoText(""));
		Assert.False(button.activeSelf);
		for (int i = 0; i < 4; i++, Engine.Frame())
			Assert.False(NGUIGameMenu.SetLowerInfoText("Take Smg"));
		Assert.True(button.activeSelf);
	}
}
