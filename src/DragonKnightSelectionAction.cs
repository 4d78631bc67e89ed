/*
 * Picks the dragon knight's next animation each time the state it is attached to is entered, with
 * a 0.01 s fixed-time crossfade. During a drag it always goes to Idle. Otherwise a roll in 0–100
 * picks Attack below 5, Provoke below 10 and LookAround below 15, so each has a 5% chance. Idle
 * covers the other 85%.
 */
using UnityEngine;
using UnityEngine.Playables;

public class DragonKnightSelectionAction : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!animator) return;

        if (DragonKnightDraggable.Dragging)
        {
            animator.CrossFadeInFixedTime("Idle", 0.01f);
            return;
        }

        float value = UnityEngine.Random.Range(0.0f, 100.0f);
        if (value < 5.0f)
        {
            animator.CrossFadeInFixedTime("Attack", 0.01f);
        }
        else if (value < 10.0f)
        {
            animator.CrossFadeInFixedTime("Provoke", 0.01f);
        }
        else if (value < 15.0f)
        {
            animator.CrossFadeInFixedTime("LookAround", 0.01f);
        }
        else
        {
            animator.CrossFadeInFixedTime("Idle", 0.01f);
        }
    }
}
