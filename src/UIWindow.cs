using System.Collections;
using UnityEngine;

/// <summary>
/// A panel of the in-game menu. Show activates it; Hide deactivates it at once when instant, else
/// after fadeDuration seconds of real time.
/// </summary>
public class UIWindow : MonoBehaviour
{
	public float fadeDuration = 0.25f;

	public void Show(bool instant)
	{
		StopAllCoroutines();
		gameObject.SetActive(true);
	}

	public void Hide(bool instant)
	{
		if (instant)
			gameObject.SetActive(false);
		else if (gameObject.activeInHierarchy)
			StartCoroutine(HideAfterFade());
	}

	private IEnumerator HideAfterFade()
	{
		yield return new WaitForSecondsRealtime(fadeDuration);
		gameObject.SetActive(false);
	}
}
