using UnityEngine;

/// <summary>
/// A patrol point. Occupy and Free count the bots that claim it; it is free at zero claims.
/// </summary>
public class AiWaypoint : MonoBehaviour
{
	private int occupiedCount;

	public void Occupy()
	{
		occupiedCount++;
	}

	public void Free()
	{
		occupiedCount--;
	}

	public bool IsFree()
	{
		return occupiedCount == 0;
	}
}
