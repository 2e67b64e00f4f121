using System.Collections.Generic;
using UnityEngine;

namespace GalraTix
{
	public static class Utils
	{
		/// <summary>
		/// True when every listed object is at least dist away from obj; an empty list passes.
		/// </summary>
		public static bool CheckDistanceToList(GameObject obj, List<GameObject> list, float dist)
		{
			foreach (GameObject other in list)
			{
				if (Vector3.Distance(obj.transform.position, other.transform.position) < dist)
					return false;
			}
			return true;
		}

		/// <summary>
		/// True when every listed object is closer than dist to obj; an empty list passes.
		/// </summary>
		public static bool CheckDistanceToListReversed(GameObject obj, List<GameObject> list, float dist)
		{
			foreach (GameObject other in list)
			{
				if (Vector3.Distance(obj.transform.position, other.transform.position) >= dist)
					return false;
			}
			return true;
		}
	}
}
