/*
 * Turns player input into PlayerMove calls. Update latches one-frame button presses, and
 * FixedUpdate builds a camera-relative move vector, hands it and the latched flags to
 * PlayerMove.Move, then clears them. Outside the GAME stage, or while CharStat forbids moving,
 * input is ignored and a zero move is sent each physics step.
 */
using UnityEngine;

using UnityStandardAssets.CrossPlatformInput;


[RequireComponent(typeof(PlayerMove))]
public class CharController : MonoBehaviour{

	private const string m_jump = "Jump";

	private const string m_fire1 = "Fire1";
	private const string m_fire2 = "Fire2";

	private const string m_horizontal = "Horizontal";
	private const string m_vertical = "Vertical";

	private PlayerMove m_playerMove;
	private Transform m_Cam;
	private Vector3 m_CamForward;
	private Vector3 m_Move;
	private bool m_Jump;

	private GameController m_gameController;
	private CharStat m_charStat;

	private bool m_puch;
	private bool m_grappleThrow;


	void Awake(){
		m_playerMove = GetComponent<PlayerMove> ();
		m_gameController = FindObjectOfType<GameController> ();

		m_charStat = GetComponent<CharStat> ();
	}

	void Start()
	{
		if (Camera.main != null) {
			m_Cam = Camera.main.transform;
			Transform mainBoneTransform = GetComponent<Animator> ().GetBoneTransform (HumanBodyBones.Hips);
			// Passes the hips bone, not the root, as the SetTarget message argument up the
			// camera's hierarchy.
			m_Cam.gameObject.SendMessageUpwards ("SetTarget", mainBoneTransform);

		} else {
			Debug.LogWarning(
				"Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.", gameObject);

		}

	}
		
	void Update(){

		if (m_gameController.gameStage != GameController.STAGE.GAME || !m_charStat.accesMoving) {
			return;
		}

		// GetButtonDown is true only in the frame of the press, and FixedUpdate may not run in
		// that frame, so each flag stays set until FixedUpdate consumes it.
		if (!m_Jump) {
			m_Jump = CrossPlatformInputManager.GetButtonDown (m_jump);
		}

		if (!m_puch) {
			m_puch = CrossPlatformInputManager.GetButtonDown (m_fire1);
		}

		if (!m_grappleThrow) {
			m_grappleThrow = CrossPlatformInputManager.GetButtonDown (m_fire2);
		}
	}

	void FixedUpdate()
	{
		if (m_gameController.gameStage != GameController.STAGE.GAME || !m_charStat.accesMoving) {
			m_playerMove.Move (Vector3.zero);
			return;
		}

		float h = CrossPlatformInputManager.GetAxis(m_horizontal);
		float v = CrossPlatformInputManager.GetAxis(m_vertical);
		bool crouch = Input.GetKey(KeyCode.C);

		if (m_Cam != null)
		{
			// Flattens the camera's forward onto the ground plane: looking down along (0, -0.6,
			// 0.8) gives (0, 0, 0.8), normalized to (0, 0, 1), so camera pitch does not slow
			// forward movement.
			m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
			m_Move = v * m_CamForward + h * m_Cam.right;
		}
		else
		{
			m_Move = v * Vector3.forward + h * Vector3.right;
		}

		m_playerMove.Move(m_Move, crouch, m_Jump, m_puch, m_grappleThrow);

		// Cleared only after Move, so each latched press is delivered exactly once.
		m_Jump = false;
		m_puch = false;
		m_grappleThrow = false;

	}
}
