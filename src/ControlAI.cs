/*
 * Drives a computer-controlled character through PlayerMove, using a NavMeshAgent for pathing.
 * Each Update tracks the current ball from ballItemLoader, then picks one action. It carries a
 * held ball along Waypoints to targetArea and throws it there, follows a teammate who holds it,
 * chases and punches an enemy holder, or runs to a free ball and grabs it.
 */
using UnityEngine;

using UnityStandardAssets.CrossPlatformInput;


[RequireComponent(typeof(PlayerMove))]
public class ControlAI : MonoBehaviour
{
	public ItemLoader ballItemLoader;
	public NavMeshAgent navAgent;
	public Transform targetArea;
	public Transform targetGrappler;
	public bool iGrappler;

	private enum TypeTeamBall{
		NoneTeam,
		MyTeam,
		EnemyTeam
	}


	private CharStat m_charStat;
	private PlayerMove m_playerMove;
	private GameObject m_targetBall;
	private BallStat m_ballStat;

	private GameController m_gameController;

	void Awake()
	{
		m_charStat = GetComponent<CharStat> ();
		m_playerMove = GetComponent<PlayerMove> ();
		navAgent = GetComponent<NavMeshAgent> ();

		m_gameController = FindObjectOfType<GameController> ();

		// The agent may move the transform but never rotates it.
		navAgent.updateRotation = false;
		navAgent.updatePosition = true;
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

		// BallStat is read again only when the loader hands out a different ball object.
		if (ballItemLoader.GetCurretnItem () != m_targetBall) {
			m_targetBall = ballItemLoader.GetCurretnItem ();
			m_ballStat = m_targetBall.GetComponent<BallStat> ();
		}

		if (m_gameController.gameStage != GameController.STAGE.GAME || !m_charStat.accesMoving) {
			navAgent.Stop ();
			m_playerMove.Move (Vector3.zero);
			return;
		} else {
			navAgent.Resume ();
		}

		iGrappler = m_playerMove.grappleThrow.ballInArm;


		bool iGrappledBall = m_ballStat.grappled && m_ballStat.grappler == gameObject;
		TypeTeamBall typeBall = TypeTeamBall.NoneTeam;

		// 1.3 units is the reach used both for punching an enemy holder and for grabbing a free
		// ball.
		bool isCloseDistance = Vector3.Distance (m_targetBall.transform.position, transform.position) <= 1.3f;

		if (m_ballStat.grappled) {
			CharStat enemy_charStat = m_ballStat.grappler.GetComponent<CharStat> ();

			if (enemy_charStat.playerTeam == m_charStat.playerTeam) {
				typeBall = TypeTeamBall.MyTeam;
			}
			else {
				typeBall = TypeTeamBall.EnemyTeam;
			}
		}

		if (iGrappledBall) {
			if(RunningToTargetArea()){
				ThrowBallOrGetBall ();
			}
		}
		else {
			if (typeBall == TypeTeamBall.MyTeam) {
				PersuitBall ();
			} 

			else if (typeBall == TypeTeamBall.EnemyTeam) {
				PersuitAndAttak (isCloseDistance);

				// Once the waypoint list is used up, it is reset here.
				if (Waypoints.instance.GetCountPoints () <= 0) {
					Waypoints.instance.Reset();
				}
			} 
			else if (typeBall == TypeTeamBall.NoneTeam) {
				if (isCloseDistance) {
					GettingBall ();
					if (Waypoints.instance.GetCountPoints () <= 0) {
						Waypoints.instance.Reset();
					}
				} else {
					RunningToBall ();
				}
			}
		}
	}

	void PersuitBall()
	{
		// Stops 1.5 units from a teammate-held ball; the desiredVelocity passed on reflects that
		// stop.
		if (Vector3.Distance (transform.position, m_targetBall.transform.position) <= 1.5f) {
			navAgent.Stop ();
		} else {
			navAgent.SetDestination (m_targetBall.transform.position);
		}

		m_playerMove.Move (navAgent.desiredVelocity);
	}

	void PersuitAndAttak(bool isCloseDistance)
	{
		navAgent.SetDestination (m_targetBall.transform.position);

		// The fourth Move argument is the punch flag, so the enemy holder is punched only within
		// 1.3 units.
		m_playerMove.Move (navAgent.desiredVelocity, false, false, isCloseDistance);
	}

	void ThrowBallOrGetBall(){
		// The fifth Move argument is the same grab-or-throw flag that CharController sends on
		// Fire2.
		m_playerMove.Move (navAgent.desiredVelocity, false, false, false, true);
	}

	/// <summary>
	/// Heads for the next waypoint while any remain, otherwise straight to targetArea. Returns true
	/// once within 1.5 units of targetArea, which triggers the throw.
	/// </summary>
	bool RunningToTargetArea(){

		Transform way = Waypoints.instance.GetNextPoint (transform);
		if (way) {
			navAgent.SetDestination (way.position);
		}
		else {
			navAgent.SetDestination (targetArea.position);
		}



		m_playerMove.Move (navAgent.desiredVelocity);
		return Vector3.Distance (targetArea.position, transform.position) <= 1.5f;
	}

	void HoldPosition(){
		navAgent.Stop ();

		m_playerMove.Move (Vector3.zero);
	}

	void GettingBall(){
		navAgent.Stop ();

		m_playerMove.Move (navAgent.desiredVelocity, false, false, false, true);
	}

	void RunningToBall(){
		navAgent.SetDestination (m_targetBall.transform.position);
		m_playerMove.Move (navAgent.desiredVelocity);
	}


}
