using UnityEngine;

public class PunchLeftStateAnimation : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

		// PlayerMove's punch flags choose which hand CharStat.Punch hits from; left takes priority
		// if both are set.
		animator.GetComponent<PlayerMove> ().stateSynhronization_PunchLeft = true;
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		animator.GetComponent<PlayerMove> ().stateSynhronization_PunchLeft = false;
	}
}
