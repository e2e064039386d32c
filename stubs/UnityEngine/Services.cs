// A plain stand-in for the Unity engine's services and built-in components: Time, Input,
// Application, QualitySettings, Screen, PlayerPrefs, GUI, physics, particles, camera and mesh.
// The host (example/) sets the input and reads what is drawn, opened and saved.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

		/// <summary>True during the frame after the host pressed the key.</summary>
		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

		/// <summary>The host: the stick or the on-screen buttons move an axis.</summary>
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;

		/// <summary>The host: a key is pressed.</summary>
		public static void PressKey(KeyCode key) => pressed.Add(key);

		internal static void EndFrame() => pressed.Clear();

		internal static void Clear()
		{
			axes.Clear();
			pressed.Clear();
		}
	}

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>The last URL opened, for the host to show.</summary>
		public static string openedURL;
		public static void OpenURL(string url) => openedURL = url;
	}

	public enum ShadowQuality { Disable, HardOnly, All }

	public static class QualitySettings
	{
		public static int vSyncCount;
		public static int antiAliasing;
		public static ShadowQuality shadows = ShadowQuality.All;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	/// <summary>Kept in memory, read from a file on first use and written by Save.</summary>
	public static class PlayerPrefs
	{
		/// <summary>The file, in the user's config folder; tests point it elsewhere.</summary>
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ShipGame", "prefs.json");

		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static Store Prefs => store ??= File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();

		public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Prefs.ints[key] = value;
		public static string GetString(string key, string defaultValue = "") => Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => Prefs.strings[key] = value;

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(Prefs));
		}

		/// <summary>Drops what is in memory, so the next use reads the file, as a new launch does.</summary>
		internal static void Forget() => store = null;
	}

	public class GUIStyle
	{
		public int fontSize;
	}

	public static class GUI
	{
		public static int depth;
		/// <summary>The labels drawn this frame, for the host to show.</summary>
		public static readonly List<string> drawn = new List<string>();
		public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>Radians a second.</summary>
		public Vector3 angularVelocity;
	}

	public class Collider : Component { }

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class ParticleSystem : Component
	{
		bool colorOverLifetimeEnabled;

		public struct ColorOverLifetimeModule
		{
			internal ParticleSystem system;
			public bool enabled { get => system.colorOverLifetimeEnabled; set => system.colorOverLifetimeEnabled = value; }
		}

		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };
	}

	public class Camera : Component { }

	public class Mesh
	{
		public Vector3[] vertices = new Vector3[0];
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}
}

namespace UnityEngine.SceneManagement { }

namespace UnityEngine.Events { }
