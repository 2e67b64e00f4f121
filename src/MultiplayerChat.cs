using UnityEngine;

public class MultiplayerChat : MonoBehaviour
{
	public static bool chatEnabled = true;

	/// <summary>
	/// Re-reads the "ChatEnable" setting the options menu has just saved.
	/// </summary>
	public static void UpdateChatEnable()
	{
		chatEnabled = PlayerPrefs.GetInt("ChatEnable", 1) > 0;
	}
}
