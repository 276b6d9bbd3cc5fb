// A stand-in for the Unity engine: only the members that src/ calls, written from those callers,
// plus the hooks (Engine) that the example uses to register scenes and step frames. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			var clone = new GameObject (original.name + "(Clone)");
			// Only the components are copied, onto one new object that starts shown whatever the
			// original's state and has none of its children. Unity's Instantiate also copies the
			// children and the active state.
			foreach (var c in original.components.Where (c => !(c is Transform)))
				clone.Add (c.CloneOnto (clone));
			clone.transform.position = position;
			return clone;
		}

		// Takes effect at the end of the frame.
		public static void Destroy (Object obj) {
			// Passing a component destroys its whole GameObject here. Unity's Destroy on a
			// component removes only that component.
			Engine.doomed.Add ((obj as Component)?.gameObject ?? (GameObject)obj);
		}
	}

	public class GameObject : Object {
		public readonly List<Component> components = new List<Component> ();
		public bool activeSelf = true;
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = Add (new Transform ());
			Engine.objects.Add (this);
		}

		/// <summary>
		/// Only sets the flag. Unity also calls OnEnable or OnDisable on the object's scripts.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }

		public T AddComponent<T> () where T : Component, new() { return Add (new T ()); }

		internal T Add<T> (T c) where T : Component {
			c.gameObject = this;
			c.name = name;
			components.Add (c);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		internal Component CloneOnto (GameObject go) {
			var c = (Component)MemberwiseClone ();
			c.gameObject = go;
			return c;
		}
	}

	public class Transform : Component, IEnumerable {
		public Vector3 position;
		readonly List<Transform> children = new List<Transform> ();
		Transform parentTransform;

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal double resumeAt;
		internal bool done;

		internal void Step () {
			if (routine.MoveNext ())
				resumeAt = Time.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
			else
				done = true;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Component {
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine> ();

		// Runs the coroutine at once up to its first yield.
		public Coroutine StartCoroutine (IEnumerator routine) {
			var c = new Coroutine { routine = routine };
			coroutines.Add (c);
			c.Step ();
			return c;
		}

		internal void Call (string message) {
			GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke (this, null);
		}
	}

	public class Animator : Component {
		// Every trigger set, in order, so that what the animator was told can be seen.
		public readonly List<string> triggers = new List<string> ();
		/// <summary>
		/// Only records the name. Unlike Unity, no animation state changes.
		/// </summary>
		public void SetTrigger (string trigger) { triggers.Add (trigger); }
	}

	public class BoxCollider2D : Component {
		public Vector2 size;
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		internal Vector2 force;

		// A force over one fixed step, mass 1.
		public void AddForce (Vector2 f) {
			force.x += f.x;
			force.y += f.y;
		}

		/// <summary>
		/// Gravity is a fixed 9.81 with mass 1 and no gravity scale. Overlaps are resolved without
		/// sending any collision message such as OnCollisionEnter2D, which Unity sends to scripts.
		/// </summary>
		internal void Step (float dt, List<BoxCollider2D> colliders) {
			velocity.x += force.x * dt;
			velocity.y += (force.y - 9.81f) * dt;
			force = Vector2.zero;
			ref var p = ref transform.position;
			p.x += velocity.x * dt;
			p.y += velocity.y * dt;
			var own = gameObject.components.OfType<BoxCollider2D> ().FirstOrDefault ();
			if (own == null)
				return;
			// Pushed out of each collider it overlaps, the shorter way, and stopped that way.
			foreach (var other in colliders.Where (c => c != own)) {
				var o = other.transform.position;
				float ox = (own.size.x + other.size.x) / 2 - Math.Abs (p.x - o.x);
				float oy = (own.size.y + other.size.y) / 2 - Math.Abs (p.y - o.y);
				if (ox <= 0 || oy <= 0)
					continue;
				if (ox < oy) {
					float side = p.x < o.x ? -1 : 1;
					p.x += side * ox;
					if (velocity.x * side < 0)
						velocity.x = 0;
				} else {
					float side = p.y < o.y ? -1 : 1;
					p.y += side * oy;
					if (velocity.y * side < 0)
						velocity.y = 0;
				}
			}
		}
	}

	public static class Time {
		public static float timeScale = 1;
		internal static float frameTime;
		internal static bool inFixedStep;
		// Scaled time since the program started.
		internal static double now;

		public static float deltaTime => inFixedStep ? Engine.fixedStep : frameTime * timeScale;
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();
		public static int Range (int min, int max) { return random.Next (min, max); }
	}

	// Kept in a plain file of key=value lines, so that it outlives the program.
	public static class PlayerPrefs {
		public static string path = "PlayerPrefs.txt";

		static Dictionary<string, int> Read () {
			return File.Exists (path) ? File.ReadAllLines (path).Select (l => l.Split ('=')).ToDictionary (l => l [0], l => int.Parse (l [1])) : new Dictionary<string, int> ();
		}

		public static int GetInt (string key, int defaultValue) {
			return Read ().TryGetValue (key, out var value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value) {
			var all = Read ();
			all [key] = value;
			File.WriteAllLines (path, all.Select (p => p.Key + "=" + p.Value));
		}
	}

	public static class Application {
		public static void LoadLevel (string name) {
			// A name that is not registered gives -1, so nothing loads. Unity logs an error
			// instead.
			Engine.pendingScene = Engine.scenes.FindIndex (s => s.name == name);
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 up => new Vector2 (0, 1);
		public static Vector2 operator * (Vector2 v, float f) => new Vector2 (v.x * f, v.y * f);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 right => new Vector3 (1, 0);
		public static Vector3 operator * (Vector3 v, float f) => new Vector3 (v.x * f, v.y * f, v.z * f);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion ();
	}

	// The engine's part: scenes by build index and the frame loop.
	public static class Engine {
		public const float fixedStep = 0.02f;
		public static readonly List<GameObject> objects = new List<GameObject> ();
		public static readonly List<(string name, Action build)> scenes = new List<(string, Action)> ();
		public static int buildIndex { get; private set; }
		internal static readonly List<GameObject> doomed = new List<GameObject> ();
		internal static int pendingScene = -1;
		static float fixedTime;

		// Removes every object of the old scene and builds the new one.
		public static void Load (int index) {
			objects.Clear ();
			doomed.Clear ();
			pendingScene = -1;
			buildIndex = index;
			scenes [index].build ();
		}

		// One frame of dt seconds; a load or destroy asked for between frames is done first.
		public static void Frame (float dt) {
			EndOfFrame ();
			Time.frameTime = dt;
			Time.now += Time.deltaTime;
			var live = objects.Where (o => o.activeSelf).ToList ();
			var scripts = live.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();
			foreach (var s in scripts.Where (s => !s.started)) {
				s.started = true;
				s.Call ("Start");
			}
			var colliders = live.SelectMany (o => o.components.OfType<BoxCollider2D> ()).ToList ();
			var bodies = live.SelectMany (o => o.components.OfType<Rigidbody2D> ()).ToList ();
			fixedTime += Time.deltaTime;
			while (Time.timeScale > 0 && fixedTime >= fixedStep) {
				fixedTime -= fixedStep;
				Time.inFixedStep = true;
				scripts.ForEach (s => s.Call ("FixedUpdate"));
				bodies.ForEach (b => b.Step (fixedStep, colliders));
				Time.inFixedStep = false;
			}
			scripts.ForEach (s => s.Call ("Update"));
			foreach (var s in scripts)
				foreach (var c in s.coroutines.ToList ().Where (c => !c.done && Time.now >= c.resumeAt - 1e-4))
					c.Step ();
			scripts.ForEach (s => s.coroutines.RemoveAll (c => c.done));
			EndOfFrame ();
		}

		static void EndOfFrame () {
			foreach (var o in doomed) {
				o.transform.parent = null;
				objects.Remove (o);
			}
			doomed.Clear ();
			if (pendingScene >= 0)
				Load (pendingScene);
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
		public int buildIndex;
	}

	public static class SceneManager {
		public static void LoadScene (int index) { Engine.pendingScene = index; }
		public static Scene GetActiveScene () { return new Scene { buildIndex = Engine.buildIndex }; }
	}
}
