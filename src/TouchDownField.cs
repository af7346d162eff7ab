/*
 * Ends the round when a ball with BallStat enters this trigger: the ball is stopped and its
 * rotation zeroed, then bots win if this is the player team's area and the player wins otherwise.
 */
using UnityEngine;

public class TouchDownField : MonoBehaviour
{
    public bool playerTeamArea = false;
    GameController m_GameController;
    void Awake()
    {
        m_GameController = FindObjectOfType<GameController>();
    }
	void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<BallStat>())
        {
            //СБРОСИММ
            goBall = collider.gameObject;
			goBall.GetComponent<Rigidbody>().velocity = Vector3.zero;
			goBall.transform.eulerAngles = Vector3.zero;
            m_GameController.EndRound(playerTeamArea ? GameController.TYPE_END_ROUND.BOTS_WIN : GameController.TYPE_END_ROUND.PLAYER_WIN);
        }
    }
    GameObject goBall;
}
