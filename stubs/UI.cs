// Stand-in for Unity's UI, events and scene loading (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement), and for Standard Assets' CrossPlatformInput, which hands on to Input.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour
	{
		float m_fillAmount = 1;
		public float fillAmount { get => m_fillAmount; set => m_fillAmount = System.Math.Clamp(value, 0, 1); }
	}

	public class RawImage : MonoBehaviour
	{
		public Texture2D texture;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[System.Serializable]
	public class UnityEvent
	{
		List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void RemoveListener(UnityAction call) => m_calls.Remove(call);
		public void Invoke() { foreach (var call in m_calls.ToArray()) call(); }
	}

	[System.Serializable]
	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => m_calls.Remove(call);
		public void Invoke(T0 arg0) { foreach (var call in m_calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		static List<(string name, System.Action build)> s_scenes = new List<(string, System.Action)>();
		internal static bool s_loading;
		internal static int s_index = -1;

		/// <summary>The start registers each scene with the code that builds it, in place of a scene file.</summary>
		public static void Register(string name, System.Action build)
		{
			s_scenes.RemoveAll(s => s.name == name);
			s_scenes.Add((name, build));
		}

		/// <summary>Destroys the current scene's objects, builds the scene, then wakes its objects.</summary>
		public static void LoadScene(string sceneName)
		{
			// The scene is replaced at once, inside this call, whereas Unity's
			// SceneManager.LoadScene finishes loading in the next frame.
			int index = s_scenes.FindIndex(s => s.name == sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' is not registered");
				return;
			}
			foreach (var go in GameObject.s_all.Where(g => g.transform.parent == null).ToArray())
				Player.DestroyNow(go);
			s_loading = true;
			s_index = index;
			s_scenes[index].build();
			s_loading = false;
			foreach (var go in GameObject.s_all.Where(g => g.transform.parent == null).ToArray())
				Player.Activate(go);
			foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
				Player.Send(b, "OnLevelWasLoaded", index);
		}
	}
}

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		public static float GetAxis(string name) => UnityEngine.Input.GetAxis(name);
		public static bool GetButtonDown(string name) => UnityEngine.Input.GetButtonDown(name);
	}
}
