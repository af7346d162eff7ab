/*
 * Keeps a character's stamina and switches it between animated and ragdoll physics. Update clamps
 * stamina, decides whether the character may move, goes ragdoll at zero, stands up again once
 * stamina reaches staminaMaxForStandUp, and regenerates stamina. Punch finds InputDamage
 * components near a hand and routes damage to the owning CharStat's TakeDamage. GameController's
 * OnStartGame event, subscribed while enabled, refills stamina and records the hips' rest position
 * that SetStandUp restores.
 */
using UnityEngine;

using UnityEngine.Events;

public class CharStat : MonoBehaviour{

	#region Punch

	[System.Serializable] public class Punch{

		public float damageRadius = 0.5f;
		public int damageMask = 9;

		public float damageCurrent = 3;
		public AudioClip damageSound;

		public Transform damagePointLeftHand;
		public Transform damagePointRightHand;

		private Collider[] hitColliders;

		/// <summary>
		/// Uses the left hand while its punch state is active, else the right, looking each bone up
		/// once and caching it. With neither flag set, the sphere is tested at the world origin.
		/// </summary>
		public void GiveDamage(CharStat myCharStat, PlayerMove playerMove, Animator anim)
		{
			Vector3 pointPosition = Vector3.zero;
			if (playerMove.stateSynhronization_PunchLeft) {
				if (damagePointLeftHand == null) {
					damagePointLeftHand = anim.GetBoneTransform (HumanBodyBones.LeftHand);
				}
				pointPosition = damagePointLeftHand.position;
			} else if (playerMove.stateSynhronization_PunchRight) {
				if (damagePointRightHand == null) {
					damagePointRightHand = anim.GetBoneTransform (HumanBodyBones.RightHand);
				}
				pointPosition = damagePointRightHand.position;
			}


			TryHit (pointPosition, damageRadius, damageCurrent, damageSound, myCharStat);
		}

		void TryHit(Vector3 position, float radiuse, float damage, AudioClip damageSound, CharStat myCharStat)
		{
			hitColliders = null;
			// Each collider in the sphere that carries another character's InputDamage takes
			// damageCurrent and plays damageSound, so a victim with three bone colliders inside
			// the sphere is hit three times.
			hitColliders = Physics.OverlapSphere (position, radiuse);

			if (hitColliders.Length > 0)
			{
				foreach (var item in hitColliders)
				{
					var inputDamage = item.GetComponent<InputDamage> ();
					if (inputDamage != null && inputDamage.GetOwner() != myCharStat) {
						inputDamage.DamageTranslate (damageCurrent);

						SoundPlayer.Instance.Play(damageSound);
					}
				}
			}
		}
	}
	#endregion

	#region events

	[System.Serializable] public class EventChangeStamina : UnityEvent<float>
	{
	}

	#endregion

	private const string m_onGround = "OnGround";
	private const string m_takeDamage = "TakeDamage";

	public Punch punch;
	public bool playerTeam;

	public float recoveryStaminaPerSecond = 0.4f;
	public float recoveryStaminaPerSecondRagDoll = 0.4f;

	public Collider mainCollider;
	public Collider[] ragdollColliders;

	public Rigidbody mainRB;
	public Rigidbody[] ragdollRB;

	public float staminaCurrent = 10;
	public bool accesMoving;

	private Vector3 lastLocalOriginalPositionHips;

	public float staminaMax;
	public float staminaMaxForStandUp = 2;

	public float koefRecovery = 2;

	private CharUI m_charUI;

	private PlayerMove m_playerMove;
	private Animator m_anim;
	private bool zeroAtamina;

	private float timeOnGround;

	private GameController m_GameController;
	public bool isRagDoll;

	/// <summary>
	/// Called through GameController.OnStartGame; the hips' local position captured here is what
	/// SetStandUp puts back after a ragdoll.
	/// </summary>
	public void OnStartGame(){
		m_anim.enabled = true;
		staminaCurrent = staminaMax;
		lastLocalOriginalPositionHips = GetComponent<Animator> ().GetBoneTransform (HumanBodyBones.Hips).localPosition;
	}

