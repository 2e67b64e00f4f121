/*
 * Plays a zombie's voice clips from the AI controller's animationState string. Each frame a change
 * of state runs the entry sound for the new state. While the state stays the same, a timer counts
 * down and then plays the repeating sound for that state. Each clip plays only if GameSoundManager
 * grants a ticket for a hash key. Idle, walk and run share the "Growl" key with 1 as the second
 * argument, while attack and die use their state name with 4. Awake expects an AudioSource and a
 * ZombieAiController on the same object.
 */
using UnityEngine;
public class ZombieSounds : MonoBehaviour
{
	void Awake ()
	{		
		animationComp = GetComponent<Animation>();
		audioSourceComp = GetComponent<AudioSource>();	
		aiController = GetComponent<ZombieAiController>();
	}
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
		// State changes are found by comparing the controller's state string with the last one
		// seen.
		string newState = aiController.animationState;
		if (currentAnimationSoundPlaying != newState)
		{
			currentAnimationSoundPlaying = newState;
			OnEnterAnimationSound();
		}
		else
		{
			UpdateAnimationSound();
		}	
	}
	void OnEnterAnimationSound()
	{
		// Idle, walk and run only set a short half-second delay on entry, so their first growl
		// comes soon after the state begins.
		if (currentAnimationSoundPlaying == "idle")
		{
			playSoundTimer = 0.5f;
		}
		else if (currentAnimationSoundPlaying == "walk")
		{
			playSoundTimer = 0.5f;
		}
		else if (currentAnimationSoundPlaying == "run")
		{
			playSoundTimer = 0.5f;
		}
		else if (currentAnimationSoundPlaying == "attack")
		{						
			// An attack sounds at once on entry, if a ticket is granted, and then may repeat after
			// 2 seconds.
			if (GameSoundManager.Instance.GetSoundTicket(currentAnimationSoundPlaying.GetHashCode(), 4, Random.Range(2.0f, 3.0f)))
			{
				if (attackClips.Length > 0)
				{
					PlayClip(attackClips[Random.Range(0, attackClips.Length)]);
				}	
			}
			playSoundTimer = 2.0f;
		}
		else if (currentAnimationSoundPlaying == "die")
		{			
			// The death sound is tried only on entry, because the repeating branch below has no
			// die case.
			if (GameSoundManager.Instance.GetSoundTicket(currentAnimationSoundPlaying.GetHashCode(), 4, Random.Range(2.0f, 3.0f)))
			{
				if (dieClips.Length > 0)
				{
					PlayClip(dieClips[Random.Range(0, dieClips.Length)]);
				}
			}
		}		
	}
	void UpdateAnimationSound()
	{
		if (playSoundTimer > 0)
		{
			playSoundTimer -= Time.deltaTime;
		}
		else
		{
			if (currentAnimationSoundPlaying == "idle")
			{
				if (GameSoundManager.Instance.GetSoundTicket(growlSound.GetHashCode(), 1, Random.Range(3.0f, 5.0f)))
				{
					if (idleClips.Length > 0)
					{
						PlayClip(idleClips[Random.Range(0, idleClips.Length)]);
					}
				}
				// The timer is reset whether or not a ticket was granted, so a zombie that is
				// refused waits the full period, here 7 seconds, before it tries again.
				playSoundTimer = 7.0f;
			}			
			else if(currentAnimationSoundPlaying == "walk")
			{
				if (GameSoundManager.Instance.GetSoundTicket(growlSound.GetHashCode(), 1, Random.Range(3.0f, 5.0f)))
				{
					if (walkClips.Length > 0)
					{
						PlayClip(walkClips[Random.Range(0, walkClips.Length)]);
					}
				}
				playSoundTimer = 7.0f;
			}
			else if (currentAnimationSoundPlaying == "run")
			{
				if (GameSoundManager.Instance.GetSoundTicket(growlSound.GetHashCode(), 1, Random.Range(3.0f, 5.0f)))
				{
					if (runClips.Length > 0)
					{
						PlayClip(runClips[Random.Range(0, runClips.Length)]);
					}
				}
				// Running growls repeat sooner, every 3 seconds.
				playSoundTimer = 3.0f;
			}
			else if (currentAnimationSoundPlaying == "attack")
			{
				if (GameSoundManager.Instance.GetSoundTicket(currentAnimationSoundPlaying.GetHashCode(), 4, Random.Range(2.0f, 3.0f)))
				{
					if (attackClips.Length > 0)
					{
						PlayClip(attackClips[Random.Range(0, attackClips.Length)]);
					}	
				}
				playSoundTimer = 5.0f;
			}
		}		
	}
	void PlayClip(AudioClip clip)
	{		
		// A single AudioSource is shared, so a new clip replaces any clip still playing.
		audioSourceComp.clip = clip;
		audioSourceComp.Play();
	}	
	private float playSoundTimer = 0;
	/// <summary>
	/// Starts empty so the first Update always counts as a state change.
	/// </summary>
	private string currentAnimationSoundPlaying = string.Empty;
	public AudioClip[] walkClips;
	public AudioClip[] runClips;
	public AudioClip[] idleClips;
	public AudioClip[] attackClips;
	public AudioClip[] dieClips;
	private AudioSource audioSourceComp;
	private Animation animationComp;	
	private ZombieAiController aiController;

	/// <summary>
	/// Only its hash is used, as the shared ticket key for idle, walk and run sounds.
	/// </summary>
	string growlSound = "Growl";
}
