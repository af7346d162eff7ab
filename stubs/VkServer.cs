// Stand-in for VK's API server: answers the plugin's calls as VK's JSON, computed from a small data
// file (vk-data.json: the signed-in user, the users, who is whose friend, the groups and their members).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace com.playGenesis.VkUnityPlugin
{
	class VkServer
	{
		JsonObject m_data;
		string m_folder;
		int m_lastRequestId;
		public long signedInUser;

		public VkServer(string dataFile)
		{
			m_data = JsonNode.Parse(System.IO.File.ReadAllText(dataFile)).AsObject();
			m_folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(dataFile));
			signedInUser = (long)m_data["me"];
		}

		public void Answer(VKRequest request, VKToken token)
		{
			var parts = request.url.Split('?', 2);
			var query = (parts.Length > 1 ? parts[1] : "").Split('&', System.StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
			JsonNode response;
			if (token == null)
			{
				Error(request, 5, "User authorization failed: no access_token passed.");
				return;
			}
			switch (parts[0])
			{
				case "users.get":
					response = new JsonArray(User(token.user_id.ToString(), ""));
					break;
				case "friends.get":
					var friends = m_data["friends"][query.GetValueOrDefault("user_id", token.user_id.ToString())]?.AsArray() ?? new JsonArray();
					// Items are always user objects, even when no fields are asked for, where VK's
					// friends.get gives bare user ids unless fields are passed.
					var items = friends.Take(int.Parse(query.GetValueOrDefault("count", "5000"))).Select(f => User(f.ToString(), query.GetValueOrDefault("fields", "")));
					response = new JsonObject { ["count"] = friends.Count, ["items"] = new JsonArray(items.ToArray()) };
					break;
				case "groups.join":
					var members = m_data["groups"][query.GetValueOrDefault("group_id", "")]?.AsArray();
					if (members == null)
					{
						Error(request, 125, "Invalid group id");
						return;
					}
					if (!members.Any(m => (long)m == token.user_id))
						members.Add(token.user_id);
					response = 1;
					break;
				case "apps.sendRequest":
					if (m_data["users"][query.GetValueOrDefault("user_id", "")] == null)
					{
						Error(request, 100, "One of the parameters specified was missing or invalid: user_id");
						return;
					}
					response = ++m_lastRequestId;
					break;
				default:
					Error(request, 3, "Unknown method passed.");
					return;
			}
			request.response = new JsonObject { ["response"] = response }.ToJsonString();
		}

		/// <summary>A user with the fields asked for; a photo is a file beside the data.</summary>
		JsonObject User(string id, string fields)
		{
			var user = m_data["users"][id];
			var answer = new JsonObject { ["id"] = long.Parse(id), ["first_name"] = (string)user["first_name"], ["last_name"] = (string)user["last_name"] };
			foreach (var field in fields.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
				if (user[field] != null)
					answer[field] = field.StartsWith("photo") ? System.IO.Path.Combine(m_folder, (string)user[field]) : user[field].DeepClone();
			return answer;
		}

		static void Error(VKRequest request, int code, string message)
		{
			request.response = null;
			request.error = new VKError
			{
				error_msg = message,
				fullJson = new JsonObject { ["error"] = new JsonObject { ["error_code"] = code, ["error_msg"] = message } }.ToJsonString()
			};
		}
	}
}