	public void GiveDamage(){
		punch.GiveDamage (this, m_playerMove, m_anim);
	}

	void Awake(){
		mainCollider = GetComponent<Collider> ();
		// The true argument includes inactive objects, and both arrays also contain the root's own
		// collider and rigidbody, which is why the ragdoll loops compare against the main ones.
		ragdollColliders = GetComponentsInChildren<Collider> (true);

		mainRB = GetComponent<Rigidbody> ();
		ragdollRB = GetComponentsInChildren<Rigidbody> (true);

		m_anim = GetComponent<Animator> ();
		m_playerMove = GetComponent<PlayerMove> ();

		m_GameController = FindObjectOfType<GameController> ();

		// Every collider, the main one included, gets InputDamage so punch overlap tests can reach
		// this CharStat from any body part.
		foreach (var coll in ragdollColliders) {
			if (coll.gameObject.GetComponent<InputDamage> () == null) {
				coll.gameObject.AddComponent<InputDamage> ();
			}
		}
	}

	void Start(){
		m_charUI = PoolCharUI.instance.GetCharUI (this.transform);

		staminaCurrent = staminaMax;

		SetStandUp ();
	}

	void OnEnable(){
		// Start runs once, so a tag given back in OnDisable is taken again here.
		if (m_charUI) {
			m_charUI = PoolCharUI.instance.GetCharUI (this.transform);
		}
		m_GameController.OnStartGame.AddListener (OnStartGame);
	}

	void OnDisable(){
		if (m_charUI) {
			PoolCharUI.instance.RemoveCharUI (m_charUI);
		}

		m_GameController.OnStartGame.RemoveListener (OnStartGame);
	}

	// Update is called once per frame
	void Update (){

		if (m_charUI) {
			m_charUI.UpdateHP (staminaCurrent, staminaMax);
		}

		if (staminaCurrent < 0)
		{
			staminaCurrent = 0;
			zeroAtamina = true;
		}

		// Trace with staminaMaxForStandUp 2: at 0 the character is knocked out and may not move,
		// at 1.5 it still may not, and at 2 the flag clears and moving is allowed. Without a
		// knockout, low stamina alone never blocks movement.
		if (zeroAtamina && staminaCurrent >= staminaMaxForStandUp) {
			zeroAtamina = false;
		}

		if (staminaCurrent <= staminaMaxForStandUp) {
			if (zeroAtamina) {
				accesMoving = staminaCurrent >= staminaMaxForStandUp; 
			} else {
				accesMoving = true;
			}
		} else {
			accesMoving = true;
		}

		if (staminaCurrent <= 0) {
			zeroAtamina = true;

			SetRagDoll ();
		} else if (staminaCurrent == staminaMax || staminaCurrent >= staminaMaxForStandUp){
			SetStandUp ();
		}

		if (staminaCurrent <= staminaMax) {
			if (isRagDoll) {
				// While ragdolled, recovery adds a part proportional to stamina each frame plus a
				// per-second part: at stamina 1 and koefRecovery 2 that is 0.02 per frame plus 0.4
				// × deltaTime. At 0, only the per-second part raises it.
				float koefAddCall = staminaCurrent / 100 * koefRecovery;
				staminaCurrent += koefAddCall + recoveryStaminaPerSecondRagDoll * Time.deltaTime;
			} else if (!m_playerMove.IsRunning() && !m_playerMove.stateSynhronization_Grappling && !m_playerMove.stateSynhronization_PunchLeft && !m_playerMove.stateSynhronization_PunchRight && !m_playerMove.stateSynhronization_Throw) {
				staminaCurrent += recoveryStaminaPerSecond * Time.deltaTime;
			}
		} else if (staminaCurrent != staminaMax) {
			staminaCurrent = staminaMax;
		}

		// Applied last, so the main collider follows accesMoving whatever SetRagDoll or SetStandUp
		// set earlier this frame.
		mainCollider.enabled = accesMoving;
	}

