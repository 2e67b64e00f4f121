/*
 * Looks up a texture by name in a serialized array and returns the first entry whose name compares
 * equal, or null if none does.
 */
using System;
using UnityEngine;

public class GameResources : MonoBehaviour
{
	[Serializable]
	public class GameTexture
	{
		public string name;
		public Texture texture;
	}

	public GameTexture[] textures;

	public Texture GetTexture(string name)
	{
		foreach (GameTexture t in textures)
		{
			if (t.name.CompareTo(name) == 0)
				return t.texture;
		}
		return null;
	}
}
