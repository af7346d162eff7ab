/*
 * Sits on each character collider so a punch overlap can reach the CharStat above it. GetOwner
 * finds that CharStat for the owner check, and DamageTranslate forwards damage to its TakeDamage.
 */
using UnityEngine;

public class InputDamage : MonoBehaviour {

	private CharStat ownerCharStat;


	public CharStat GetOwner()
	{
		if (!ownerCharStat) {
			ownerCharStat = GetComponentInParent<CharStat> ();
		}

		return ownerCharStat;
	}

	void Awake()
	{
		ownerCharStat = GetComponentInParent<CharStat> ();
	}

	void Start(){
		CharacterJoint joint = GetComponent<CharacterJoint> ();
		if (joint) {
			joint.autoConfigureConnectedAnchor = false;
		}
	}

	public void DamageTranslate(float damage){
		ownerCharStat.TakeDamage (damage);
	}
}
