using UnityEngine;

/// <summary>
/// Draws the object's name above it on screen.
/// </summary>
public class DrawPlayerName : MonoBehaviour
{
	public float height = 2.3f;

	private GUIStyle style = new GUIStyle();

	void OnGUI()
	{
		if (!Camera.main)
			return;
		Vector3 pos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * height);
		if (pos.z > 0)
			GUI.Label(new Rect(pos.x - 50f, Screen.height - pos.y - 10f, 100f, 20f), gameObject.name, style);
	}
}
