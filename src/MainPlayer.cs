/*
 * Gives a static handle to this object's ItemLoader, so other scripts can get the currently shown
 * player character, or null.
 */
using UnityEngine;

public class MainPlayer : MonoBehaviour
{
	ItemLoader m_ItemLoader;
	public static MainPlayer instance;
	// Use this for initialization
	void Awake()
	{
		m_ItemLoader = GetComponent<ItemLoader>();
		instance = this;
	}
	public GameObject GetMainPlayer()
	{
		return m_ItemLoader.GetCurretnItem();
	}
}
