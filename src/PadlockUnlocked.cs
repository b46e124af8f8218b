/*
 * Animator state hook: entering the state dispatches NNodeStarAnimDone carrying the
 * NodeGateBehaviour on the animator's parent transform, which must exist.
 */
using UnityEngine;
using Zalvivo;

public class PadlockUnlocked : StateMachineBehaviour {

    public PadlockUnlocked()
	{
	}

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SollaVik.Messenger.Dispatch(new NNodeStarAnimDone() { gate = animator.transform.parent.GetComponent<Zalvivo.NodeMenu.NodeGateBehaviour>() });

    }

}
