using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Runs the match: starts it from the menu, ends a round when the ball reaches a zone, counts the
/// rounds and, after a short pause, puts the field back and starts the next round.
/// </summary>
public class GameController : MonoBehaviour
{
	public enum STAGE
	{
		MENU,
		GAME,
		PAUSE
	}

	public enum TYPE_END_ROUND
	{
		PLAYER_WIN,
		BOTS_WIN
	}

	public STAGE gameStage = STAGE.MENU;
	public UnityEvent OnStartGame;
	public Text textScore;
	public float pauseAfterRound = 2;

	private int m_playerWins;
	private int m_botsWins;
	private string m_ballTeam;
	private float m_pauseLeft;

	/// <summary>
	/// Called by the menu's Play button.
	/// </summary>
	public void StartGame()
	{
		gameStage = STAGE.GAME;
		OnStartGame.Invoke ();
	}

	public void EndRound(TYPE_END_ROUND typeEndRound)
	{
		if (gameStage != STAGE.GAME) {
			return;
		}

		if (typeEndRound == TYPE_END_ROUND.PLAYER_WIN) {
			m_playerWins++;
		} else {
			m_botsWins++;
		}
		Debug.Log ("Round over: " + typeEndRound);

		gameStage = STAGE.PAUSE;
		m_pauseLeft = pauseAfterRound;
	}

	/// <summary>
	/// Called every frame while the ball is held.
	/// </summary>
	public void ScoreControl(bool playerTeam)
	{
		m_ballTeam = playerTeam ? "player's team" : "bots";
	}

	void Update()
	{
		if (gameStage != STAGE.PAUSE) {
			return;
		}

		m_pauseLeft -= Time.deltaTime;
		if (m_pauseLeft <= 0) {
			FindObjectOfType<BallStat> ().StartPosition ();
			ResetParameters.ResetAll ();
			Waypoints.instance.Reset ();
			StartGame ();
		}
	}

	void LateUpdate()
	{
		// Shows who held the ball this frame; nobody once it is loose.
		textScore.text = "Player " + m_playerWins + " : " + m_botsWins + " Bots" + (m_ballTeam == null ? "" : ", ball: " + m_ballTeam);
		m_ballTeam = null;
	}
}
