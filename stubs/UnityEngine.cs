// Stand-in for the Unity engine: not Unity. Only the members the game's scripts call, and a small host
// API of its own (Engine) through which a host builds a scene, runs frames and sends messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>Destroys at once, where Unity waits for the end of the frame.</summary>
		public static void Destroy(Object obj) { DestroyImmediate(obj); }

		/// <summary>Only game objects are destroyed by the scripts; the children go with them.</summary>
		public static void DestroyImmediate(Object obj)
		{
			var t = ((GameObject)obj).transform;
			Engine.ListOf(t.parent).Remove(t);
			Engine.MarkDestroyed(t);
		}

		/// <summary>
		/// Copies the object with its children and components, points every reference of the copy that
		/// led into the original at the copy's counterpart, and wakes the copy.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			var loading = Engine.loading;
			Engine.loading = true;
			var copy = Engine.Copy(original, map);
			foreach (var c in map.Values.OfType<Component>())
				c.Remap(map);
			Engine.loading = loading;
			copy.name = original.name + "(Clone)";
			Engine.Wake(copy);
			return copy;
		}

		public static void DontDestroyOnLoad(Object target) { }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, destroyed;

		public GameObject(string name)
		{
			this.name = name;
			components.Add(new RectTransform { gameObject = this });
			Engine.roots.Add(transform);
		}

		/// <summary>The stand-in does not tell UI objects apart: every transform is a RectTransform.</summary>
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			var was = activeInHierarchy;
			active = value;
			if (!was)
				Engine.Wake(this);
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>()
		{
			var own = GetComponent<T>();
			if (own != null)
				return own;
			return transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			if (c is MonoBehaviour b && !Engine.loading && activeInHierarchy)
				Engine.Enable(b);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		internal Component CopyTo(GameObject go)
		{
			var c = (Component)MemberwiseClone();
			c.gameObject = go;
			if (c is MonoBehaviour b)
				b.awoken = b.started = false;
			return c;
		}

		/// <summary>Points the fields and arrays that lead into a copied tree at the copies.</summary>
		internal virtual void Remap(Dictionary<Object, Object> map)
		{
			for (var t = GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var value = f.GetValue(this);
					if (value is Object o && map.TryGetValue(o, out var mapped))
						f.SetValue(this, mapped);
					else if (value is Object[] array)
					{
						var copy = (Object[])array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy[i] != null && map.TryGetValue(copy[i], out mapped))
								copy[i] = mapped;
						f.SetValue(this, copy);
					}
				}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		/// <summary>Calls the named method, private ones too, once the delay has passed.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Routine { owner = this, method = methodName, due = Engine.time + time });
		}

		/// <summary>Runs to the first yield at once, then on later frames once a WaitForSeconds has passed.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			var r = new Engine.Routine { owner = this, steps = routine };
			Engine.routines.Add(r);
			Engine.Step(r);
		}
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 position;
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			var was = gameObject.activeInHierarchy;
			Engine.ListOf(this.parent).Remove(this);
			this.parent = parent;
			Engine.ListOf(parent).Add(this);
			if (!was)
				Engine.Wake(gameObject);
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1f, 1f, 1f); } }
	}

	/// <summary>The art is missing: every sprite is a blank placeholder with a name.</summary>
	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	/// <summary>Plays nothing: it keeps the states' speeds.</summary>
	public class Animation : Component
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (!states.ContainsKey(name))
					states[name] = new AnimationState();
				return states[name];
			}
		}

		public bool Play() { return true; }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>The art is missing, so loading gives blank placeholders.</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }

		/// <summary>A blank sheet with a sprite for each of the 16 item ids.</summary>
		public static T[] LoadAll<T>(string path) where T : Object, new()
		{
			return Enumerable.Range(0, 16).Select(i => new T { name = path + "_" + i }).ToArray();
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		/// <summary>Both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * rng.Next(0x1000001) / 0x1000000; }

		/// <summary>The upper end excluded.</summary>
		public static int Range(int min, int max) { return rng.Next(min, max); }
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Kept in a small file in the data folder, so the values last from one run to the next.</summary>
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, int> Read()
		{
			if (!File.Exists(FilePath))
				return new Dictionary<string, int>();
			return File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
		}

		public static int GetInt(string key) { return Read().GetValueOrDefault(key); }

		public static void SetInt(string key, int value)
		{
			var all = Read();
			all[key] = value;
			File.WriteAllLines(FilePath, all.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Application
	{
		/// <summary>The data folder, set by the host; the current folder until then.</summary>
		public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();
		public static string identifier { get { return "standin.app"; } }
	}

	/// <summary>
	/// The stand-in's own host API, not Unity's: load a scene, run frames and send messages. The life
	/// cycle follows Unity's: Awake the first time an object is active in the hierarchy, OnEnable each
	/// time it becomes so, every due Start before a frame's Updates, then the due Invokes and
	/// coroutines.
	/// </summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public string method;
			public IEnumerator steps;
			public int frame;
			public double due;
		}

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<Routine> invokes = new List<Routine>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static double time;
		internal static bool loading;
		static int frame;

		public static IEnumerable<GameObject> Roots { get { return roots.Select(t => t.gameObject).ToList(); } }

		/// <summary>
		/// Drops every object, as a new scene does, lets build create the new one without waking it,
		/// then wakes what is active.
		/// </summary>
		public static void Load(Action build)
		{
			roots.Clear();
			invokes.Clear();
			routines.Clear();
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			foreach (var go in Roots)
				Wake(go);
		}

		public static void RunFrame(float seconds)
		{
			frame++;
			time += seconds;
			Time.deltaTime = seconds;
			List<MonoBehaviour> due;
			while ((due = Active().Where(b => !b.started).ToList()).Count > 0)
				foreach (var b in due)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (var b in Active())
				if (b.started && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			foreach (var i in invokes.Where(i => i.due <= time).ToList())
			{
				invokes.Remove(i);
				if (!i.owner.gameObject.destroyed)
					Call(i.owner, i.method);
			}
			foreach (var r in routines.Where(r => r.frame < frame && r.due <= time).ToList())
			{
				if (r.owner.gameObject.activeInHierarchy)
					Step(r);
				else
					routines.Remove(r);
			}
		}

		/// <summary>Sends a message with its argument to every active behaviour.</summary>
		public static void SendMessage(string method, object arg)
		{
			foreach (var b in Active())
				Call(b, method, arg);
		}

		/// <summary>Sends a message with no argument to the behaviours of one object.</summary>
		public static void SendMessage(GameObject target, string method)
		{
			foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
				Call(b, method);
		}

		/// <summary>Calls a method by name, private ones too, when the target has it.</summary>
		internal static void Call(object target, string method, params object[] args)
		{
			var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static List<MonoBehaviour> Active()
		{
			var found = new List<MonoBehaviour>();
			foreach (var t in roots.ToList())
				CollectActive(t, found);
			return found;
		}

		static void CollectActive(Transform t, List<MonoBehaviour> found)
		{
			if (!t.gameObject.activeSelf)
				return;
			found.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
			foreach (var child in t.children)
				CollectActive(child, found);
		}

		internal static List<Transform> ListOf(Transform parent) { return parent == null ? roots : parent.children; }

		internal static void Enable(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			Call(b, "OnEnable");
		}

		/// <summary>Awake and OnEnable for an object that has become active in the hierarchy, and its children.</summary>
		internal static void Wake(GameObject go)
		{
			if (loading || !go.activeInHierarchy)
				return;
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
				if (go.activeInHierarchy)
					Enable(b);
			foreach (var child in go.transform.children.ToList())
				Wake(child.gameObject);
		}

		internal static void Step(Routine r)
		{
			if (!r.steps.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			r.frame = frame;
			r.due = time + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0f);
		}

		internal static void MarkDestroyed(Transform t)
		{
			t.gameObject.destroyed = true;
			foreach (var child in t.children)
				MarkDestroyed(child);
		}

		internal static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name) { active = original.active };
			copy.transform.position = original.transform.position;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var c in original.components.Skip(1))
			{
				var cc = c.CopyTo(copy);
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in original.transform.children)
				Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
			return copy;
		}
	}
}
