// Stand-in of the Unity engine: only the members the scripts call, run one frame at a time by a host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class SerializeField : Attribute {}

	public enum KeyCode { Space }

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		static string Short (float f) => (Math.Round(f, 2) + 0.0).ToString(CultureInfo.InvariantCulture);
		public override string ToString () => $"({Short(x)}, {Short(y)}, {Short(z)})";
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	public static class Random {
		static readonly System.Random generator = new System.Random();
		public static float Range (float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}

	public static class Time {
		public static float time, deltaTime, fixedDeltaTime = 0.02f;
	}

	public static class Input {
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static int touchCount;
		public static bool GetKey (KeyCode key) => held.Contains(key);
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		/// <summary>
		/// Values live only in memory for the process, unlike Unity's PlayerPrefs, which keeps them
		/// across runs.
		/// </summary>
		public static int GetInt (string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt (string key, int value) => values[key] = value;
		public static void DeleteAll () => values.Clear();
	}

	public static class Application {
		/// <summary>
		/// Prints the address instead of opening it, as Unity does.
		/// </summary>
		public static void OpenURL (string url) => Console.WriteLine("open " + url);
	}

	public static class GUILayout {
		public static readonly List<string> drawn = new List<string>();
		public static string clicked;
		public static void Label (string text) => drawn.Add(text);
		public static bool Button (string text) { drawn.Add(text); return text == clicked; }
		public static void BeginHorizontal () {}
		public static void EndHorizontal () {}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Object {
		public string name;

		public static GameObject Instantiate (GameObject original) {
			GameObject copy = original.Clone();
			copy.name += "(Clone)";
			return copy;
		}

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = Instantiate(original);
			copy.transform.position = position;
			return copy;
		}

		public static void Destroy (Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

		public static T FindObjectOfType<T> () where T : Component =>
			Engine.Components().OfType<T>().FirstOrDefault();
	}

	public class GameObject : Object {
		public bool activeSelf = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject (string name) {
			this.name = name;
			transform = Attach(new Transform());
			Engine.roots.Add(transform);
		}

		public void SetActive (bool value) => activeSelf = value;
		public T GetComponent<T> () => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T> () where T : Component, new() {
			T component = Attach(new T());
			// Awake runs at once even on an inactive object, unlike Unity, which waits until the
			// object becomes active.
			Engine.Call(component, "Awake");
			return component;
		}

		public void SendMessage (string methodName, object value) {
			foreach (Component c in components.ToList()) Engine.Call(c, methodName, value);
		}

		T Attach<T> (T component) where T : Component {
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		internal GameObject Clone () {
			GameObject copy = new GameObject(name) { activeSelf = activeSelf };
			Transform t = copy.transform;
			(t.localPosition, t.eulerAngles, t.localScale) = (transform.localPosition, transform.eulerAngles, transform.localScale);
			// Field values are copied as they are, unlike Unity, which points references inside
			// the copied hierarchy to the copies; no Awake runs on the copies.
			copy.components.AddRange(components.Skip(1).Select(c => c.CopyTo(copy)));
			foreach (Transform child in transform.children) child.gameObject.Clone().transform.SetParent(t, false);
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T>();

		internal Component CopyTo (GameObject owner) {
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class MonoBehaviour : Component {
		public bool enabled = true;
		internal bool started;
		public void StartCoroutine (IEnumerator routine) => Engine.Resume(this, routine);
	}

	public class Transform : Component {
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, eulerAngles, localScale = Vector3.one;

		public Vector3 position {
			// Only parent positions add up; parent rotation and scale are ignored, unlike Unity.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public Transform GetChild (int index) => children[index];

		public void SetParent (Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			Detach();
			parent = newParent;
			newParent.children.Add(this);
			if (worldPositionStays) position = world;
		}

		/// <summary>Takes the transform out of its parent, or out of the scene's roots.</summary>
		internal void Detach () {
			(parent?.children ?? Engine.roots).Remove(this);
			parent = null;
		}
	}

	public class Rigidbody : Component {
		public bool useGravity = true;
		public Vector3 velocity;
		/// <summary>As the engine's default force mode: each call pushes for one physics step.</summary>
		public void AddForce (Vector3 force) => velocity += force * Time.fixedDeltaTime;
	}

	public class Collider : Component {}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class Camera : Component {
		public float orthographicSize = 5, aspect = 4 / 3f;

		/// <summary>As an orthographic camera looking along z: the view's bottom left is (0, 0), its top right (1, 1).</summary>
		public Vector3 WorldToViewportPoint (Vector3 p) {
			Vector3 d = p - transform.position;
			return new Vector3(0.5f + d.x / (2 * orthographicSize * aspect), 0.5f + d.y / (2 * orthographicSize), d.z);
		}
	}

	public class AudioSource : Component {
		public void Play () => Console.WriteLine("sound " + gameObject.name);
	}

	/// <summary>The engine's frame loop, driven by the host.</summary>
	public static class Engine {
		const float Late = 0.001f;
		static float physicsDue;
		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		internal static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

		/// <summary>Active objects of the scene, parents before their children.</summary>
		public static IEnumerable<GameObject> Objects () => Active(roots);

		static IEnumerable<GameObject> Active (IEnumerable<Transform> list) =>
			list.Where(t => t.gameObject.activeSelf).SelectMany(t => Active(t.children).Prepend(t.gameObject));

		internal static IEnumerable<Component> Components () => Objects().SelectMany(g => g.components);

		static List<MonoBehaviour> Behaviours () => Components().OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

		static void CallAll (string method) {
			foreach (MonoBehaviour b in Behaviours()) Call(b, method);
		}

		internal static void Call (object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext()) routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		static bool InScene (Transform t) => t.parent == null ? roots.Contains(t) : InScene(t.parent);

		public static void Frame (float seconds) {
			Time.deltaTime = seconds;
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}
			for (physicsDue += seconds; physicsDue >= Time.fixedDeltaTime - Late; physicsDue -= Time.fixedDeltaTime)
				CallAll("FixedUpdate");
			CallAll("Update");
			// Bodies move once per frame by the frame's time rather than in fixed physics steps as
			// in Unity, and nothing collides.
			foreach (Rigidbody body in Components().OfType<Rigidbody>()) {
				if (body.useGravity) body.velocity.y -= 9.81f * seconds;
				body.transform.position += body.velocity * seconds;
			}
			Time.time += seconds;
			foreach (var r in routines.ToList())
				if (r.at <= Time.time + Late && routines.Remove(r) && InScene(r.owner.transform)) Resume(r.owner, r.routine);
			GUILayout.drawn.Clear();
			CallAll("OnGUI");
			GUILayout.clicked = null;
			// Removal calls no OnDestroy, unlike Unity.
			foreach (var d in destroys.Where(d => d.at <= Time.time + Late).ToList()) {
				destroys.Remove(d);
				if (d.obj is Component c) c.gameObject.components.Remove(c);
				else if (d.obj is GameObject g) g.transform.Detach();
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static Scene active;

		public static Scene GetActiveScene () => active;

		public static void LoadScene (string name) {
			// The scene changes inside the call, where Unity finishes the load in the next frame;
			// a name without a builder leaves an empty scene instead of an error.
			Engine.roots.Clear();
			Engine.routines.Clear();
			Engine.destroys.Clear();
			active.name = name;
			if (builders.TryGetValue(name, out Action build)) build();
		}
	}
}
