using UnityEngine;

/// <summary>
/// Voice-over barks: each bark plays one of its clips on this object's AudioSource.
/// </summary>
public class VOManager : MonoBehaviour
{
	public enum eBark
	{
		PLAYER_KILL,
		PLAYER_BEING_ONFIRE,
	}

	public static VOManager Instance;

	public AudioClip[] killClips;
	public AudioClip[] onFireClips;

	private AudioSource audioSource;

	void Awake()
	{
		Instance = this;
		audioSource = GetComponent<AudioSource>();
	}

	public void BarkEvent(eBark bark)
	{
		AudioClip[] clips = bark == eBark.PLAYER_KILL ? killClips : onFireClips;
		if (clips.Length > 0)
		{
			audioSource.clip = clips[Random.Range(0, clips.Length)];
			audioSource.Play();
		}
	}
}
