/*
 * Animator state behaviour that picks a monster's next clip on every state entry: roughly one time
 * in ten Stretch, otherwise Idle.
 */
using UnityEngine;

public class MonsterIdleOrStretchStateAction : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!animator)
        {
            return;
        }

        // Random.Range with floats returns a value in [0, 100], so a value below 10 gives about a
        // 10% chance; for example, 7.3 selects Stretch and 42 selects Idle.
        float value = UnityEngine.Random.Range((float)0, (float)100);

        if (value < 10)
        {
            // The 0.01-second fixed-time crossfade makes the switch almost instant.
            animator.CrossFadeInFixedTime("Stretch", 0.01f);
        }
        else
        {
            animator.CrossFadeInFixedTime("Idle", 0.01f);
        }
    }
}
