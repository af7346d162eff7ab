/*
 * Switches between the main menu, shown with its background, and the player panel; the two public
 * methods set the three objects to opposite states.
 */
using UnityEngine;

public class PlayerPanel : MonoBehaviour {
	public GameObject background;
	public GameObject mainPanel;
	public GameObject playerPanel;
	// Use this for initialization
	void Start () {
	}
	public void ToMainMenu()
	{
		background.SetActive(true);
		mainPanel.SetActive(true);
		playerPanel.SetActive(false);
	}
	public void ToPlayerPanel()
	{
		background.SetActive(false);
		mainPanel.SetActive(false);
		playerPanel.SetActive(true);
	}
	void Update () {
		
	}
}
