/*
 * Exercises standalone helpers: pool preloading, texture lookup, per-class sound tickets,
 * spawn-point choice, faction hit rules, a scale tween, typed level-config params, the gift queue,
 * the contrast effect toggle and interstitial ad timing. Each test builds only the components it
 * needs on new GameObjects. Where timing matters, time advances only through Engine frames, so the
 * durations in assertions are simulated seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class UtilityTests : EngineTest
{
	/// <summary>
	/// Empty MonoBehaviour used only to host a coroutine on a test object.
	/// </summary>
	private class Host : MonoBehaviour
	{
	}

	/// <summary>
	/// After one frame the creator has made the "Effects" pool under its own transform, holding 3
	/// despawned clones of each of the 2 prefabs, 6 in all.
	/// </summary>
	[Fact]
	public void PoolsCreatorPreloadsEachPrefabInItsNamedPool()
	{
		GamePoolsCreator creator = new GameObject("GamePools").AddComponent<GamePoolsCreator>();
		creator.m_PoolName = "Effects";
		creator.m_GamePoolObjects = new List<GameObject> { Engine.Prefab("Blood"), Engine.Prefab("Spark") };
		creator.m_PreloadAmount = 3;
		Engine.Frame();
		SpawnPool pool = PoolManager.Pools["Effects"];
		Assert.Same(creator.transform, pool.group.parent);
		Assert.Equal(new[] { "Blood(Clone)", "Spark(Clone)" }, pool.despawned.Select(t => t.name).Distinct());
		Assert.Equal(6, pool.despawned.Count);
	}

	/// <summary>
	/// Lookup is exact and case-sensitive, so a prefix ("rank") or a different case ("Rank_1")
	/// returns null.
	/// </summary>
	[Fact]
	public void TexturesAreFoundByExactName()
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		GameResources resources = GlobalManager.Instance.resources;
		Assert.Equal("rank_2", resources.GetTexture("rank_2").name);
		Assert.Null(resources.GetTexture("rank"));
		Assert.Null(resources.GetTexture("Rank_1"));
	}

	/// <summary>
	/// Class 901 allows 2 tickets. Two are granted for 0.5 s and a third is refused. Class 902
	/// allows 1 for 0.25 s. At 0.25 s, 901 is still full but 902 is free again. At 0.5 s both 901
	/// tickets have expired and two more are granted. A new manager starts empty, so 903 is granted
	/// again after the old manager is destroyed.
	/// </summary>
	[Fact]
	public void SoundTicketsAreLimitedPerClassAndFreedAfterTheirTimer()
	{
		GameSoundManager sounds = new GameObject("GameSoundManager").AddComponent<GameSoundManager>();
		Assert.True(sounds.GetSoundTicket(901, 2, 0.5f));
		Assert.True(sounds.GetSoundTicket(901, 2, 0.5f));
		Assert.False(sounds.GetSoundTicket(901, 2, 0.25f));
		Assert.True(sounds.GetSoundTicket(902, 1, 0.25f));
		Engine.Frame(0.25f);
		Assert.False(sounds.GetSoundTicket(901, 2, 0.25f));
		Assert.True(sounds.GetSoundTicket(902, 1, 0.25f));
		Engine.Frame(0.25f);
		Assert.True(sounds.GetSoundTicket(901, 2, 0.25f));
		Assert.True(sounds.GetSoundTicket(901, 2, 0.25f));
		Engine.Frame(0.25f);
		Assert.True(sounds.GetSoundTicket(903, 1, 5f));
		UnityEngine.Object.Destroy(sounds.gameObject);
		Engine.Frame();
		Assert.True(new GameObject("GameSoundManager").AddComponent<GameSoundManager>().GetSoundTicket(903, 1, 5f));
	}

	/// <summary>
	/// Places a marker at x on the x axis. An empty faction leaves a plain point. Otherwise the
	/// marker gets a FactionComp for that faction with pooling off.
	/// </summary>
	private static Transform Point(string faction, float x)
	{
		GameObject go = new GameObject(faction);
		go.transform.position = new Vector3(x, 0, 0);
		if (faction.Length > 0)
		{
			FactionComp comp = go.AddComponent<FactionComp>();
			comp.faction = faction;
			comp.usingPool = false;
		}
		return go.transform;
	}

	/// <summary>
	/// Players stand at x=10 and x=50, and the spawn points are at 0, 60, 30 and 200. The default
	/// call returns the point at 200 every time, and the call with false returns the point at 30.
	/// Once Team A stands at 200, 30 calls are expected to return all four points.
	/// </summary>
	[Fact]
	public void FreeSpawnPointsAreFarFromPlayersInPvpAndNearThemOtherwise()
	{
		List<Transform> points = new List<Transform> { Point("", 0), Point("", 60), Point("", 30), Point("", 200) };
		Point("Player", 10);
		Point("Team B", 50);
		Engine.Frame();
		for (int i = 0; i < 5; i++)
		{
			Assert.Same(points[3], GameUtils.GetFreeSpawnPoint(points));
			Assert.Same(points[2], GameUtils.GetFreeSpawnPoint(points, false));
		}
		Point("Team A", 200);
		Engine.Frame();
		Assert.Equal(4, Enumerable.Range(0, 30).Select(i => GameUtils.GetFreeSpawnPoint(points)).Distinct().Count());
	}

	/// <summary>
	/// A same-faction hit is blocked only for a faction such as Zombie. Player on Player and empty
	/// factions can hit. Some scene names map to display names, and Arena maps to "".
	/// </summary>
	[Fact]
	public void OnlyNonPlayerFactionsCannotHitThemselvesAndLevelsHaveShownNames()
	{
		Assert.False(GameUtils.CheckCanHit("Zombie", "Zombie"));
		Assert.True(GameUtils.CheckCanHit("Player", "Player"));
		Assert.True(GameUtils.CheckCanHit("", ""));
		Assert.True(GameUtils.CheckCanHit("Zombie", "Player"));
		Assert.Equal("Bastion", GameUtils.GetDisplayNameOfLevel("Ship"));
		Assert.Equal("Night", GameUtils.GetDisplayNameOfLevel("NightCity"));
		Assert.Equal("", GameUtils.GetDisplayNameOfLevel("Arena"));
	}

	/// <summary>
	/// A 1 s tween from scale 1 to 2 grows for the first half and shrinks back over the second.
	/// With 0.125 s frames, x goes 1.25, 1.5, 1.75, 2, then 1.75 back down to 1.
	/// </summary>
	[Fact]
	public void TweenScaleGrowsForHalfTheTimeThenShrinksBack()
	{
		GameObject icon = new GameObject("Icon");
		icon.AddComponent<Host>().StartCoroutine(GameUtils.TweenScaleGO(icon, Vector3.one, Vector3.one * 2f, 1f));
		float[] scales = new float[8];
		for (int i = 0; i < 8; i++)
		{
			Engine.Frame(0.125f);
			scales[i] = icon.transform.localScale.x;
		}
		Assert.Equal(new[] { 1.25f, 1.5f, 1.75f, 2f, 1.75f, 1.5f, 1.25f, 1f }, scales);
	}

	/// <summary>
	/// Setting a key again keeps the last value. Reading the text "Snow" as an int throws
	/// FormatException. A missing key reads as "", -1 or -1f. ResetConfig clears the params, the
	/// name and the difficulty.
	/// </summary>
	[Fact]
	public void LevelConfigParamsAreTypedWithDefaultsAndReset()
	{
		GameplayLevelConfig config = new GameplayLevelConfig();
		config.SetIntParam("waves", 8);
		config.SetIntParam("waves", 9);
		config.SetFloatParam("speed", 1.5f);
		config.SetParam("map", "Snow");
		config.name = "Level";
		config.difficulty = 2;
		Assert.Equal(9, config.GetIntParam("waves"));
		Assert.Equal(1.5f, config.GetFloatParam("speed"));
		Assert.Equal("Snow", config.GetParam("map"));
		Assert.Throws<FormatException>(() => config.GetIntParam("map"));
		config.RemoveParam("map");
		Assert.False(config.HasParam("map"));
		Assert.Equal("", config.GetParam("map"));
		Assert.Equal(-1, config.GetIntParam("map"));
		Assert.Equal(-1f, config.GetFloatParam("map"));
		config.ResetConfig();
		Assert.False(config.HasParam("waves"));
		Assert.Equal("", config.name);
		Assert.Equal(0, config.difficulty);
	}

	/// <summary>
	/// The second gift with id 7 is dropped, so GetGift hands out gifts oldest first: daily, then
	/// level. The daily callback runs while CheckGift(7) is still true, and after collection it is
	/// false.
	/// </summary>
	[Fact]
	public void GiftsKeepTheFirstOfAnIdAndCollectOldestFirst()
	{
		GiftManager gifts = new GameObject("Gifts").AddComponent<GiftManager>();
		List<string> collected = new List<string>();
		gifts.AddGift(7, "daily", 100, 50, g => collected.Add(g.message + gifts.CheckGift(g.id)));
		gifts.AddGift(3, "level", 0, 500, null);
		gifts.AddGift(7, "again", 0, 0, g => collected.Add(g.message));
		Assert.Equal("daily", gifts.GetGift().message);
		gifts.CollectGift(gifts.GetGift());
		Assert.Equal(new[] { "dailyTrue" }, collected);
		Assert.False(gifts.CheckGift(7));
		Assert.Equal(500, gifts.GetGift().cashReward);
		gifts.CollectGift(gifts.GetGift());
		Assert.Null(gifts.GetGift());
	}

	/// <summary>
	/// After the first frame, a pref of 0 disables the effect. CheckActiveEffects re-reads the pref
	/// on each call, and a missing key turns the effect on.
	/// </summary>
	[Fact]
	public void ContrastEffectFollowsThePrefAndIsOnWithoutIt()
	{
		GameObject camera = new GameObject("Main Camera");
		PostEffectsHelper helper = camera.AddComponent<PostEffectsHelper>();
		helper.contrastEffect = camera.AddComponent<AmplifyColorEffect>();
		PlayerPrefs.SetInt("Contrast", 0);
		Engine.Frame();
		Assert.False(helper.contrastEffect.enabled);
		PlayerPrefs.SetInt("Contrast", 1);
		helper.CheckActiveEffects();
		Assert.True(helper.contrastEffect.enabled);
		PlayerPrefs.SetInt("Contrast", 0);
		helper.CheckActiveEffects();
		Assert.False(helper.contrastEffect.enabled);
		PlayerPrefs.DeleteKey("Contrast");
		helper.CheckActiveEffects();
		Assert.True(helper.contrastEffect.enabled);
	}

	/// <summary>
	/// With time scale 0 and 0.5 s frames, only real time counts. After the first show, the test
	/// expects no second show at 19.5 s or 20.5 s, but one at 40.5 s. Reloading the menu keeps the
	/// same single AdManager.
	/// </summary>
	[Fact]
	public void AdsLoadAtStartShowWhenLoadedAndReloadTwentyRealSecondsAfterAShow()
	{
		GameScene.Setup();
		Engine.LoadLevel(GameScene.MenuLevel);
		AdManager ads = AdManager.Instance;
		Engine.Frame();
		ads.ShowAd();
		Assert.Equal(1, InterstitialAd.totalShowCount);
		Time.timeScale = 0f;
		Engine.Frames(39, 0.5f);
		ads.ShowAd();
		Engine.Frames(2, 0.5f);
		ads.ShowAd();
		Assert.Equal(1, InterstitialAd.totalShowCount);
		Engine.Frames(40, 0.5f);
		ads.ShowAd();
		Assert.Equal(2, InterstitialAd.totalShowCount);
		Engine.LoadLevel(GameScene.MenuLevel);
		Engine.Frame();
		Assert.Same(ads, AdManager.Instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(AdManager)));
	}
}
