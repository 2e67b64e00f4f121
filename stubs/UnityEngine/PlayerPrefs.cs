// Stand-in for UnityEngine.PlayerPrefs: int, float and string values kept in memory and saved to a
// JSON file (env UNITY_PLAYERPREFS, default "playerprefs.txt") by Save and, as the engine does on
// quitting, when the program ends; the next run reads it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;
		private static string s_path;

		static PlayerPrefs()
		{
			Engine.AddResetHook(() => { s_values = null; s_path = null; });
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => { if (s_values != null) Save(); };
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
					Load();
				return s_values;
			}
		}

		// The file is read on first access; each value is stored as [type tag, invariant text].
		private static void Load()
		{
			s_values = new Dictionary<string, object>();
			s_path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
			if (string.IsNullOrEmpty(s_path))
				s_path = "playerprefs.txt";
			if (!File.Exists(s_path))
				return;
			try
			{
				Dictionary<string, string[]> saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(s_path));
				if (saved == null)
					return;
				foreach (KeyValuePair<string, string[]> pair in saved)
				{
					string[] v = pair.Value;
					if (v == null || v.Length != 2 || v[1] == null)
						continue;
					if (v[0] == "i")
						s_values[pair.Key] = int.Parse(v[1], CultureInfo.InvariantCulture);
					else if (v[0] == "f")
						s_values[pair.Key] = float.Parse(v[1], CultureInfo.InvariantCulture);
					else if (v[0] == "s")
						s_values[pair.Key] = v[1];
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: cannot read " + s_path + ": " + e.Message);
			}
		}

		public static void Save()
		{
			Dictionary<string, string[]> saved = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				object v = pair.Value;
				if (v is int)
					saved[pair.Key] = new[] { "i", ((int)v).ToString(CultureInfo.InvariantCulture) };
				else if (v is float)
					saved[pair.Key] = new[] { "f", ((float)v).ToString("R", CultureInfo.InvariantCulture) };
				else
					saved[pair.Key] = new[] { "s", (string)v };
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_path));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllText(s_path, JsonSerializer.Serialize(saved));
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		/// <summary>
		/// Unity's PlayerPrefs also has DeleteAll to clear every key; this stub offers only the
		/// removal of a single key.
		/// </summary>
		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		private static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
	}
}
