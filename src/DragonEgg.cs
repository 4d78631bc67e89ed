/*
 * Moves the egg's Animator through stepnum stages according to how much of the duration is left.
 * UpdateStates jumps at once to the current stage, set near its end, and schedules a coroutine for
 * each stage boundary still ahead. PlayEffect replaces the previous stage's effect with the new
 * stage's one.
 */
using UnityEngine;
using System.Collections;

public class DragonEgg : MonoBehaviour
{
    const string vfxpath = "Prefab/VFX/DragonEgg/";
    const string vfxprefix = "fx_dragon_light_";
    public int stepnum = 3;

    long vfxhandle = 0;

    public void UpdateStates(int lefttime, int duration)
    {
        StartCoroutine(PlayState(lefttime, stepnum));

        float percent = (float)lefttime / duration;
        int state = 0;
        // With stepnum 3, duration 300 and lefttime 150, the percent is 0.5, so the current state
        // is 1. Step 2 is scheduled in 50 s, at the 1/3 mark, and step 3 in 150 s.
        for (int i = stepnum - 1; i > 0; i--)
        {
            float index = (float)i / stepnum;
            if (percent < index)
            {
                state = stepnum - i;
            }

            float anchor = lefttime - (1 - index) * duration;
            if (anchor > 0)
            {
                StartCoroutine(PlayState(anchor, i));
            }
        }
        if (state != 0)
        {
            // A normalized time of .99 starts the stage's state almost at its end.
            GetComponent<Animator>().Play("step" + state, -1, .99f);
            PlayEffect(state);
        }
    }

    public IEnumerator PlayState(float time, int index)
    {
        yield return new WaitForSeconds(time);
        GetComponent<Animator>().Play("step" + index);
        PlayEffect(index);
    }

    void PlayEffect(int index)
    {
        if (vfxhandle != 0)
        {
            VfxManager.Instance.Delete(vfxhandle);
        }
        vfxhandle = VfxManager.Instance.CreateAndPlay(vfxpath + vfxprefix + index, transform.parent);
    }

    public void DisposeEffect()
    {
        if (vfxhandle != 0)
        {
            VfxManager.Instance.Delete(vfxhandle);
        }
    }

}
