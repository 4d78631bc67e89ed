/*
 * Slides a titled, localised toast down from above the screen top, holds it, then slides it back
 * up. ToastArgs carries the config row plus optional named parameters, and SeedData localises
 * them. Play or FastPlay picks the hold time, and Interrupted shortens a running hold when another
 * toast waits.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;

public class ToastArgs
{
    public ToastData data;
    public Dictionary<string, string> para;

    public ToastArgs(ToastData data, Dictionary<string, string> para)
    {
        this.data = data;
        this.para = para;
    }
}

public class StandardToast : ToastDialog
{
    public UITexture icon;
    public UILabel title;
    public UILabel content;
    public UISprite bg;

    float height;
    Vector3 initPos;
    Vector3 tarPos;

    private float begintime;

    public float movetime = 0.5f;
    public float showtime = 3f;
    public float fastshowtime = 1f;
    private Vector3 oldPos = Vector3.zero;

    public override void Init()
    {
        base.Init();
        height = bg.height;
        UIRoot root = UIManager.inst.uiRoot;
        float halfheight = root.manualHeight / 2;
        // Start is a full background height above half the root height, and rest is 35 above it;
        // e.g. manual height 1536 and background 120 give y 888 and 803.
        initPos = new Vector3(0.0f, halfheight + height, 0.0f);
        tarPos = new Vector3(0.0f, halfheight + 35f, 0.0f);

        transform.localPosition = initPos;

		// Undoes the half-font shift from the last SeedData, because one instance is re-seeded
		// when toasts of the same type run back to back.
		if (oldPos != Vector3.zero) {
            content.transform.localPosition = oldPos;
		}
    }

    public override void SeedData(object args)
    {
        ToastArgs _args = args as ToastArgs;
        title.text = ScriptLocalization.Get(_args.data.title, true);

        string text = ScriptLocalization.Get(_args.data.content, false);

        // A non-null dictionary, even an empty one, switches to the parameterised lookup.
        if (_args.para != null)
        {
            text = ScriptLocalization.GetWithPara(_args.data.content, _args.para, true);
        }
        content.text = text;

        if (content.height <= content.fontSize)
        {
            // A label no taller than its font size is moved down by half that size, e.g. 12 units
            // at size 24; the old position is kept so Init can restore it.
            oldPos = content.transform.localPosition;
            Vector3 pos = oldPos;
            pos.y -= content.fontSize / 2;
            content.transform.localPosition = pos;
        }
    }
    public override void Play()
    {
        isplaying = true;
        StartCoroutine(Animation(showtime));
    }

    public override void FastPlay()
    {
        isplaying = true;
        StartCoroutine(Animation(fastshowtime));
    }

    public override void Interrupted()
    {
        float playtime = Time.time - begintime;
        // With defaults the limit is 3 + 0.5 - 1 = 2.5 s; an earlier interrupt restarts with the
        // one-second hold, a later one keeps its schedule, so the slide-out starting at 3.5 s is
        // never cut.
        if (playtime < showtime + movetime - fastshowtime)
        {
            StopAllCoroutines();
            StartCoroutine(InterruptedAnimation(fastshowtime));
        }
    }

    IEnumerator Animation(float time)
    {
        begintime = Time.time;
        for (float t = 0f; t < movetime; t += Time.deltaTime)
        {
            // The factor reduces to t / movetime, e.g. 0.25 s into a 0.5 s move gives 0.5.
            transform.localPosition = Vector3.Lerp(initPos, tarPos, Mathf.Clamp01(1 - (movetime - t) / movetime));
            yield return 0;
        }
        transform.localPosition = tarPos;

        yield return new WaitForSeconds(time);

        for (float t = 0f; t < movetime; t += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(tarPos, initPos, Mathf.Clamp01(1 - (movetime - t) / movetime));
            yield return 0;
        }
        transform.localPosition = initPos;
        isplaying = false;
        played = true;
    }

    IEnumerator InterruptedAnimation(float time)
    {
        float playtime = Time.time - begintime;

        // Still sliding in: finish the slide from wherever it stopped over the remaining time.
        if (playtime < movetime)
        {
            float tempmovetime = movetime - playtime;
            var tempinitpos = transform.localPosition;
            for (float t = 0f; t < tempmovetime; t += Time.deltaTime)
            {
                transform.localPosition = Vector3.Lerp(tempinitpos, tarPos, Mathf.Clamp01(1 - (tempmovetime - t) / tempmovetime));
                yield return 0;
            }
            transform.localPosition = tarPos;
        }

        yield return new WaitForSeconds(time);

        for (float t = 0f; t < movetime; t += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(tarPos, initPos, Mathf.Clamp01(1 - (movetime - t) / movetime));
            yield return 0;
        }
        transform.localPosition = initPos;
        isplaying = false;
        played = true;
    }
}
