using UnityEngine;

// This script shows the basic structure of a StateMachineBehaviour script
// It allows to extend the behaviour of the StateMachine

public class ExampleStateMachineBehaviour : StateMachineBehaviour
{
	// OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Logs on every callback. OnStateUpdate, OnStateMove and OnStateIK fire per frame while
        // the state is active, so they produce a log line each frame.
        Debug.Log ("OnStateEnter");
    }

    // OnStateUpdate is called before OnStateUpdate is called on any state inside this state machine
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		// Runs each frame the state is active.
		Debug.Log ("OnStateUpdate");
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log ("OnStateExit");
    }
	
	// OnStateMove is called before OnStateMove is called on any state inside this state machine
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Runs with root motion handling for this state.
        Debug.Log("OnStateMove");
	}
	
	// OnStateIK is called before OnStateIK is called on any state inside this state machine
    override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Runs only on layers with IK pass enabled.
        Debug.Log("OnStateIK");
	}

	
	// OnStateMachineEnter is called when entering a state machine via its Entry Node
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		// Fires only when the sub-state machine is entered through its Entry node.
		Debug.Log("OnStateMachineEnter");
	}

	// OnStateMachineExit is called when exiting a state machine via its Exit Node
	override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
	{
		// Fires only when the sub-state machine is left through its Exit node.
		Debug.Log("OnStateMachineExit");
	}
}
