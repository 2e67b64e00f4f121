using UnityEngine;

namespace GalraTix
{
	/// <summary>
	/// An event for a Brain's goal: "OnTargetReached", "OnFireRemote" (dataVector is the shot's
	/// position) or "ActorDead" (dataStr is the dead actor's name).
	/// </summary>
	public class AIGenericEvent
	{
		public string eventName;
		public Vector3 dataVector;
		public string dataStr = string.Empty;

		public AIGenericEvent(string _eventName)
		{
			eventName = _eventName;
		}
	}
}
