// Stand-in for Unity's player (UnityEngine): the player loop that runs the frames, the script messages
// found by reflection, and a runner of typed commands in place of a keyboard, a mouse and a screen.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Player
	{
		internal static List<Object> s_destroy = new List<Object>();
		static Dictionary<(System.Type, string), MethodInfo> s_methods = new Dictionary<(System.Type, string), MethodInfo>();

		/// <summary>Calls a message on one script, public or private; false when it has none.</summary>
		internal static bool Send(MonoBehaviour b, string message, object arg = null)
		{
			var key = (b.GetType(), message);
			if (!s_methods.TryGetValue(key, out var method))
			{
				for (var t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
				s_methods[key] = method;
			}
			if (method == null)
				return false;
			try
			{
				method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		internal static bool SendAll(GameObject go, string message, object arg)
		{
			bool received = false;
			foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray())
				received |= Send(b, message, arg);
			return received;
		}

		/// <summary>Awake and OnEnable for what has just become active.</summary>
		internal static void Activate(GameObject go)
		{
			// Nothing wakes while a scene is being built, and LoadScene wakes the roots
			// afterwards. Unity, by contrast, calls Awake as soon as a component is added to an
			// active object.
			if (SceneManager.s_loading || !go.activeInHierarchy)
				return;
			foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray())
				b.Wake();
			foreach (var child in go.transform.m_children.ToArray())
				Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var b in go.m_components.OfType<MonoBehaviour>().ToArray())
				b.Sleep();
			foreach (var child in go.transform.m_children.ToArray())
				Deactivate(child.gameObject);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			var go = obj as GameObject ?? ((Component)obj).gameObject;
			var parts = obj is GameObject ? go.GetComponentsInChildren<Component>(true) : new[] { (Component)obj };
			foreach (var b in parts.OfType<MonoBehaviour>())
			{
				b.Sleep();
				if (b.m_awoken)
					Send(b, "OnDestroy");
			}
			foreach (var c in parts)
			{
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				if (c is Transform t)
				{
					t.gameObject.m_destroyed = true;
					GameObject.s_all.Remove(t.gameObject);
				}
			}
			if (obj is GameObject)
				go.transform.m_parent?.m_children.Remove(go.transform);
		}

		static IEnumerable<MonoBehaviour> Running() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled);

		static void SendAllRunning(string message)
		{
			foreach (var b in Running().Where(b => b.m_started).ToArray())
				if (b && b.gameObject.activeInHierarchy)
					Send(b, message);
		}

		/// <summary>One frame: Start, a fixed step, Update, the Animators, LateUpdate, then the destroys.</summary>
		public static void Frame()
		{
			MonoBehaviour[] starting;
			while ((starting = Running().Where(b => !b.m_started).ToArray()).Length > 0)
				foreach (var b in starting)
				{
					b.m_started = true;
					Send(b, "Start");
				}
			// Each frame runs exactly one FixedUpdate and one physics step. Unity runs as many
			// fixed steps as the elapsed time needs, and that can be none.
			SendAllRunning("FixedUpdate");
			Physics.Step();
			SendAllRunning("Update");
			foreach (var a in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
				a.Step();
			SendAllRunning("LateUpdate");
			foreach (var o in s_destroy.ToArray())
				DestroyNow(o);
			s_destroy.Clear();
			Input.s_down.Clear();
		}

		/// <summary>Loads the scene, then runs the commands of standard input until it ends.</summary>
		public static void Run(string scene)
		{
			SceneManager.LoadScene(scene);
			string line;
			while ((line = System.Console.ReadLine()) != null)
				Command(line);
			PlayerPrefs.Save();
		}

		public static void Command(string line)
		{
			var w = line.Split(' ', 4, System.StringSplitOptions.RemoveEmptyEntries);
			switch (w.FirstOrDefault())
			{
				case null:
					break;
				case "frames":
					for (int i = int.Parse(w[1]); i > 0; i--)
						Frame();
					break;
				case "axis":
					Input.s_axes[w[1]] = float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "press":
					Input.s_down.Add(w[1]);
					break;
				case "hold":
					Input.s_held.Add(w[1]);
					break;
				case "release":
					Input.s_held.Remove(w[1]);
					break;
				case "click":
					var go = GameObject.Find(w[1]);
					if (go == null)
						Debug.LogError("No active object " + w[1]);
					else
						go.SendMessage(w[2], w.Length < 4 ? null : int.TryParse(w[3], out var n) ? n : w[3]);
					break;
				case "scene":
					SceneManager.LoadScene(w[1]);
					break;
				case "show":
					Show();
					break;
				default:
					Debug.LogWarning("Commands: frames N, axis NAME VALUE, press NAME, hold KEY, release KEY, click OBJECT METHOD [ARG], scene NAME, show");
					break;
			}
		}

		/// <summary>What a player would see: texts, bars, pictures, and where the moving bodies stand.</summary>
		static void Show()
		{
			foreach (var go in GameObject.s_all.Where(g => g.activeInHierarchy))
			{
				if (go.GetComponent<UI.Text>() is UI.Text text)
					Debug.Log("Text " + go.name + ": " + text.text);
				if (go.GetComponent<UI.Image>() is UI.Image image)
					Debug.Log("Image " + go.name + ": " + image.fillAmount.ToString("F2"));
				if (go.GetComponent<UI.RawImage>() is UI.RawImage raw)
					Debug.Log("RawImage " + go.name + ": " + (raw.texture ? raw.texture.width + "x" + raw.texture.height : "empty"));
				if (go.GetComponent<Rigidbody>() != null && go.transform.parent?.GetComponentInParent<Rigidbody>() == null)
					Debug.Log("Body " + go.name + " at " + go.transform.position);
			}
		}
	}
}
