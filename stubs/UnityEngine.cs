// Stand-in for the Unity engine: not the engine, only what the game's scripts call, plus the
// engine's own part (Awake when a behaviour joins the scene; Engine.Frame calls Start and Update,
// sets the time and the mouse button).
// Social stands in for the game services: each report is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

// Nothing of UnityEngine.UI is called; the namespace is here so that its using resolves.
namespace UnityEngine.UI {
	class Namespace {
	}
}

namespace UnityEngine {

	public static class Engine {

		internal static List<GameObject> scene = new List<GameObject>();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

		// What was heard, shown and reported, for the example to print and the tests to read.
		public static List<string> log = new List<string>();

		// An asset such as a prefab: it is not in the scene until it is instantiated.
		public static GameObject Prefab (string name, string tag) {
			return new GameObject(name, false) { tag = tag };
		}

		/// <summary>
		/// One frame: Start for each live behaviour that has not started yet, then Update for each.
		/// mouseButton says whether the button is held during this frame.
		/// </summary>
		public static void Frame (float deltaTime, bool mouseButton) {
			Time.deltaTime = deltaTime;
			Input.released = Input.held && !mouseButton;
			Input.held = mouseButton;
			var live = scene.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach (var behaviour in live) {
				if (started.Add(behaviour)) {
					Call(behaviour, "Start");
				}
			}
			foreach (var behaviour in live) {
				if (behaviour && behaviour.gameObject.activeSelf) {
					Call(behaviour, "Update");
				}
			}
		}

		internal static void Call (MonoBehaviour behaviour, string method) {
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
		}
	}

	public class Object {

		public string name;
		internal bool destroyed;

		public static implicit operator bool (Object o) {
			return o != null && !o.destroyed;
		}

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
			copy.SetActive(original.activeSelf);
			copy.transform.localScale = original.transform.localScale;
			copy.transform.position = position;
			foreach (var component in original.components.Where(c => !(c is Transform))) {
				copy.Add((Component)component.MemberwiseClone());
			}
			return copy;
		}

		public static void Destroy (GameObject obj) {
			Engine.scene.Remove(obj);
			obj.destroyed = true;
			obj.components.ForEach(c => c.destroyed = true);
		}
	}

	public class GameObject : Object {

		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();

		public GameObject (string name) : this(name, true) {
		}

		internal GameObject (string name, bool inScene) {
			this.name = name;
			transform = AddComponent<Transform>();
			if (inScene) {
				Engine.scene.Add(this);
			}
		}

		public GameObject gameObject {
			get { return this; }
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new () {
			return (T)Add(new T());
		}

		internal Component Add (Component component) {
			component.gameObject = this;
			components.Add(component);
			// Awake, as soon as a behaviour is in the scene; an asset's never wakes.
			if (component is MonoBehaviour behaviour && Engine.scene.Contains(this)) {
				Engine.Call(behaviour, "Awake");
			}
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T>().FirstOrDefault();
		}

		public static GameObject FindGameObjectWithTag (string tag) {
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.scene.Where(o => o.activeSelf && o.tag == tag).ToArray();
		}
	}

	public class Component : Object {

		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}
	}

	public class MonoBehaviour : Component {
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
	}

	public struct Vector3 {

		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Math.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Quaternion {
		public static Quaternion identity = new Quaternion();
	}

	public struct Color {

		public float r, g, b;

		public Color (float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public static class Input {

		internal static bool held, released;

		public static bool GetMouseButton (int button) {
			return button == 0 && held;
		}

		public static bool GetMouseButtonUp (int button) {
			return button == 0 && released;
		}
	}

	public static class Random {

		static System.Random random = new System.Random();

		// max is exclusive.
		public static int Range (int min, int max) {
			return random.Next(min, max);
		}

		public static float Range (float min, float max) {
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	public class AudioClip : Object {
		public AudioClip (string name) {
			this.name = name;
		}
	}

	public class AudioSource : Component {

		public AudioClip clip;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
			Engine.log.Add(gameObject.name + " plays " + clip.name);
		}

		public void Stop () {
			if (isPlaying) {
				Engine.log.Add(gameObject.name + " stops");
			}
			isPlaying = false;
		}
	}

	public class TextMesh : Component {
		public string text;
	}

	public class SpriteRenderer : Component {
		public Color color;
	}

	public static class PlayerPrefs {

		// The one file that keeps the values, as the device would; tests point it elsewhere.
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.txt");

		static Dictionary<string, int> Read () {
			var values = new Dictionary<string, int>();
			if (File.Exists(path)) {
				foreach (var line in File.ReadAllLines(path).Select(l => l.Split('='))) {
					values[line[0]] = int.Parse(line[1]);
				}
			}
			return values;
		}

		public static int GetInt (string key, int defaultValue) {
			return Read().TryGetValue(key, out var value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value) {
			var values = Read();
			values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
		}
	}

	public static class Social {

		public static void ReportScore (long score, string board, Action<bool> callback) {
			Engine.log.Add("score " + score + " reported to " + board);
			callback(true);
		}

		public static void ReportProgress (string achievementID, double progress, Action<bool> callback) {
			Engine.log.Add("achievement " + achievementID + " reported at " + progress + "%");
			callback(true);
		}
	}
}
