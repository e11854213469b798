// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement): only
// the members that the scripts and the host call, and a frame loop that the host drives. What leaves the program is
// told on the console, not done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	public class Object
	{
		public string name;

		/// <summary>
		/// Only a GameObject can be copied; Unity also takes a component and returns the one on the
		/// copy.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			var copy = Copy((GameObject)(Object)original, map);
			foreach (var k in map.Values.OfType<Component>())
				for (var t = k.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(k) is Object o && map.ContainsKey(o)) f.SetValue(k, map[o]);
						else if (f.GetValue(k) is Events.UnityEvent) f.SetValue(k, new Events.UnityEvent());
			copy.name += "(Clone)";
			copy.transform.parent = parent;
			return (T)(Object)copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = (GameObject)original.MemberwiseClone();
			map[original] = copy;
			copy.components = original.components.Select(k => (Component)(map[k] = (Object)k.MemberwiseClone())).ToList();
			copy.transform.children = original.transform.children.Select(c => Copy(c.gameObject, map).transform).ToList();
			Engine.All.Add(copy);
			return copy;
		}

		public static void Destroy(Object obj) { Engine.Doomed.Add((GameObject)obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.Kept.Add((GameObject)target); }
		public static T[] FindObjectsOfType<T>() where T : Component => Engine.All.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool ended;
		bool active = true;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			foreach (var type in components.Where(t => t != typeof(RectTransform))) Attach((Component)Activator.CreateInstance(type));
			Engine.All.Add(this);
		}

		void Attach(Component component) { component.gameObject = this; this.components.Add(component); }

		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => active && !ended && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { active = value; }
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public static GameObject Find(string name)
		{
			var path = name.Split('/', 2);
			var root = Engine.All.FirstOrDefault(g => g.name == path[0] && g.activeInHierarchy);
			var found = path.Length == 1 || root == null ? root : root.transform.Find(path[1])?.gameObject;
			return found?.activeInHierarchy == true ? found : null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public static void print(object message) { Console.WriteLine(message); }

		/// <summary>
		/// What the routine yields is ignored and it resumes every frame, unlike Unity, which waits
		/// on a yielded instruction such as WaitForSeconds.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) Engine.Routines.Add((this, routine));
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentTransform;
			set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
		}

		public Transform GetChild(int index) => children[index];
		public Transform FindChild(string name) => Find(name);

		public Transform Find(string name)
		{
			Transform found = this;
			foreach (var part in name.Split('/')) found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
			return found;
		}
	}

	public class RectTransform : Transform { }

	public class Camera : Component { }
	public class Texture : Object { }
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class Material
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
	}

	public class Renderer : Component { public Material[] materials = { new Material() }; }

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop, isPlaying;
		public void Play() { isPlaying = true; }
		/// <summary>
		/// Stores the clip on the source, unlike Unity, where PlayOneShot leaves clip unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { this.clip = clip; Play(); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 zero => new Vector3(0, 0, 0);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
	}

	public static class Mathf { public static int RoundToInt(float f) => (int)Math.Round(f); public static float Max(float a, float b) => Math.Max(a, b); }
	/// <summary>
	/// Each frame is a fixed 0.02 seconds, unlike Unity, where deltaTime is how long the last frame
	/// took.
	/// </summary>
	public static class Time { public static float deltaTime => 0.02f; }
	/// <summary>
	/// A fixed 1280 by 720 whatever the display, unlike Unity.
	/// </summary>
	public static class Screen { public static int width => 1280; public static int height => 720; }
	public enum KeyCode { Escape }
	public static class Input { public static bool GetKeyDown(KeyCode key) => Engine.Keys.Contains(key); }
	/// <summary>
	/// Unloads nothing, unlike Unity.
	/// </summary>
	public static class Resources { public static void UnloadUnusedAssets() { } }

	public static class Application
	{
		/// <summary>
		/// The working directory, unlike Unity's folder set aside for each application.
		/// </summary>
		public static string persistentDataPath => Directory.GetCurrentDirectory();
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }
		public void Call(string methodName) { Console.WriteLine("Android " + className + "." + methodName + "()"); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string fieldName) => (T)Activator.CreateInstance(typeof(T), className + "." + fieldName);
	}

	public static class Engine
	{
		internal static List<GameObject> All = new List<GameObject>(), Doomed = new List<GameObject>(), Kept = new List<GameObject>();
		internal static List<(MonoBehaviour owner, IEnumerator routine)> Routines = new List<(MonoBehaviour, IEnumerator)>();
		internal static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
		internal static string Scene = "", NextScene;

		public static void Reset()
		{
			foreach (var g in All) g.ended = true;
			All.Clear(); Kept.Clear(); Routines.Clear(); Keys.Clear();
			DG.Tweening.Tween.Running.Clear();
			Scene = "";
			NextScene = null;
		}

		public static void Press(KeyCode key) { Keys.Add(key); }

		public static void Frame()
		{
			// Awake waits for the next frame, unlike Unity, which calls it as soon as an active
			// object is made.
			Call(b => !b.awoken && (b.awoken = true), "Awake");
			Call(b => !b.started && (b.started = true), "Start");
			// Runs once per frame, unlike Unity, which runs FixedUpdate on its own fixed step,
			// zero or more times a frame.
			Call(b => true, "FixedUpdate");
			Call(b => true, "Update");
			Routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy || !r.routine.MoveNext());
			DG.Tweening.Tween.Step(Time.deltaTime);
			if (NextScene != null)
			{
				Doomed.AddRange(All.Where(g => g.transform.parent == null && !Kept.Contains(g)));
				Scene = NextScene;
				NextScene = null;
			}
			foreach (var g in Doomed.ToList())
			{
				g.transform.parent = null;
				End(g.transform);
			}
			Doomed.Clear();
			Keys.Clear();
		}

		static void Call(Func<MonoBehaviour, bool> when, string method)
		{
			foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
				if (b.gameObject.activeInHierarchy && when(b))
					b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
		}

		static void End(Transform t)
		{
			t.gameObject.ended = true;
			All.Remove(t.gameObject);
			foreach (var c in t.children) End(c);
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction listeners;
		public void AddListener(UnityAction call) { listeners += call; }
		public void Invoke() { listeners?.Invoke(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Component { public Color color = new Color(1, 1, 1); }
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public Sprite sprite; }

	public class Button : Component
	{
		public bool interactable = true;
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; }

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { name = Engine.Scene };

		public static void LoadScene(string sceneName)
		{
			Console.WriteLine("LoadScene " + sceneName);
			Engine.NextScene = sceneName;
		}
	}
}
