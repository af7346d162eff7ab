// Stand-in for the VK plugin for Unity (com.playGenesis.VkUnityPlugin), written from VKMain's calls.
// Sign-in is a stand-in too: Login signs in at once as the data's user, with no browser. Calls are
// answered by VkServer, the VK server's stand-in.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
	public class VkSettings
	{
		public bool forceOAuth;
		public bool revoke;
	}

	public class VKToken
	{
		public long user_id;
		public System.DateTime expiresAt;

		/// <summary>Seconds left of the current token; 0 with none.</summary>
		public static int TokenValidFor() =>
			VkApi.CurrentToken == null ? 0 : System.Math.Max(0, (int)(VkApi.CurrentToken.expiresAt - System.DateTime.Now).TotalSeconds);
	}

	public class VKError
	{
		public string error_msg;
		public string fullJson;
	}

	public class VKRequest
	{
		public string url;
		public System.Action<VKRequest> CallBackFunction;
		public string response;
		public VKError error;
	}

	public class VKUser
	{
		public long id;
		public string first_name, last_name, photo_200;

		public static VKUser Deserialize(object user)
		{
			var d = (Dictionary<string, object>)user;
			return new VKUser { id = (long)d["id"], first_name = (string)d["first_name"], last_name = (string)d["last_name"], photo_200 = d.GetValueOrDefault("photo_200") as string };
		}
	}

	public class VkApi : MonoBehaviour
	{
		public static VkApi VkApiInstance;
		public static VKToken CurrentToken;
		public static VkSettings VkSetts = new VkSettings();
		/// <summary>The data of the server's stand-in: the file beside the program.</summary>
		public string serverData = System.IO.Path.Combine(System.AppContext.BaseDirectory, "vk-data.json");
		public event System.Action LoggedIn;
		public event System.Action LoggedOut;
		VkServer m_server;

		void Awake()
		{
			VkApiInstance = this;
			m_server = new VkServer(serverData);
		}

		public bool IsUserLoggedIn => VKToken.TokenValidFor() > 0;

		public void Login()
		{
			CurrentToken = new VKToken { user_id = m_server.signedInUser, expiresAt = System.DateTime.Now.AddDays(1) };
			Debug.Log("VK: signed in as " + CurrentToken.user_id);
			LoggedIn?.Invoke();
		}

		public void Logout()
		{
			CurrentToken = null;
			Debug.Log("VK: signed out");
			LoggedOut?.Invoke();
		}

		public void Call(VKRequest request)
		{
			m_server.Answer(request, CurrentToken);
			request.CallBackFunction(request);
		}
	}

	public class DownloadResult
	{
		public Texture2D texture;
	}

	public class DownloadRequest
	{
		public string url;
		public System.Action<DownloadRequest> onFinished;
		public object[] CustomData;
		public DownloadResult DownloadResult;
	}

	public class Downloader : MonoBehaviour
	{
		/// <summary>Reads a file, or an address on this machine, into a texture.</summary>
		public void download(DownloadRequest request)
		{
			var bytes = request.url.StartsWith("http")
				? new System.Net.Http.HttpClient().GetByteArrayAsync(request.url).Result
				: System.IO.File.ReadAllBytes(request.url);
			var texture = new Texture2D(2, 2);
			texture.LoadImage(bytes);
			request.DownloadResult = new DownloadResult { texture = texture };
			request.onFinished(request);
		}
	}

	public class ErrorNotification
	{
		public void Notify(VKRequest request) => Debug.LogError("VK: " + request.error.fullJson);
	}

	public class GlobalErrorHandler : MonoBehaviour
	{
		public ErrorNotification Notification = new ErrorNotification();
	}
}

namespace com.playGenesis.VkUnityPlugin.MiniJSON
{
	public static class Json
	{
		/// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.</summary>
		public static object Deserialize(string json)
		{
			using var document = JsonDocument.Parse(json);
			return Convert(document.RootElement);
		}

		static object Convert(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out var l) ? (object)l : e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null
		};
	}
}
