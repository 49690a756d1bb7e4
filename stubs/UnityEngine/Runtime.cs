// Stand-in for the rest of the Unity engine API the scripts call: time, input, platform, logging,
// components with no output (camera, collider, renderer, animation, audio), assets loaded from the
// Resources/ folder, PlayerPrefs kept in a file, and WWW over a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }
	public enum KeyCode { None, Backspace, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		internal static float unscaledDeltaTime;

		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += seconds;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = time = realtimeSinceStartup = timeSinceLevelLoad = unscaledDeltaTime = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static void Press(KeyCode key) { pressed.Add(key); }
		internal static void EndFrame() { pressed.Clear(); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; }
		public static bool runInBackground;
		public static string persistentDataPath { get; internal set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "endless-runner");

		/// <summary>
		/// Nothing stops here, unlike Unity, which ends the player: the stub messages active
		/// objects, saves PlayerPrefs and sets EngineHost.HasQuit.
		/// </summary>
		public static void Quit()
		{
			foreach (GameObject go in EngineHost.scene.ToArray())
				if (go.activeInHierarchy) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
			PlayerPrefs.Save();
			EngineHost.HasQuit = true;
		}

		/// <summary>
		/// The URL is only printed to the console; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Mask" };
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(layers, name); }
	}

	public class Camera : Behaviour
	{
		public static Camera mainCamera {
			get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera"); return go ? go.GetComponent<Camera>() : null; }
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer { }

	public class Animation : Behaviour
	{
		string playing;
		/// <summary>
		/// Play always returns true and records the name, even for a clip that does not exist,
		/// where Unity returns false. No playback runs, so IsPlaying stays true until another name
		/// is played or cross-faded.
		/// </summary>
		public bool Play(string animation) { playing = animation; return true; }
		public void CrossFade(string animation, float fadeLength) { playing = animation; }
		public bool IsPlaying(string name) { return playing == name; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public bool isPlaying { get; private set; }

		void Awake() { if (playOnAwake && clip != null) Play(); }
		/// <summary>
		/// isPlaying stays true until Stop, since no clip length is tracked; in Unity it turns
		/// false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class Texture : Object { }

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		/// <summary>A text file under Resources/ gives a TextAsset, a .prefab a blank GameObject, else null.</summary>
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			if (file.EndsWith(".prefab")) {
				GameObject prefab = new GameObject(Path.GetFileName(path)) { isAsset = true };
				EngineHost.scene.Remove(prefab);
				return prefab;
			}
			return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
		}

		/// <summary>
		/// The body is empty, so nothing is freed, and unlike Unity it returns no AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		internal float until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Fetches the URL with a real HTTP GET; a coroutine that yields it waits until it is done.</summary>
	public class WWW
	{
		volatile bool done;
		public string error { get; private set; }
		public string text { get; private set; }
		public bool isDone { get { return done; } }

		public WWW(string url)
		{
			Task.Run(async () => {
				try {
					// A client per request, so it takes HttpClient.DefaultProxy as it is now.
					using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
					HttpResponseMessage response = await client.GetAsync(url);
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				} catch (Exception e) {
					error = e.Message;
				}
				done = true;
			});
		}
	}

	/// <summary>Saved values in one file under Application.persistentDataPath, written by Save().</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (System.IO.File.Exists(File))
						foreach (string line in System.IO.File.ReadAllLines(File)) {
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
						}
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { return HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue; }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllLines(File, Values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}
}
