using UnityEngine;

public class PunchRightStateAnimation : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

		// Read by CharStat.Punch to pick the right hand when the left flag is clear, and to pause
		// stamina recovery.
		animator.GetComponent<PlayerMove> ().stateSynhronization_PunchRight = true;
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		animator.GetComponent<PlayerMove> ().stateSynhronization_PunchRight = false;
	}
}
