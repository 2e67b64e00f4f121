using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run scripts: a fresh engine with its own PlayerPrefs file, and no
/// script exception left when the test ends.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	protected EngineTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath);
		Engine.Reset();
	}

	/// <summary>
	/// The menu level, where the player logs in and starts a mission of this type and progress
	/// offline, then the game level.
	/// </summary>
	protected void LoadGame(MissionsManager.MissionType type = MissionsManager.MissionType.KILL_ENEMIES, int progress = 1)
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		GameScene.PlayMenuChoices("Tester", 0);
		MissionsManager missions = GlobalManager.Instance.missions;
		missions.MissionOne = new MissionsManager.MissionData(10000 + progress, progress, type, 0);
		missions.StartMission(missions.MissionOne.missionId);
		Engine.LoadLevel(GameScene.GameLevel);
		Engine.Frames(5);
	}

	public virtual void Dispose()
	{
		Exception[] errors = Engine.Exceptions.ToArray();
		Engine.Reset();
		File.Delete(prefsPath);
		Assert.Empty(errors);
	}
}
