// The start: plays the menu choices that come before the game scene, loads the scene on the
// engine stand-in and runs it, printing what the menu shows and what happens in the level.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Setup follows Engine.Reset, as Setup requires. The menu level is loaded and run one frame
	/// before PlayMenuChoices, because that method reads GlobalManager.Instance, which level 0
	/// creates.
	/// </summary>
	public static void Main()
	{
		Engine.Reset();
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		Engine.Frame();
		GameScene.PlayMenuChoices("Player1", 0);
		// CurrentMission is read after PlayMenuChoices has started the mission.
		MissionsManager.MissionData mission = GlobalManager.Instance.missions.CurrentMission;
		Console.WriteLine("Logged in as " + GlobalManager.Instance.profile.PlayerName + "; mission " + mission.missionType + " (" + mission.maxPlayers + " players)");

		Engine.LoadLevel(GameScene.GameLevel);
		// The scene runs 30 frames before its menu is first printed.
		Engine.Frames(30);
		PrintMenu("The scene starts");

		NGUIGameMenu menu = NGUIGameMenu.Instance;
		// Find returns null when no button is named "Join", and Click would then throw
		// NullReferenceException.
		menu.menuButtons.Find(b => b.name == "Join").Click();
		Engine.Frames(30);
		PrintMenu("After a click on Join");

		// Sixty passes of 60 frames each. A report is printed when second reaches 10, 20, 30, 40,
		// 50 and 60, six in all.
		for (int second = 1; second <= 60; second++)
		{
			Engine.Frames(60);
			if (second % 10 == 0)
				PrintLevel(second);
		}

		// Escape is held for exactly one frame and then released.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
		Engine.Frames(30);
		PrintMenu("After Escape");
	}

	private static void PrintMenu(string title)
	{
		NGUIGameMenu menu = NGUIGameMenu.Instance;
		Console.WriteLine();
		Console.WriteLine("== " + title);
		// Only these five panels are checked, so the two multiplayer end panels are never printed.
		foreach (UIWindow panel in new[] { menu.hudPanel, menu.pausedPanel, menu.loadingPanel, menu.endSpPanelWin, menu.endSpPanelLose })
		{
			if (panel.gameObject.activeSelf)
				Console.WriteLine("Panel: " + panel.name);
		}
		if (menu.pausedPanel.gameObject.activeSelf)
		{
			List<string> buttons = new List<string>();
			foreach (UIButton button in menu.menuButtons)
			{
				if (button.gameObject.activeSelf)
					buttons.Add(button.GetComponentInChildren<UILabel>().text);
			}
			Console.WriteLine("Buttons: " + string.Join(", ", buttons));
			Console.WriteLine("Room: " + menu.roomLabelName.text.Replace("\n", " "));
			// activeInHierarchy also requires the paused panel and every other parent to be
			// active, unlike the activeSelf checks above.
			if (menu.missionInfoObj.activeInHierarchy)
				Console.WriteLine("Mission: " + menu.missionInfoLabel.text.Replace("\n", " "));
			foreach (NGUIGameMenu.PlayerListEntry row in menu.playerListTable)
			{
				if (row.obj.activeInHierarchy)
					Console.WriteLine("  " + row.playerNameLabel.text + "  kills " + row.killsLabel.text + "  deaths " + row.deathsLabel.text);
			}
		}
		else
		{
			// Shows the team scores when the team view is active, and the info label otherwise.
			string info = menu.inGameTeamScoreView.activeSelf ? "Team A " + menu.inGameBlueScoreLabel.text + " : " + menu.inGameRedScoreLabel.text + " Team B" : menu.inGameInfoLabel.text;
			Console.WriteLine("HUD: " + menu.hpLabel.text + " | " + info + " | " + menu.waveLabel.text);
		}
	}

	private static void PrintLevel(int second)
	{
		Console.WriteLine();
		Console.WriteLine("== " + second + " s after joining");
		GameObject me = GlobalManager.Instance.MyPlayerInstance;
		Console.WriteLine("Player at " + me.transform.position + ", " + NGUIGameMenu.Instance.hpLabel.text + ", " + NGUIGameMenu.Instance.waveLabel.text);
		foreach (GameManager.Player player in GameManager.Instance.players)
		{
			// The player's own instance is skipped so only bots are listed; entries with no
			// shooter are skipped too.
			if (player.shooter != null && player.shooter != me)
				Console.WriteLine("Bot " + player.name + " at " + player.shooter.transform.position + " (" + player.shooter.GetComponent<AIController>().weapon + ")");
		}
		// Lists every ZombieAiController in the scene, dead or alive, with the distance rounded to
		// a whole number of units.
		foreach (ZombieAiController zombie in UnityEngine.Object.FindObjectsOfType(typeof(ZombieAiController)))
		{
			string state = zombie.isDead ? "dead" : zombie.animationState;
			Console.WriteLine(zombie.name + " " + state + ", " + Mathf.RoundToInt(Vector3.Distance(zombie.transform.position, me.transform.position)) + " m from the player");
		}
	}
}
