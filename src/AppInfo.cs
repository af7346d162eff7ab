using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's own settings; static, so they outlive scenes. The name is kept in PlayerPrefs.
/// </summary>
public class AppInfo
{
	private const string m_keyPlayerName = "PlayerName";

	public static AppInfo Instance = new AppInfo();

	public UnityEvent<string> onChangeName = new UnityEvent<string>();

	public string PlayerName
	{
		get { return PlayerPrefs.GetString (m_keyPlayerName, "Player"); }
		set {
			PlayerPrefs.SetString (m_keyPlayerName, value);
			PlayerPrefs.Save ();
			onChangeName.Invoke (value);
		}
	}
}
