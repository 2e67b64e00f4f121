/*
 * Checks how hit boxes turn weapon messages into PlayerDamage, HUD text and game events, and how
 * DrawPlayerName's target bar follows the local player's own hits. Hit builds a HitBoxDamage for a
 * given shooter name, and Zone finds the named hit box under a player so that ApplyDamage or
 * ApplyExplosionDamage can be sent to it as a weapon would. Events are read from GameTest's
 * recorded list, where Last is the newest. The bar tests step frames and look in GUI.Drawn for the
 * bar's Label, Box and Texture.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class DamageTests : GameTest
{
	private static HitBox.HitBoxDamage Hit(float damage, string shooter)
	{
		return new HitBox.HitBoxDamage { damage = damage, shooterName = shooter, weaponName = "Smg" };
	}

	private static GameObject Zone(GameObject owner, string zone)
	{
		// Single throws if the player has no hit box with that name, or more than one.
		return owner.GetComponentsInChildren<HitBox>().Single(h => h.hitBoxName == zone).gameObject;
	}

	[Fact]
	public void HitZonesDamageThePlayerAndReportHitsAndDeath()
	{
		GameManager gm = Load(MissionsManager.MissionType.KILL_ENEMIES);
		Click("Join");
		Engine.Frame();
		GameObject me = gm.myPlayer.shooter, bot = gm.players[1].shooter;
		string botName = bot.name;
		// A head hit of 1 on a bot costs 2 hp, so head damage is doubled; the HUD still reads 100,
		// because it shows only the local player's hp.
		Zone(bot, "Head").SendMessage("ApplyDamage", Hit(1f, "Player"));
		Assert.Equal(bot.GetComponent<PlayerDamage>().hp - 2f, bot.GetComponent<PlayerDamage>().currentHp);
		Assert.Equal("HP 100", NGUIGameMenu.Instance.hpLabel.text);
		// A head hit of 2 from the bot takes the local player from 100 to 96. The PLAYER_HIT event
		// carries the victim's object, the victim name Player, the shooter's name and -1 in
		// nParam1.
		Zone(me, "Head").SendMessage("ApplyDamage", Hit(2f, botName));
		PlayerDamage damage = me.GetComponent<PlayerDamage>();
		Assert.Equal(96f, damage.currentHp);
		Assert.Equal("HP 96", NGUIGameMenu.Instance.hpLabel.text);
		GameEventArgs hit = events.Last();
		Assert.Equal(eEventType.PLAYER_HIT, hit.nType);
		Assert.Same(me, hit.obj1);
		Assert.Equal("Player", hit.strParam1);
		Assert.Equal(botName, hit.strParam2);
		Assert.Equal(-1, hit.nParam1);

		// An explosion of 90 on the body takes 96 down to 6, so it lands at face value, and this
		// hit reports nParam1 as 1.
		Zone(me, "Body").SendMessage("ApplyExplosionDamage", Hit(90f, "Player"));
		Assert.Equal(6f, damage.currentHp);
		Assert.Equal(1, events.Last().nParam1);
		// The remaining 6 hp are gone after 10 body damage, so the HUD shows 0 and the newest
		// event is PLAYER_DEAD with the bot as killer.
		Zone(me, "Body").SendMessage("ApplyDamage", Hit(10f, botName));
		Assert.Equal("HP 0", NGUIGameMenu.Instance.hpLabel.text);
		GameEventArgs dead = events.Last();
		Assert.Equal(eEventType.PLAYER_DEAD, dead.nType);
		Assert.Same(me, dead.obj1);
		Assert.Equal(botName, dead.strParam2);
		// Four PLAYER_HIT events: the bot's head hit and all three hits on the local player, the
		// lethal one included. Further hits on the dead player add no event and leave hp at 0.
		Assert.Equal(4, Count(eEventType.PLAYER_HIT));
		Zone(me, "Head").SendMessage("ApplyDamage", Hit(10f, botName));
		Assert.Equal(4, Count(eEventType.PLAYER_HIT));
		Assert.Equal(1, Count(eEventType.PLAYER_DEAD));
		Assert.Equal(0f, damage.currentHp);

		// A hit box with no owning player accepts the message but raises nothing, leaving five
		// events besides PLAYER_SPAWNED: four hits and one death.
		new GameObject("Loose").AddComponent<HitBox>().gameObject.SendMessage("ApplyDamage", Hit(10f, botName));
		Assert.Equal(5, events.Count(e => e.nType != eEventType.PLAYER_SPAWNED));
	}

	[Fact]
	public void TargetBarFollowsOwnHitsOfflineAndIsForgottenAfterSixSeconds()
	{
		GameManager gm = Load(MissionsManager.MissionType.KILL_ENEMIES);
		Click("Join");
		Engine.Frame();
		GameObject me = gm.myPlayer.shooter;
		GameObject[] bots = { gm.players[1].shooter, gm.players[2].shooter };
		foreach (GameObject bot in bots)
		{
			// With the NavMeshAgent off, each bot stays where it is placed, 10 units straight in
			// front of the local player.
			bot.GetComponent<NavMeshAgent>().enabled = false;
			bot.transform.position = me.transform.position + me.transform.forward * 10f;
		}
		PlayerDamage victim = bots[0].GetComponent<PlayerDamage>();
		// Damage between the two bots draws no bar; the bar responds only to hits whose shooter is
		// Player.
		bots[1].GetComponent<PlayerDamage>().TotalDamage(10f, bots[0].name, "Smg", "Body", Vector3.zero);
		Engine.Frame();
		Assert.DoesNotContain(GUI.Drawn, d => d.kind == "Box");
		victim.TotalDamage(10f, "Player", "Smg", "Body", Vector3.zero);
		// The bar is still drawn 330 frames after the player's hit and is gone 40 frames later.
		Engine.Frames(330);
		Assert.Contains(GUI.Drawn, d => d.kind == "Label" && d.text == bots[0].name);
		// Box width is the victim's full hp times 0.001 of the screen width, and Texture width its
		// current hp on the same scale; for example, 70 hp on a 1000-pixel screen gives 70 pixels.
		Assert.Equal(victim.hp * Screen.width * 0.001f, GUI.Drawn.Single(d => d.kind == "Box").rect.width, 3);
		Assert.Equal(victim.currentHp * Screen.width * 0.001f, GUI.Drawn.Single(d => d.kind == "Texture").rect.width, 3);
		Engine.Frames(40);
		Assert.Empty(GUI.Drawn);

		// With DrawPlayerName enabled on the other bot, even a hit by Player draws no Box.
		bots[1].GetComponent<DrawPlayerName>().enabled = true;
		bots[1].GetComponent<PlayerDamage>().TotalDamage(10f, "Player", "Smg", "Body", Vector3.zero);
		Engine.Frame();
		Assert.DoesNotContain(GUI.Drawn, d => d.kind == "Box");
	}

	[Fact]
	public void OnlineTheTargetBarFollowsHitsByTheLocalPlayersId()
	{
		LoadOnline("DM");
		Click("Join");
		// Online, the local player's object is renamed, so only the shooter name Player is
		// expected to mark the local player's hits.
		GameObject me = GlobalManager.Instance.MyPlayerInstance;
		me.name = "Me";
		PhotonNetwork.AddPlayer("Bob");
		GameObject bot = (GameObject)Object.Instantiate(GameScene.BotPrefab, me.transform.position + me.transform.forward * 10f, Quaternion.identity);
		bot.GetComponent<NavMeshAgent>().enabled = false;
		PlayerDamage victim = bot.GetComponent<PlayerDamage>();
		// While the bot's DrawPlayerName is enabled, even a hit by Player draws no Box.
		victim.TotalDamage(10f, "Bob", "Smg", "Body", Vector3.zero);
		victim.TotalDamage(10f, "Player", "Smg", "Body", Vector3.zero);
		Engine.Frame();
		Assert.DoesNotContain(GUI.Drawn, d => d.kind == "Box");
		bot.GetComponent<DrawPlayerName>().enabled = false;
		// With DrawPlayerName disabled, a hit by the other player still draws nothing, and the
		// following hit by Player draws the bar with the bot's name.
		victim.TotalDamage(10f, "Bob", "Smg", "Body", Vector3.zero);
		Engine.Frame();
		Assert.DoesNotContain(GUI.Drawn, d => d.kind == "Box");
		victim.TotalDamage(10f, "Player", "Smg", "Body", Vector3.zero);
		Engine.Frame();
		Assert.Contains(GUI.Drawn, d => d.kind == "Label" && d.text == bot.name);
		Assert.Contains(GUI.Drawn, d => d.kind == "Box");
	}
}
