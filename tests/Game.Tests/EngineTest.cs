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
	/// The menu level, then the game level of a mission started offline.
	/// </summary>
	protected void LoadGame(int mission = 0)
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		GameScene.PlayMenuChoices("Tester", mission);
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
