using UnityEngine;

public class ThrowtStateAnimation : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

		// The flag stays true while this state is being evaluated; CharStat reads it to pause
		// stamina recovery.
		animator.GetComponent<PlayerMove> ().stateSynhronization_Throw = true;
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		animator.GetComponent<PlayerMove> ().stateSynhronization_Throw = false;
	}
}
