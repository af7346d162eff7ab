/*
 * Drives one character through calls to Move. A world-space direction becomes the Rigidbody's
 * velocity and the character's facing, and the punch and grapple flags become Animator triggers
 * named after the states. Punches alternate between left and right. A single grapple/throw flag
 * either throws the held ball or asks GrappleThrow to take a loose BallStat into the right-hand
 * bone, and GrappleThrow remembers which ball is held. Move relies on Awake having cached the
 * Rigidbody and Animator.
 */
using UnityEngine;

/// <summary>
/// Moves a character's body and starts its punches, grabs and throws.
/// </summary>
public class PlayerMove : MonoBehaviour
{
	[System.Serializable] public class GrappleThrow
	{
		public Transform tformBall;
		public bool ballInArm;
		public float reach = 1.3f;
		public float throwSpeed = 6;
		public float throwUp = 3;

		/// <summary>
		/// Takes the loose ball into the hand if it is within reach.
		/// </summary>
		public bool Grab(GameObject owner, Transform hand)
		{
			BallStat ballStat = Object.FindObjectOfType<BallStat> ();
			// Reach is measured from the owner's position, not from the hand, and a ball already
			// grappled by anyone is refused.
			if (ballStat == null || ballStat.grappled || Vector3.Distance (ballStat.transform.position, owner.transform.position) > reach) {
				return false;
			}

			tformBall = ballStat.transform;
			tformBall.SetParent (hand);
			tformBall.localPosition = Vector3.zero;
			// Kinematic, so the physics step stops moving the ball while it rides in the hand.
			tformBall.GetComponent<Rigidbody> ().isKinematic = true;
			ballStat.grappled = true;
			ballStat.grappler = owner;
			ballInArm = true;
			return true;
		}

		public void Throw(GameObject owner)
		{
			Drop (owner);
			// With the defaults, a character facing +z throws at (0, 3, 6).
			tformBall.GetComponent<Rigidbody> ().velocity = owner.transform.forward * throwSpeed + Vector3.up * throwUp;
		}

		/// <summary>
		/// The ball falls free where it is.
		/// </summary>
		public void Drop(GameObject owner)
		{
			tformBall.GetComponent<BallStat> ().StartPosition ();
			tformBall.GetComponent<Rigidbody> ().isKinematic = false;
			ballInArm = false;
			Debug.Log (owner.name + " lets go of the ball");
		}
	}

	private const string m_punchLeft = "PunchLeft";
	private const string m_punchRight = "PunchRight";
	private const string m_grapple = "Grapple";
	private const string m_throw = "Throw";

	public GrappleThrow grappleThrow;
	public float moveSpeed = 4;
	public float crouchSpeedMultiplier = 0.5f;
	public float jumpPower = 5;

	public bool stateSynhronization_Grappling;
	public bool stateSynhronization_PunchLeft;
	public bool stateSynhronization_PunchRight;
	public bool stateSynhronization_Throw;

	private Rigidbody m_rigidbody;
	private Animator m_anim;
	private bool m_nextPunchLeft = true;

	void Awake()
	{
		m_rigidbody = GetComponent<Rigidbody> ();
		m_anim = GetComponent<Animator> ();
	}

	/// <summary>
	/// move is in world space; a length over 1 is cut to 1.
	/// </summary>
	public void Move(Vector3 move, bool crouch = false, bool jump = false, bool punch = false, bool grappleThrow = false)
	{
		// For example, (3, 0, 4) has length 5 and becomes (0.6, 0, 0.8). Shorter inputs keep their
		// length, so half a stick gives half speed.
		if (move.magnitude > 1) {
			move = move.normalized;
		}

		Vector3 velocity = move * (crouch ? moveSpeed * crouchSpeedMultiplier : moveSpeed);
		// Jumps only from the ground.
		velocity.y = jump && transform.position.y <= 0.01f ? jumpPower : m_rigidbody.velocity.y;
		m_rigidbody.velocity = velocity;

		// Facing changes only while moving, so a stopped character keeps its last direction.
		if (move.magnitude > 0.01f) {
			transform.rotation = Quaternion.LookRotation (move);
		}

		if (punch) {
			m_anim.SetTrigger (m_nextPunchLeft ? m_punchLeft : m_punchRight);
			m_nextPunchLeft = !m_nextPunchLeft;
		}

		if (grappleThrow) {
			if (this.grappleThrow.ballInArm) {
				this.grappleThrow.Throw (gameObject);
				m_anim.SetTrigger (m_throw);
			} else if (this.grappleThrow.Grab (gameObject, m_anim.GetBoneTransform (HumanBodyBones.RightHand))) {
				m_anim.SetTrigger (m_grapple);
			}
		}
	}

	public bool IsRunning()
	{
		Vector3 velocity = m_rigidbody.velocity;
		// Only horizontal speed counts, so falling or jumping in place is not running.
		return new Vector3 (velocity.x, 0, velocity.z).magnitude > 0.1f;
	}
}
