// Stand-in for the Unity engine's runtime: the scene, the frame loop (Awake, Start, Update, LateUpdate, coroutines,
// plain 2D physics), input, time, screen, application, resources and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum KeyCode { None, Escape }
	public enum ScreenOrientation { LandscapeRight, AutoRotation }

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction { }
	public class AsyncOperation : YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The engine's part: the scene that is loaded and its frames. The player and the tests drive it.</summary>
	public static class Engine
	{
		public const float PhysicsStep = 0.02f;
		/// <summary>A builder for each scene name; it makes the scene's objects.</summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string sceneName;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static bool loading;
		internal static string pendingLevel;

		class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public float resumeAt; }
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

		/// <summary>The scene's root objects, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots { get { return objects.Where(o => o.transform.parent == null).ToList(); } }

		/// <summary>Empties the scene and lets the builder fill it, then wakes what is active. False for an unknown name.</summary>
		public static bool LoadScene(string name)
		{
			Action builder;
			if (!scenes.TryGetValue(name, out builder))
			{
				Debug.Log("Unknown scene: " + name);
				return false;
			}
			foreach (GameObject go in objects)
				go.destroyed = true;
			objects.Clear();
			routines.Clear();
			contacts.Clear();
			pendingDestroy.Clear();
			Input.Reset();
			sceneName = name;
			loading = true;
			try { builder(); }
			finally { loading = false; }
			foreach (GameObject go in Roots)
				Awaken(go);
			return true;
		}

		/// <summary>Keeps a prefab out of the scene: not found, not woken, not updated.</summary>
		public static GameObject MakeAsset(GameObject go)
		{
			foreach (GameObject o in go.transform.Descendants(true))
			{
				o.isAsset = true;
				objects.Remove(o);
			}
			return go;
		}

		internal static void Awaken(GameObject go)
		{
			if (loading || go.isAsset || !go.activeInHierarchy)
				return;
			foreach (GameObject o in go.transform.Descendants(true))
			{
				if (!o.activeInHierarchy)
					continue;
				foreach (Component c in o.components.ToList())
					AwakeComponent(c);
			}
		}

		internal static void AwakeComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.awoken)
				return;
			mb.awoken = true;
			Invoke(mb, "Awake");
		}

		static MethodInfo FindMethod(Type type, string method, int args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= args);
				if (m != null)
					return m;
			}
			return null;
		}

		static bool Invoke(Component c, string method, object value = null, bool hasValue = false)
		{
			MethodInfo m = FindMethod(c.GetType(), method, hasValue ? 1 : 0);
			if (m == null)
				return false;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && value is IConvertible && !ps[0].ParameterType.IsInstanceOfType(value))
					value = Convert.ChangeType(value, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				object result = m.Invoke(c, ps.Length == 1 ? new[] { value } : null);
				if (result is IEnumerator routine && c is MonoBehaviour mb)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		/// <summary>Calls the method of that name on each script of the object, private ones too.</summary>
		public static bool Send(GameObject go, string method, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToList())
			{
				if (c is MonoBehaviour)
					received |= Invoke(c, method, value, value != null);
			}
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner };
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
			return new Coroutine();
		}

		static void Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				if (!top.MoveNext())
				{
					r.stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				if (top.Current is WaitForSeconds wait)
					r.resumeAt = Time.time + wait.seconds;
				return;
			}
			routines.Remove(r);
		}

		static IEnumerable<MonoBehaviour> LiveScripts()
		{
			return objects.ToList().Where(o => o.activeInHierarchy && !o.destroyed)
				.SelectMany(o => o.components.OfType<MonoBehaviour>().ToList());
		}

		/// <summary>One frame of 1/60 s: Start, physics, Update, coroutines, LateUpdate, then destroys and a pending level.</summary>
		public static void Frame()
		{
			// Each frame here advances time by the fixed deltaTime of 1/60 s and runs Physics
			// exactly once. Unity steps physics on its own fixed clock and calls FixedUpdate and
			// OnEnable, which this loop never calls.
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour mb in LiveScripts().Where(m => m.enabled && !m.started))
			{
				mb.started = true;
				Invoke(mb, "Start");
			}
			Physics();
			foreach (MonoBehaviour mb in LiveScripts())
			{
				if (mb.enabled && mb.started && mb)
					Invoke(mb, "Update");
			}
			foreach (Routine r in routines.ToList())
			{
				if (!r.owner || !r.owner.gameObject.activeInHierarchy)
					routines.Remove(r);
				else if (Time.time >= r.resumeAt)
					Step(r);
			}
			foreach (MonoBehaviour mb in LiveScripts())
			{
				if (mb.enabled && mb.started && mb)
					Invoke(mb, "LateUpdate");
			}
			Input.EndFrame();
			EndOfFrame();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		static void EndOfFrame()
		{
			foreach (Object o in pendingDestroy.ToList())
			{
				if (o is GameObject go)
				{
					foreach (GameObject d in go.transform.Descendants(true).ToList())
					{
						d.destroyed = true;
						foreach (Component c in d.components)
							c.destroyed = true;
						objects.Remove(d);
					}
					go.transform.SetParent(null, false);
				}
				else if (o is Component c)
				{
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
				else
					o.destroyed = true;
			}
			pendingDestroy.Clear();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		/// <summary>
		/// Non-kinematic bodies fall and move by their velocity; enabled colliders whose boxes overlap get trigger
		/// messages (one is a trigger) or OnCollisionEnter2D (one has a non-kinematic body). No bounce or push apart.
		/// </summary>
		static void Physics()
		{
			var active = objects.Where(o => o.activeInHierarchy).ToList();
			foreach (Rigidbody2D body in active.Select(o => o.rigidbody2D).Where(b => b != null && !b.isKinematic).ToList())
			{
				body.velocity = body.velocity + new Vector2(0, -9.81f * body.gravityScale * Time.deltaTime);
				body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.deltaTime);
			}
			var colliders = active.SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled)
				.Select(c => (collider: c, body: c.attachedRigidbody, box: c.bounds)).ToList();
			var now = new Dictionary<(Collider2D, Collider2D), bool>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var a = colliders[i];
					var b = colliders[j];
					if (a.body == b.body || !Overlap(a.box, b.box))
						continue;
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					bool dynamic = (a.body != null && !a.body.isKinematic) || (b.body != null && !b.body.isKinematic);
					if (!trigger && !dynamic)
						continue;
					now[(a.collider, b.collider)] = trigger;
				}
			}
			foreach (var pair in now)
			{
				Collider2D a = pair.Key.Item1, b = pair.Key.Item2;
				bool known = contacts.ContainsKey(pair.Key);
				if (pair.Value)
				{
					string message = known ? "OnTriggerStay2D" : "OnTriggerEnter2D";
					Send(a.gameObject, message, b);
					Send(b.gameObject, message, a);
				}
				else if (!known)
				{
					Vector2 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector2.zero;
					Vector2 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector2.zero;
					Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, collider = b, relativeVelocity = va - vb });
					Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, collider = a, relativeVelocity = vb - va });
				}
			}
			foreach (var pair in contacts)
			{
				if (pair.Value && !now.ContainsKey(pair.Key) && pair.Key.Item1 && pair.Key.Item2)
				{
					Send(pair.Key.Item1.gameObject, "OnTriggerExit2D", pair.Key.Item2);
					Send(pair.Key.Item2.gameObject, "OnTriggerExit2D", pair.Key.Item1);
				}
			}
			contacts.Clear();
			foreach (var pair in now)
				contacts[pair.Key] = pair.Value;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
		}
	}

	/// <summary>Mouse and keys, set by the player and the tests; Down and Up hold for one frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button) { return buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static void SetMouseButton(int button, bool down)
		{
			if (down && buttons.Add(button))
				buttonsDown.Add(button);
			if (!down)
			{
				buttons.Remove(button);
				buttonsUp.Add(button);
			}
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && keys.Add(key))
				keysDown.Add(key);
			if (!down)
				keys.Remove(key);
		}

		internal static void EndFrame()
		{
			buttonsDown.Clear();
			buttonsUp.Clear();
			keysDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			buttons.Clear();
			keys.Clear();
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = 1f / 60f;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed defaults of 1024 by 768 that anything may assign, unlike Unity, where Screen
		/// reports the real window.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static ScreenOrientation orientation;
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "qBox");

		/// <summary>The data folder; the player's --data and the tests point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			// Unity's persistentDataPath is read-only; this setter exists only in the stub.
			set { dataPath = value; }
		}

		public static string loadedLevelName { get { return Engine.sceneName; } }

		/// <summary>At the end of the frame the scene is emptied and its builder fills it.</summary>
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
	}

	/// <summary>Reads the text files under Resources beside the program; the path without its extension names one.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static TextAsset Read(string file)
		{
			string key = Path.GetFullPath(file);
			TextAsset asset;
			if (!loaded.TryGetValue(key, out asset))
				loaded[key] = asset = new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			// Only .txt files are looked up and read as TextAsset, so asking for another type
			// gives null. Unity loads any kind of asset here.
			string file = Path.Combine(Root, path + ".txt");
			return File.Exists(file) ? Read(file) as T : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir))
				return new T[0];
			return Directory.GetFiles(dir, "*.txt").OrderBy(f => f, StringComparer.Ordinal).Select(f => Read(f) as T).ToArray();
		}

		/// <summary>
		/// Frees nothing here; the returned operation carries no state.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
