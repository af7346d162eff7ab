using UnityEngine;

namespace Multiplayer
{
	/// <summary>
	/// Players' names for the bots' tags.
	/// </summary>
	public class Users
	{
		public static Users Instance = new Users();

		private string[] m_names = { "Alex", "Masha", "Dima", "Olga", "Kostya", "Lena" };

		public string GetPlayer()
		{
			return m_names[Random.Range (0, m_names.Length)];
		}
	}
}
