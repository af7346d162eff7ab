using UnityEngine;

public class HideColorPanel : MonoBehaviour {
	public GameObject goColorPanel;
	public GameObject goCharFirst;
	// Update is called once per frame
	void Update () {
		// The colour panel is shown only while the first character is active.
		goColorPanel.SetActive(goCharFirst.activeSelf);
	}
}
