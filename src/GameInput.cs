using UnityEngine;

/// <summary>
/// Reads the player's input: keyboard or joystick axes, jump, run, and crouch from the on-screen
/// CrouchButton or the C key. Instance also keeps the sensitivity and joystick side settings.
/// </summary>
public class GameInput : MonoBehaviour
{
	public static GameInput Instance;

	public float sensitivity = 0.5f;
	public bool joystickLeft = true;

	private CrouchButton crouchButton;

	void Awake()
	{
		Instance = this;
		crouchButton = FindObjectOfType(typeof(CrouchButton)) as CrouchButton;
		RefreshSensitivity();
		RefreshJoystickPosition(true);
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public static float GetMoveAxisHorizontal()
	{
		return Input.GetAxis("Horizontal");
	}

	public static float GetMoveAxisVertical()
	{
		return Input.GetAxis("Vertical");
	}

	public static bool GetButtonJump()
	{
		return Input.GetButton("Jump");
	}

	public static bool GetRunInput()
	{
		return Input.GetKey(KeyCode.LeftShift);
	}

	public static bool GetCrouchDown()
	{
		return GetCrouchButtonDown();
	}

	public static bool GetStandupDown()
	{
		return GetCrouchButtonDown();
	}

	private static bool GetCrouchButtonDown()
	{
		bool touched = Instance != null && Instance.crouchButton != null && Instance.crouchButton.GetDown();
		return touched || Input.GetKeyDown(KeyCode.C);
	}

	public void RefreshSensitivity()
	{
		if (PlayerPrefs.HasKey("Sensitivity"))
			sensitivity = PlayerPrefs.GetFloat("Sensitivity");
	}

	public void RefreshJoystickPosition(bool firstTime)
	{
		joystickLeft = PlayerPrefs.GetInt("JoystickLeft", 1) > 0;
	}
}
