/*
 * Marks whether a ball is held and by whom; every frame while held it reports the holder's team to
 * GameController.ScoreControl and keeps its own collider off, turning it back on once released.
 */
using UnityEngine;

public class BallStat : MonoBehaviour {

	public bool grappled;
	public GameObject grappler;

	private GameController m_gameController;

	void Awake () {

		m_gameController = FindObjectOfType<GameController> ();
	}
	
	// Update is called once per frame
	void Update () {

		if (grappled) {
			m_gameController.ScoreControl (grappler.GetComponent<CharStat> ().playerTeam);

			gameObject.GetComponent<Collider> ().enabled = false;
		} else {
			gameObject.GetComponent<Collider> ().enabled = true;
		}
	}

	/// <summary>
	/// Unparents the ball and clears its holder, so the next Update turns its collider back on.
	/// </summary>
	public void StartPosition(){
		transform.SetParent (null);
		grappled = false;
		grappler = null;
	}
}
