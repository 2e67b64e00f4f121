/*
 * Drives AutoAimController and MasterClientManager through simulated engine frames. Shooter builds
 * a bare shooter with a LookObject child 1.6 units up, and Target builds a body with PlayerDamage,
 * Head and Body hit boxes and a FactionComp. The aim tests then step frames and read the shooter's
 * yaw, or the angle between the look child and a chosen point. Yaw runs one shooter and target
 * pairing for 30 frames, then destroys both so every case starts from an empty scene. The
 * master-client tests rewrite a peer's MasterClientManagerTime on each step and watch whether the
 * local client becomes master.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CombatTests : EngineTest
{
	static AutoAimController Shooter(string mode)
	{
		// A GlobalManager is created only when none exists, and it starts offline; online cases
		// switch OnlineGame later through the change callback.
		if (!GlobalManager.Instance)
			new GameObject("GlobalManager").AddComponent<GlobalManager>().OnlineGame = false;
		GameManager.gameMode = mode;
		GameObject shooter = new GameObject("Shooter");
		GameObject look = new GameObject("LookObject");
		look.transform.parent = shooter.transform;
		look.transform.localPosition = new Vector3(0, 1.6f, 0);
		return shooter.AddComponent<AutoAimController>();
	}

	static GameObject Target(string faction, Vector3 position)
	{
		GameObject target = new GameObject(faction);
		target.transform.position = position;
		PlayerDamage damage = target.AddComponent<PlayerDamage>();
		foreach (string box in new[] { "Head", "Body" })
		{
			HitBox hitBox = new GameObject(box).AddComponent<HitBox>();
			hitBox.hitBoxName = box;
			hitBox.transform.parent = target.transform;
			// Head sits at local height 1.7 and Body at 1.1, so a target placed at y = -1 has its
			// head at 0.7, the point the first aim test converges on.
			hitBox.transform.localPosition = new Vector3(0, box == "Head" ? 1.7f : 1.1f, 0);
		}
		FactionComp comp = target.AddComponent<FactionComp>();
		comp.faction = faction;
		comp.usingPool = false;
		return target;
	}

	static float Off(Transform look, Vector3 point)
	{
		Vector3 to = (point - look.position).normalized;
		// Gives the angle in degrees between the look direction and the direction to the point;
		// the dot product is capped at 1 so that rounding just above 1 cannot make Acos return
		// NaN.
		return (float)(Math.Acos(Math.Min(1.0, (double)Vector3.Dot(look.forward, to))) * 180.0 / Math.PI);
	}

	[Fact]
	public void AutoAimTurnsStepByStepOntoTheHeadOfAZombieInView()
	{
		AutoAimController aim = Shooter("DM");
		Transform look = aim.transform.GetChild(0);
		Target("Zombie", new Vector3(2, -1, 20));
		Engine.Frame();
		// One frame after the target appears the yaw has moved only 0.01 to 0.17 degrees, so the
		// aim is expected to turn in small steps rather than snap onto the target.
		Assert.InRange(aim.transform.eulerAngles.y, 0.01f, 0.17f);
		Engine.Frames(180);
		Assert.True(Off(look, new Vector3(2, 0.7f, 20)) < 0.1f);
		// Once on target the aim must hold still: thirty more frames leave the look angles exactly
		// equal.
		Vector3 angles = look.eulerAngles;
		Engine.Frames(30);
		Assert.Equal(angles, look.eulerAngles);
	}

	[Fact]
	public void AutoAimTakesTheBodyWhenItIsCloserToTheView()
	{
		AutoAimController aim = Shooter("DM");
		// With the target at y = 0.5 the Body box sits at 1.6, level with the eye at 1.6, while
		// the Head is at 2.2, so the Body lies nearer the view line and is chosen.
		Target("Zombie", new Vector3(2, 0.5f, 20));
		Engine.Frames(180);
		Assert.True(Off(aim.transform.GetChild(0), new Vector3(2, 1.6f, 20)) < 0.1f);
	}

	static float Yaw(string mode, string faction, Vector3 position, Action<AutoAimController> change = null)
	{
		AutoAimController aim = Shooter(mode);
		GameObject target = Target(faction, position);
		if (change != null)
			change(aim);
		Engine.Frames(30);
		// The yaw must come back signed, because the last case below expects a negative value for
		// a target on the left.
		float yaw = GalraTix.UtilsMath.NormalizeAngle(aim.transform.eulerAngles.y);
		Object.Destroy(aim.gameObject);
		Object.Destroy(target);
		// Destroy completes only at the end of a frame, so one extra frame clears the scene before
		// the next case.
		Engine.Frame();
		return yaw;
	}

	[Fact]
	public void AutoAimPicksOnlyEnemiesOfTheModeInRangeAndAngleWhileEnabled()
	{
		Vector3 inView = new Vector3(2, 0, 20);
		// In TDM a Player-faction target is not aimed at and Team B is; in DM a Player target is.
		Assert.Equal(0f, Yaw("TDM", "Player", inView));
		Assert.True(Yaw("TDM", "Team B", inView) > 0f);
		Assert.True(Yaw("DM", "Player", inView) > 0f);
		// A zombie 60 units out is beyond range, and one at x = 8, z = 20 is too far off the view
		// angle, so both leave the yaw at 0.
		Assert.Equal(0f, Yaw("DM", "Zombie", new Vector3(0.5f, 0.5f, 60)));
		Assert.Equal(0f, Yaw("DM", "Zombie", new Vector3(8, 0, 20)));
		Assert.Equal(0f, Yaw("DM", "Zombie", inView, a => a.AutoAimEnabled = false));
		// AUTO_AIM is static, so it is set back before the assertion runs; a failing assertion
		// then cannot leave it off for later tests.
		float off = Yaw("DM", "Zombie", inView, a => GlobalManager.AUTO_AIM = false);
		GlobalManager.AUTO_AIM = true;
		Assert.Equal(0f, off);
		// Online, the room's GameMode and the local player's TeamName decide instead of
		// GameManager.gameMode: with TDM and local team Team B, Team A is aimed at and Team B is
		// not, even though the mode is set to DM.
		PhotonNetwork.CreateRoom("Room");
		PhotonNetwork.room.customProperties["GameMode"] = "TDM";
		PhotonNetwork.player.customProperties["TeamName"] = "Team B";
		Action<AutoAimController> online = a => GlobalManager.Instance.OnlineGame = true;
		Assert.True(Yaw("DM", "Team A", inView, online) > 0f);
		Assert.Equal(0f, Yaw("DM", "Team B", inView, online));
		// A second zombie is added at (3,0,30). The aim must still turn left, to the nearer zombie
		// at (-1,0,10), which gives a negative yaw.
		Assert.True(Yaw("DM", "Zombie", new Vector3(-1, 0, 10), a => Target("Zombie", new Vector3(3, 0, 30))) < 0f);
	}

	[Fact]
	public void MasterClientManagerTakesMasterWhenTheMastersTimeIsStale()
	{
		PhotonNetwork.CreateRoom("Room");
		PhotonNetwork.SetMasterClient(PhotonNetwork.AddPlayer("Stale"));
		PhotonPlayer fresh = PhotonNetwork.AddPlayer("Fresh");
		new GameObject("MasterClientManager").AddComponent<MasterClientManager>();
		Func<bool> master = () =>
		{
			fresh.customProperties["MasterClientManagerTime"] = PhotonNetwork.time;
			return PhotonNetwork.isMasterClient;
		};
		// The master publishes no time. Within 50 one-second steps the local client must not take
		// master yet, but it must publish its own MasterClientManagerTime as a double. Within 20
		// further steps it must become master.
		Assert.False(Engine.RunUntil(master, 50, 1f));
		Assert.IsType<double>(PhotonNetwork.player.customProperties["MasterClientManagerTime"]);
		Assert.True(Engine.RunUntil(master, 20, 1f));
	}

	[Fact]
	public void MasterClientManagerKeepsAFreshMasterAcrossTheTimeWrap()
	{
		PhotonNetwork.CreateRoom("Room");
		PhotonPlayer other = PhotonNetwork.AddPlayer("Other");
		PhotonNetwork.SetMasterClient(other);
		new GameObject("MasterClientManager").AddComponent<MasterClientManager>();
		Assert.False(Engine.RunUntil(() =>
		{
			// The master's time is always 2 seconds behind the current time, plus a large offset
			// that carries it across the wrap named in the test. The local client must still not
			// take master within 100 steps.
			other.customProperties["MasterClientManagerTime"] = PhotonNetwork.time - 2.0 + 4294967.5;
			return PhotonNetwork.isMasterClient;
		}, 100, 1f));
	}
}
