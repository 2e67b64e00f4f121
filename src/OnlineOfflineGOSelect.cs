using UnityEngine;

/// <summary>
/// Keeps the online room object active in an online game and the offline one otherwise.
/// </summary>
public class OnlineOfflineGOSelect : MonoBehaviour
{
	public GameObject onlineObj;
	public GameObject offlineObj;

	void Awake()
	{
		bool online = GlobalManager.Instance.OnlineGame;
		onlineObj.SetActive(online);
		offlineObj.SetActive(!online);
	}
}
