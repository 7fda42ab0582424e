// Stand-in for the Unity engine (plain stand-in: no physics simulation, rendering or animation): the static services
// Time, Random, Debug, Input, Physics2D, Resources, PlayerPrefs, Screen and Social. The host sets Input and registers
// prefabs; PlayerPrefs.FilePath and Social.PlayerId come from SHEEP_PREFS and SHEEP_GOOGLE_PLAY_ID (tests set them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Time
	{
		internal static double t;
		public static float deltaTime { get; internal set; }
		public static float time => (float)t;
		public static int frameCount { get; internal set; }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		// The maximum is excluded.
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
		// The maximum is included; min > max is fine.
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message == null ? "Null" : message.ToString());
			Console.Out.Flush();
		}
		public static void LogError(object message) => Log(message);
		public static void LogException(Exception exception) => Log(exception);
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		internal static bool prevHeld;

		public static Vector3 mousePosition { get; set; }
		// Set by the host; the engine sends the mouse messages from its changes.
		public static bool mouseButtonHeld { get; set; }
		public static void SetTouches(params Touch[] touches) => current = touches ?? new Touch[0];
		public static int touchCount => current.Length;
		public static Touch GetTouch(int index) => current[index];

		internal static void Reset()
		{
			current = new Touch[0];
			mousePosition = Vector3.zero;
			mouseButtonHeld = prevHeld = false;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
	}

	// Only what the pointer needs: which collider boxes contain a point (no simulation).
	public static class Physics2D
	{
		public static RaycastHit2D GetRayIntersection(Ray ray)
		{
			var h = Engine.Hits(ray.origin);
			return h.Count > 0 ? new RaycastHit2D { collider = h[0] } : default;
		}
		public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results)
		{
			var h = Engine.Hits(ray.origin);
			int n = Math.Min(h.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = new RaycastHit2D { collider = h[i] };
			return n;
		}
	}

	public static class Resources
	{
		static readonly string RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;
		internal static void Reset() { prefabs.Clear(); loaded.Clear(); }

		public static Object Load(string path) => Load(path, null);

		// Registered prefabs; TextAssets from RootPath/<path>.json|.txt|.csv; for any other asset type (the art is
		// missing) a blank placeholder of that type named after the file. Without a type: a prefab, a text, an
		// AudioClip under "Audio/", else null.
		public static Object Load(string path, Type type)
		{
			if (prefabs.TryGetValue(path, out var p) && p != null)
			{
				if (type == null || type.IsAssignableFrom(typeof(GameObject))) return p;
				if (typeof(Component).IsAssignableFrom(type)) return p.GetComponent(type);
			}
			string key = path + "|" + type;
			if (loaded.TryGetValue(key, out var o)) return o;
			if (type == null || type == typeof(Object) || type == typeof(TextAsset))
				foreach (var ext in new[] { ".json", ".txt", ".csv" })
				{
					string f = Path.Combine(RootPath, path + ext);
					if (File.Exists(f)) return loaded[key] = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
				}
			if (type == null || type == typeof(Object)) type = path.StartsWith("Audio/") ? typeof(AudioClip) : null;
			if (type == null || type == typeof(TextAsset) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				return null;
			var a = (Object)Activator.CreateInstance(type, true);
			a.name = Path.GetFileName(path);
			return loaded[key] = a;
		}
	}

	// Keys kept in the JSON file FilePath: read on first use (again after Engine.Reset), written on every change.
	public static class PlayerPrefs
	{
		public static string FilePath { get; set; } =
			string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SHEEP_PREFS")) ? "prefs.json" : Environment.GetEnvironmentVariable("SHEEP_PREFS");
		static Dictionary<string, object> data;

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
						data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
							: p.Value.TryGetInt32(out int i) ? i : (object)p.Value.GetSingle();
				return data;
			}
		}
		internal static void Reset() => data = null;

		static void Set(string key, object value) { Data[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key) => Data.TryGetValue(key, out var v) && v is string s ? s : "";
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
	}

	public static class Screen
	{
		public static int width => 1024;
		public static int height => 768;
	}

	// Google Play sign-in stand-in: signed in when PlayerId (env SHEEP_GOOGLE_PLAY_ID) names a player.
	public static class Social
	{
		public static string PlayerId { get; set; } = Environment.GetEnvironmentVariable("SHEEP_GOOGLE_PLAY_ID");
		static readonly LocalUser user = new LocalUser();
		public static ILocalUser localUser => user;
		internal static void Reset() => user.authenticated = false;

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public string id => PlayerId ?? "";
			public void Authenticate(Action<bool> callback)
			{
				authenticated = !string.IsNullOrEmpty(PlayerId);
				callback?.Invoke(authenticated);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		void Authenticate(System.Action<bool> callback);
	}
}
