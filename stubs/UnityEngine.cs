// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, maths, input,
// PlayerPrefs and the script messages, doing plainly what Unity does with the members that the game
// calls. Unity itself cannot run here; Player.cs runs its frames.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		public virtual string name { get; set; } = "";
		public static implicit operator bool(Object o) => !(o is null) && !o.m_destroyed;
		public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		internal Object Copy() => (Object)MemberwiseClone();

		public static void Destroy(Object obj) => Player.s_destroy.Add(obj);
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object =>
			GameObject.s_all.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<T>()).ToArray();
		public static GameObject Instantiate(GameObject original) =>
			Instantiate(original, original.transform.position, original.transform.rotation);

		/// <summary>Copies the whole hierarchy; references into it point at the copies.</summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var copy = GameObject.Copy(original, null, map);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			// Only fields that hold a single object are pointed at the copies; Unity also remaps
			// references inside serialized arrays and lists. MemberwiseClone makes a shallow copy,
			// so a list or array field is shared with the original, and non-serialized private
			// fields keep their values. Unity deep-copies serialized fields and gives the rest the
			// values a new instance starts with.
			foreach (var c in map.Values.OfType<Component>())
				for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out var to))
							f.SetValue(c, to);
			Player.Activate(copy);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> s_all = new List<GameObject>();
		internal List<Component> m_components = new List<Component>();
		bool m_active = true;
		public string tag = "Untagged";
		public Transform transform { get; }
		public Scene scene { get; } = new Scene { buildIndex = SceneManager.s_index };

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			s_all.Add(this);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			m_components.Add(c);
		}

		internal static GameObject Copy(GameObject from, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(from.name) { tag = from.tag, m_active = from.m_active };
			go.transform.m_parent = parent;
			parent?.m_children.Add(go.transform);
			go.transform.localPosition = from.transform.localPosition;
			go.transform.m_localRotation = from.transform.m_localRotation;
			map[from] = go;
			map[from.transform] = go.transform;
			foreach (var c in from.m_components.Skip(1))
			{
				var n = (Component)c.Copy();
				if (n is MonoBehaviour m)
					m.m_awoken = m.m_onEnabled = m.m_started = false;
				go.Attach(n);
				map[c] = n;
			}
			foreach (var child in from.transform.m_children)
				Copy(child.gameObject, go.transform, map);
			return go;
		}

		public bool activeSelf => m_active;
		public bool activeInHierarchy => m_active && !m_destroyed && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy);
		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			if (value == m_active)
				return;
			bool was = activeInHierarchy;
			m_active = value;
			if (value)
				Player.Activate(this);
			else if (was)
				Player.Deactivate(this);
		}

		public static GameObject Find(string name) => s_all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

		Component AddComponent(System.Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!m_components.Any(r.m_Type0.IsInstanceOfType))
					AddComponent(r.m_Type0);
			var c = (Component)System.Activator.CreateInstance(type);
			SerializerDefaults(c);
			Attach(c);
			if (c is MonoBehaviour m && !SceneManager.s_loading)
				m.Wake();
			return c;
		}

		/// <summary>What Unity's serializer gives a null serialized field.</summary>
		static void SerializerDefaults(object o)
		{
			foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var t = f.FieldType;
				if (f.GetValue(o) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(Object).IsAssignableFrom(t))
					continue;
				if (t == typeof(string))
					f.SetValue(o, "");
				else if (t.IsArray)
					f.SetValue(o, System.Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsSerializable && !t.IsAbstract && t.GetConstructor(System.Type.EmptyTypes) != null)
					f.SetValue(o, System.Activator.CreateInstance(t));
			}
		}

		public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				list.AddRange(m_components.OfType<T>());
				foreach (var child in transform.m_children)
					list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.m_parent)
				if (t.gameObject.m_components.OfType<T>().Any())
					return t.GetComponent<T>();
			return default;
		}

		public void SendMessage(string methodName, object value = null)
		{
			if (!Player.SendAll(this, methodName, value))
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null)
		{
			bool received = false;
			for (var t = transform; t != null; t = t.m_parent)
				received |= Player.SendAll(t.gameObject, methodName, value);
			if (!received)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub, so switching it calls neither OnDisable nor OnEnable. Unity
		/// sends those messages when enabled changes on an active object.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_onEnabled, m_started;

		internal void Wake()
		{
			if (!m_awoken && gameObject.activeInHierarchy)
			{
				m_awoken = true;
				Player.Send(this, "Awake");
			}
			if (!m_onEnabled && enabled && gameObject.activeInHierarchy)
			{
				m_onEnabled = true;
				Player.Send(this, "OnEnable");
			}
		}

		internal void Sleep()
		{
			if (m_onEnabled)
			{
				m_onEnabled = false;
				Player.Send(this, "OnDisable");
			}
		}

		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Quaternion m_localRotation = Quaternion.identity;
		public Vector3 localPosition;

		public Vector3 position
		{
			// This Transform has no scale, so a world position is the parent's position plus the
			// rotated local position. Unity also applies each parent's scale.
			get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;
			set => localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
		}

		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Transform parent { get => m_parent; set => SetParent(value); }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		/// <summary>
		/// Every root gives 0 here, where Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

		/// <summary>Keeps the world pose.</summary>
		public void SetParent(Transform parent)
		{
			var p = position;
			var r = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = parent;
			parent?.m_children.Add(this);
			position = p;
			rotation = r;
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

		internal Vector3 Rotate(Quaternion q)
		{
			var u = new Vector3(q.x, q.y, q.z);
			var t = 2 * Cross(u, this);
			return this + q.w * t + Cross(u, t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static Vector3 operator *(Quaternion q, Vector3 v) => v.Rotate(q);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		static Quaternion AngleAxis(float degrees, Vector3 axis)
		{
			float half = degrees * System.MathF.PI / 360, s = System.MathF.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, System.MathF.Cos(half));
		}

		/// <summary>Z, then X, then Y, as Unity turns.</summary>
		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

		/// <summary>Turns forward onto the direction, keeping up up.</summary>
		public static Quaternion LookRotation(Vector3 forward)
		{
			var f = forward.normalized;
			return Euler(-System.MathF.Asin(f.y) * 180 / System.MathF.PI, System.MathF.Atan2(f.x, f.z) * 180 / System.MathF.PI, 0);
		}

		public Vector3 eulerAngles
		{
			get
			{
				static float Degrees(float radians) => (radians * 180 / System.MathF.PI + 360) % 360;
				return new Vector3(
					Degrees(System.MathF.Asin(System.Math.Clamp(2 * (w * x - y * z), -1, 1))),
					Degrees(System.MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
					Degrees(System.MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
			}
		}
	}

	public static class Mathf
	{
		public static float Abs(float f) => System.Math.Abs(f);
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();
		/// <summary>The max is excluded.</summary>
		public static int Range(int min, int max) => min >= max ? min : s_random.Next(min, max);
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts a fixed 0.02 s, where Unity measures how long the last frame took.
		/// </summary>
		public static float deltaTime => 0.02f;
	}

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
		public static void LogWarning(object message, Object context = null) => Log("Warning: " + message);
		public static void LogError(object message) => Log("Error: " + message);
	}

	/// <summary>Kept in a file in the working directory, so choices outlive a run.</summary>
	public static class PlayerPrefs
	{
		const string m_file = "PlayerPrefs.txt";
		static Dictionary<string, string> s_values;

		static Dictionary<string, string> Values => s_values ??= System.IO.File.Exists(m_file)
			? System.IO.File.ReadAllLines(m_file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static int GetInt(string key) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : 0;
		public static void SetInt(string key, int value) => Values[key] = value.ToString();
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) => Values[key] = value;
		public static void Save() => System.IO.File.WriteAllLines(m_file, Values.Select(p => p.Key + "=" + p.Value));
	}

	public enum KeyCode { C, F5 }

	/// <summary>Set by the typed commands of Player.</summary>
	public static class Input
	{
		internal static Dictionary<string, float> s_axes = new Dictionary<string, float>();
		internal static HashSet<string> s_down = new HashSet<string>(), s_held = new HashSet<string>();
		public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out var v) ? v : 0;
		public static bool GetButtonDown(string buttonName) => s_down.Contains(buttonName);
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key.ToString());
		public static bool GetKey(KeyCode key) => s_held.Contains(key.ToString());
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size, where Unity reports the current window's size in pixels.
		/// </summary>
		public static int width => 640;
		public static int height => 360;
	}

	public static class Application
	{
		/// <summary>The renderer's stand-in: a blank picture of the screen's size times superSize.</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int w = Screen.width * superSize, h = Screen.height * superSize;
			// The file is written at once, where Unity writes it only after the frame has been
			// rendered.
			using var file = System.IO.File.Create(filename);
			new StbImageWriteSharp.ImageWriter().WritePng(new byte[w * h * 3], w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, file);
		}

		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
	}

	public class Camera : Behaviour
	{
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	/// <summary>No assets ship, so nothing is found.</summary>
	public static class Resources
	{
		public static Object Load(string path) => null;
	}

	public class Material : Object { }
	public class AudioClip : Object { }

	/// <summary>The sound device's stand-in: the clip's name goes to the log.</summary>
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Takes the size from the PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			// Any data whose second byte is P passes, and no pixels are decoded. A JPEG, which
			// Unity's LoadImage accepts, gives false here and leaves the size unchanged.
			if (data.Length < 24 || data[1] != 'P')
				return false;
			int At(int i) => data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3];
			width = At(16);
			height = At(20);
			return true;
		}
	}

	public class SkinnedMeshRenderer : Component
	{
		public Material material;
		public Transform rootBone;
		public Transform[] bones;
	}

	public class SerializeField : System.Attribute { }
	public class ContextMenu : System.Attribute { public ContextMenu(string itemName) { } }

	public class RequireComponent : System.Attribute
	{
		public System.Type m_Type0;
		public RequireComponent(System.Type requiredComponent) => m_Type0 = requiredComponent;
	}
}
