/*
 * When an animator state starts or ends, copies the animated child's world position onto its
 * parent, then zeroes the child's local offset, keeping the animation's displacement.
 */
using UnityEngine;

public class AnimationExitPosition : StateMachineBehaviour {
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.transform.parent.position = animator.transform.position;
		animator.transform.localPosition = Vector3.zero;
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.transform.parent.position = animator.transform.position;
		animator.transform.localPosition = Vector3.zero;
	}
}