	public void TakeDamage(float damage){
		staminaCurrent -= damage;

		// Stamina may go negative here and is clamped later by Update. Only a hit that leaves
		// stamina above zero fires the TakeDamage animator trigger.
		if (staminaCurrent <= 0) {
			SetRagDoll ();
		} else {
			print (gameObject.name);
			m_anim.SetTrigger (m_takeDamage);
		}
	}

	public void SetRagDoll(){

		if (m_playerMove.grappleThrow.tformBall != null && m_playerMove.grappleThrow.tformBall.GetComponent<BallStat> ().grappler == gameObject) {
			m_playerMove.grappleThrow.Drop (gameObject);
		}

		if (mainCollider && mainCollider.enabled) {
			mainCollider.enabled = false;
		}
		if (mainRB) {
			if (!mainRB.isKinematic) {
				mainRB.isKinematic = true;
			}
			if (mainRB.useGravity) {
				mainRB.useGravity = false;
			}
		}
		if (m_anim.enabled) {
			m_anim.enabled = false;
		}

		foreach (var coll in ragdollColliders) {
			// The main collider appears in ragdollColliders, so it is skipped and stays off.
			if (!coll.enabled && mainCollider != coll) {
				coll.enabled = true;
			}
		}

		foreach (var rb in ragdollRB) {
			if (rb.isKinematic && mainRB != rb) {
				rb.isKinematic = false;
			}
		}

		isRagDoll = true;
	}

	public void SetStandUp(){
		if (!m_anim.enabled) {
			m_anim.enabled = true;

			// The ragdoll moved the hips away from the root. Moving the root to the hips' x and z
			// at its old height, then restoring the recorded hips local position, keeps the body
			// standing where it fell.
			Vector3 lastPosition = transform.position;
			Transform hips = m_anim.GetBoneTransform (HumanBodyBones.Hips);
			Vector3 newPosition = hips.position;

			transform.position = new Vector3 (newPosition.x, lastPosition.y, newPosition.z);

			hips.localPosition = lastLocalOriginalPositionHips;
		}

		foreach (var coll in ragdollColliders) {
			if (coll.enabled && mainCollider != coll) {
				coll.enabled = false;
			}
		}

		if (mainCollider && !mainCollider.enabled) {
			mainCollider.enabled = true;
		}

		foreach (var rb in ragdollRB) {
			if (!rb.isKinematic && mainRB != rb) {
				rb.isKinematic = true;
			}
		}

		if (mainRB) {
			if (mainRB.isKinematic) {
				mainRB.isKinematic = false;
			}
			if (!mainRB.useGravity) {
				mainRB.useGravity = true;
			}
		}

		isRagDoll = false;
	}

	/// <summary>
	/// Same physics reset as SetStandUp without touching the Animator or position. References are
	/// fetched again because it can run from the Inspector context menu, where Awake may not have
	/// run.
	/// </summary>
	[ContextMenu("DisableRagDoll")]
	public void DisableRagDoll()
	{
			mainCollider = GetComponent<Collider> ();
			ragdollColliders = GetComponentsInChildren<Collider> (true);

			mainRB = GetComponent<Rigidbody> ();
			ragdollRB = GetComponentsInChildren<Rigidbody> (true);

			m_anim = GetComponent<Animator> ();
			m_playerMove = GetComponent<PlayerMove> ();

			m_GameController = FindObjectOfType<GameController> ();


				foreach (var coll in ragdollColliders) {
					if (coll.enabled && mainCollider != coll) {
						coll.enabled = false;
					}
				}

				if (mainCollider && !mainCollider.enabled) {
					mainCollider.enabled = true;
				}

				foreach (var rb in ragdollRB) {
					if (!rb.isKinematic && mainRB != rb) {
						rb.isKinematic = true;
					}
				}

				if (mainRB) {
					if (mainRB.isKinematic) {
						mainRB.isKinematic = false;
					}
					if (!mainRB.useGravity) {
						mainRB.useGravity = true;
					}
				}

				isRagDoll = false;

			}
}
