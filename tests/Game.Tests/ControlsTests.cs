/*
 * Checks touch buttons, the movement input path and faction membership. Button creates each button
 * under one shared Controls parent together with an EasyButton, so EasyButton.Press and Release
 * can reach it by name, and deactivating the parent hides every button at once. The button tests
 * step frames between presses to tell apart the first frames after a press, when GetDown holds,
 * from later frames where only GetPressed does. The movement test feeds axes, a key and a button
 * through Input and reads FPScontroller's fields and the player's position. The faction test
 * follows FactionManager's lists through start, spawn, despawn, death and destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ControlsTests : EngineTest
{
	private readonly Transform controls;
	private readonly string[] names = { "ActivateButton", "AimButton", "ChangeButton", "ChangeLeftButton", "CrouchButton" };

	public ControlsTests()
	{
		controls = new GameObject("Controls").transform;
	}

	private T Button<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = controls;
		go.AddComponent<EasyButton>();
		return go.AddComponent<T>();
	}

	[Fact]
	public void TouchButtonsReportHeldAndDownFromTheirOwnPresses()
	{
		ActivateButton activate = Button<ActivateButton>("ActivateButton");
		AimButton aim = Button<AimButton>("AimButton");
		ChangeButton change = Button<ChangeButton>("ChangeButton");
		ChangeLeftButton changeLeft = Button<ChangeLeftButton>("ChangeLeftButton");
		CrouchButton crouch = Button<CrouchButton>("CrouchButton");
		Engine.Frame();
		EasyButton.Press("ActivateButton");
		EasyButton.Press("AimButton");
		EasyButton.Press("ChangeButton");
		EasyButton.Press("CrouchButton");
		// AimButton.GetPressed reads true once and then false on a second call in the same frame,
		// while ChangeButton.GetDown stays true on repeated calls within the frame.
		Assert.True(aim.GetPressed());
		Assert.False(aim.GetPressed());
		Assert.True(activate.GetDown());
		Assert.True(change.GetDown());
		Assert.True(change.GetDown());
		// A button that was never pressed reports neither state.
		Assert.False(changeLeft.GetPressed() || changeLeft.GetDown());
		Engine.Frame();
		// After one frame a held button still reports GetPressed but no longer GetDown.
		Assert.True(activate.GetPressed() && !activate.GetDown());
		Assert.False(change.GetDown());
		Assert.True(change.GetPressed());
		// CrouchButton keeps GetDown through the first frame after its press and loses it after
		// the second, unlike ActivateButton and ChangeButton.
		Assert.True(crouch.GetDown());
		EasyButton.Press("ChangeLeftButton");
		// A press made between frames shows as GetDown at once, without waiting for a frame.
		Assert.True(changeLeft.GetDown());
		Engine.Frame();
		Assert.False(crouch.GetDown() || changeLeft.GetDown());
		Assert.True(crouch.GetPressed() && changeLeft.GetPressed());
		// Release clears pressed and down immediately and leaves the other held buttons, such as
		// Crouch, untouched.
		EasyButton.Release("ActivateButton");
		EasyButton.Release("ChangeButton");
		Assert.False(activate.GetPressed() || activate.GetDown() || change.GetPressed());
		Assert.True(crouch.GetPressed());
	}

	[Fact]
	public void TouchButtonsClearWhenNoTouchIsLeft()
	{
		ActivateButton activate = Button<ActivateButton>("ActivateButton");
		AimButton aim = Button<AimButton>("AimButton");
		ChangeButton change = Button<ChangeButton>("ChangeButton");
		ChangeLeftButton changeLeft = Button<ChangeLeftButton>("ChangeLeftButton");
		CrouchButton crouch = Button<CrouchButton>("CrouchButton");
		foreach (string name in names)
			EasyButton.Press(name);
		// The releases happen while the Controls parent is inactive. After reactivation the
		// buttons still report pressed, and only the next frame clears them, because by then no
		// touch is left.
		controls.gameObject.SetActive(false);
		foreach (string name in names)
			EasyButton.Release(name);
		controls.gameObject.SetActive(true);
		Assert.True(activate.GetPressed() && change.GetPressed() && changeLeft.GetPressed() && crouch.GetPressed());
		Engine.Frame();
		Assert.Equal(new bool[9], new[] { activate.GetPressed(), activate.GetDown(), aim.GetPressed(), change.GetPressed(), change.GetDown(),
			changeLeft.GetPressed(), changeLeft.GetDown(), crouch.GetPressed(), crouch.GetDown() });
	}

	[Fact]
	public void MovementInputMovesTheMotorAndEachCrouchTapFlipsCrouch()
	{
		Button<CrouchButton>("CrouchButton");
		new GameObject("GameInput").AddComponent<GameInput>();
		GameObject player = new GameObject("Player");
		FPScontroller motor = player.AddComponent<FPScontroller>();
		player.AddComponent<FPSinput>();
		// The player faces 90 degrees about Y, so forward Vertical input points along world +X and
		// Horizontal input along -Z.
		player.transform.rotation = Quaternion.Euler(0, 90, 0);
		Input.SetAxis("Vertical", 0.5f);
		Engine.Frame(0.5f);
		// Vertical 0.5 gives a move direction of (0.25,0,0), and the next half-second frame moves
		// the player 0.5 along X.
		Assert.True(motor.inputMoveDirection == new Vector3(0.25f, 0, 0));
		Engine.Frame(0.5f);
		Assert.True(player.transform.position == new Vector3(0.5f, 0, 0));
		Input.SetAxis("Horizontal", 1f);
		Input.SetAxis("Vertical", 1f);
		Input.SetKey(KeyCode.LeftShift, true);
		Input.SetButton("Jump", true);
		Engine.Frame(0.5f);
		// With both axes at 1 the direction is (1,0,-1) normalized, and with LeftShift held and
		// Jump down the player covers 4 units in the next half second.
		Assert.True(motor.inputMoveDirection == new Vector3(1f, 0, -1f).normalized);
		Assert.True(motor.inputRun && motor.inputJump);
		Vector3 start = player.transform.position;
		Engine.Frame(0.5f);
		Assert.Equal(4f, Vector3.Distance(start, player.transform.position), 4);
		Input.SetAxis("Horizontal", 0f);
		Input.SetAxis("Vertical", 0f);
		// Holding CrouchButton over six frames flips crouch once, not every frame; only a release
		// followed by a new press flips it back.
		EasyButton.Press("CrouchButton");
		Engine.Frames(3);
		Assert.True(motor.crouch);
		Engine.Frames(3);
		Assert.True(motor.crouch);
		EasyButton.Release("CrouchButton");
		EasyButton.Press("CrouchButton");
		Engine.Frames(3);
		Assert.False(motor.crouch);
	}

	[Fact]
	public void FactionMembersJoinAtStartOrOnSpawnAndLeaveOnDeathDespawnAndDestroy()
	{
		GameObject bot = new GameObject("Bot");
		FactionComp botFaction = bot.AddComponent<FactionComp>();
		botFaction.faction = "Bots";
		botFaction.usingPool = false;
		bot.AddComponent<PlayerDamage>();
		GameObject zombie = new GameObject("Zombie");
		// Unlike the bot, the zombie is expected to join its faction only when it receives
		// OnSpawned, not at the first frame.
		zombie.AddComponent<FactionComp>().faction = "Zombies";
		// These lists are held and checked again after later steps, so GetObjectsFromFaction must
		// return the live list for each faction rather than a copy.
		List<GameObject> bots = FactionManager.GetObjectsFromFaction("Bots");
		List<GameObject> zombies = FactionManager.GetObjectsFromFaction("Zombies");
		Assert.Empty(bots);
		Engine.Frame();
		Assert.Equal(new[] { bot }, bots);
		Assert.Empty(zombies);
		zombie.BroadcastMessage("OnSpawned");
		// A second OnSpawned must not add the zombie twice.
		zombie.BroadcastMessage("OnSpawned");
		Assert.Equal(new[] { zombie }, zombies);
		zombie.BroadcastMessage("OnDespawned");
		Assert.Empty(zombies);
		// Lethal damage takes the bot out of its faction straight away, without waiting for a
		// frame.
		bot.GetComponent<PlayerDamage>().TotalDamage(1000f, "Zombie", "Claws", "Body", Vector3.zero);
		Assert.Empty(bots);
		zombie.BroadcastMessage("OnSpawned");
		// A destroyed member is gone from its list once the frame that completes the destroy has
		// run.
		Object.Destroy(zombie);
		Engine.Frame();
		Assert.Empty(zombies);
		// An unknown faction gives an empty list, not null.
		Assert.Empty(FactionManager.GetObjectsFromFaction("Nobody"));
	}
}
