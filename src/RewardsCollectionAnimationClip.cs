/*
 * Plays the on-screen collection animation for one batch of rewards. Each BeginCollect coroutine
 * waits its delay and loads a prefab asynchronously, and the load callback starts a Play coroutine
 * that copies the prefab for each reward. Item, item2, score and resource copies spread out to
 * laid-out slots, hold, then fold toward an end point. The first fold tween's oncomplete message
 * triggers a cleanup method that destroys the copies, drops the data list and raises that kind's
 * callback. XP and power show a single label and a flying effect instead, and InvokeFinishCallback
 * runs last to hand the clip's object to onAllCollectFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class RewardsCollectionAnimationClip : MonoBehaviour
{
    private const string itemPrefab = "Prefab/UI/Common/CollectedItem";
    private const string itemPrefab2 = "Prefab/UI/Common/CollectedItem2";
    private const string xpPrefab = "Prefab/UI/Common/CollectedXP";
    private const string powerPrefab = "Prefab/UI/Common/CollectedPower";
    private const string resPrefab = "Prefab/UI/Common/CollectedResource";
    private const string coinPrefab = "Prefab/UI/Common/CollectedCoin";
    private const string scorePrefab = "Prefab/UI/Common/CollectedScore";
    /// <summary>
    /// The owner assigns each reward data list before the matching BeginCollect call. The clip then
    /// takes the list over and sets it to null once that kind's cleanup runs.
    /// </summary>
    [HideInInspector]
    public List<ItemRewardInfo.Data> items;
    public List<Item2RewardInfo.Data> items2;
    public List<RewardScoreInfo.Data> scores;
    [HideInInspector]
    public List<ResRewardsInfo.Data> Ress;
    /// <summary>
    /// Per-kind callbacks are raised at the end of each kind's cleanup or fly-out, and null ones
    /// are skipped. Coins have no callback of their own.
    /// </summary>
    public System.Action onItemCollectFinished;
    public System.Action onXPCollectFinished;
    public System.Action onPowerCollectFinished;
    public System.Action onResCollectFinished;
    public System.Action onScoreCollectFinished;
    /// <summary>
    /// Raised with this clip's own GameObject, so the listener can destroy the whole clip.
    /// </summary>
    public System.Action<GameObject> onAllCollectFinished;

    /// <summary>
    /// Each animated kind keeps its target slots and its live copies side by side, so slot i and
    /// copy i belong to reward i. The Calculate method and the spread loop fill them, and the
    /// cleanup method empties them.
    /// </summary>
    private List<Vector3> itemsPos = new List<Vector3>();
    private List<GameObject> itemsGO = new List<GameObject>();

    private List<Vector3> items2Pos = new List<Vector3>();
    private List<GameObject> items2GO = new List<GameObject>();

    private List<Vector3> scorePos = new List<Vector3>();
    private List<GameObject> scoreGO = new List<GameObject>();

    /// <summary>
    /// 5 is only the starting capacity, and these lists grow if more resources arrive.
    /// </summary>
    private List<Vector3> ressPos = new List<Vector3>(5);
    private List<GameObject> ressGO = new List<GameObject>(5);

    /// <summary>
    /// These amounts are read when the load callback fires, not when BeginCollect is called, so
    /// they must be set before the load completes.
    /// </summary>
    public int mXP;
    internal int mPower;

    /// <summary>
    /// Runs after the delay the owner computes, so every staggered kind has folded by then. It
    /// unloads four of the prefab paths used here, passing fresh callback delegates, and then
    /// notifies the owner.
    /// </summary>
    public IEnumerator InvokeFinishCallback(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.UnLoadAsset(itemPrefab, null, CollectItemCallback());
        AssetManager.Instance.UnLoadAsset(xpPrefab, null, CollectXPCallback());
        AssetManager.Instance.UnLoadAsset(resPrefab, null, CollectResCallback());
        AssetManager.Instance.UnLoadAsset(coinPrefab, null, CollectCoinCallback());

        if (onAllCollectFinished != null)
            onAllCollectFinished(gameObject);
    }

    /// <summary>
    /// time is the stagger delay in seconds. The animator passes gapTime times the number of kinds
    /// scheduled before this one, for example 2 when one kind came first.
    /// </summary>
    public IEnumerator BeginCollectItem(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(itemPrefab, CollectItemCallback());
    }

    public IEnumerator BeginCollectItem2(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(itemPrefab2, CollectItemCallback2());
    }
    public IEnumerator BeginCollectScore(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(scorePrefab,  CollectScoreCallback());
    }

    /// <summary>
    /// Returns a new delegate for each load, and the lambda captures this clip, so slots and copies
    /// go into this instance. When ret is false nothing is laid out or animated, and
    /// onItemCollectFinished is not raised.
    /// </summary>
    System.Action<UnityEngine.Object, bool> CollectItemCallback()
    {
        return new System.Action<UnityEngine.Object, bool> ((obj, ret) =>
        {
            if ( ret )
            {
                // Slots must be filled before the spread loop indexes them by reward.
                CalculateItemsPosition(items.Count, ref itemsPos);
                StartCoroutine(PlayItemCollectionAnimation(obj));
            }
        });
    }
    System.Action<UnityEngine.Object, bool> CollectItemCallback2()
    {
        return new System.Action<UnityEngine.Object, bool> ((obj, ret) =>
        {
            if (ret)
            {
                CalculateItemsPosition(items2.Count, ref items2Pos);
                StartCoroutine(PlayItem2CollectionAnimation(obj));
            }
        });
    }
    System.Action<UnityEngine.Object, bool> CollectScoreCallback()
    {
        return new System.Action<UnityEngine.Object, bool> ((obj, ret) =>
        {
            if (ret)
            {
                CalculateScoresPosition(scores.Count);
                StartCoroutine(PlayScoreCollectionAnimation(obj));
            }
        });
    }

    /// <summary>
    /// Lays score slots out from scoreRoot using the shared item gaps and the per-line limit, and
    /// the result lands in scorePos by ref.
    /// </summary>
    void CalculateScoresPosition(int count)
    {
        Utils.ArrangePositionMode2(RewardsCollectionAnimator.Instance.scoreRoot.transform.localPosition, count, RewardsCollectionAnimator.Instance.itemGapX, RewardsCollectionAnimator.Instance.itemGapY, ref scorePos, RewardsCollectionAnimator.Instance.maxnuminoneline);
    }

    /// <summary>
    /// Runs in two phases. First, every copy is created and tweened to its slot over spreadTime in
    /// the same frame. Then, after spreadTime plus holdTime (1.5 s with the defaults), all copies
    /// fold to scoreEnd with an ease-in-back tween over foldTime.
    /// </summary>
    IEnumerator PlayScoreCollectionAnimation(UnityEngine.Object obj)
    {
        for (int i = 0; i < scores.Count; i++)
        {
            // Copies are parented to this clip's parent rather than the clip, so they sit beside
            // the clip under the animator.
            GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
            go.GetComponent<RewardScoreInfo>().SeedData(scores[i]);
            go.GetComponent<Animator>().Play("spread");
            scoreGO.Add(go);
            Hashtable param = iTween.Hash("position", scorePos[i], "time", RewardsCollectionAnimator.Instance.spreadTime, "easetype", iTween.EaseType.linear, "islocal", true);
            iTween.MoveTo(go, param);
        }

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        for (int i = 0; i < scores.Count; i++)
        {
            Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.scoreEnd.localPosition, "time", RewardsCollectionAnimator.Instance.foldTime, "easetype", iTween.EaseType.easeInBack, "islocal", true);
            // Only the first copy gets an oncomplete target. All fold tweens start together with
            // the same duration, so a single cleanup call covers every copy and runs once.
            if (i == 0)
            {
                // iTween calls this method by name on the target object, so renaming
                // OnScoreCollectComplete breaks the cleanup.
                param.Add("oncomplete", "OnScoreCollectComplete");
                param.Add("oncompletetarget", gameObject);
            }
            // The name marks the copy for the animator's final sweep, which destroys any marked
            // child still present when the whole clip finishes.
            scoreGO[i].name = "canbedelete";
            iTween.MoveTo(scoreGO[i], param);
            scoreGO[i].GetComponent<Animator>().Play("fold");
        }
    }

    /// <summary>
    /// Shared by both item paths. The list to fill is passed by ref, so each path keeps its own
    /// slots.
    /// </summary>
    void CalculateItemsPosition(int count, ref List<Vector3> positions)
    {
        Utils.ArrangePositionMode2(RewardsCollectionAnimator.Instance.itemsRoot.transform.localPosition, count, RewardsCollectionAnimator.Instance.itemGapX, RewardsCollectionAnimator.Instance.itemGapY, ref positions, RewardsCollectionAnimator.Instance.maxnuminoneline);
    }

    IEnumerator PlayItemCollectionAnimation(UnityEngine.Object obj)
    {
        for (int i = 0; i < items.Count; i++)
        {
            GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
            // Particle children are started only when the batch was requested with the blocker
            // shown.
            if (RewardsCollectionAnimator.Instance.NeedBlocker)
            {
                ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in pss)
                {
                    ps.Play();
                }
            }
            go.GetComponent<ItemRewardInfo>().SeedData(items[i]);
            go.GetComponent<Animator>().Play("spread");
            itemsGO.Add(go);
            Hashtable param = iTween.Hash("position", itemsPos[i], "time", RewardsCollectionAnimator.Instance.spreadTime, "easetype", iTween.EaseType.linear, "islocal", true);
            iTween.MoveTo(go, param);
        }

        // Waits for the spread to finish and then for the hold, so the fold begins 1.5 s after the
        // copies appear with the default timings.
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        for (int i = 0; i < items.Count; i++)
        {
            Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.itemsEnd.localPosition, "time", RewardsCollectionAnimator.Instance.foldTime, "easetype", iTween.EaseType.easeInBack, "islocal", true);
            if (i == 0)
            {
                param.Add("oncomplete", "OnItemCollectComplete");
                param.Add("oncompletetarget", gameObject);
            }
            itemsGO[i].name = "canbedelete";
            iTween.MoveTo(itemsGO[i], param);
            itemsGO[i].GetComponent<Animator>().Play("fold");
        }
    }

    /// <summary>
    /// Uses its own items2GO and items2Pos, so it can run alongside the items path in one clip
    /// without touching that path's copies.
    /// </summary>
    IEnumerator PlayItem2CollectionAnimation(UnityEngine.Object obj)
    {
        for (int i = 0; i < items2.Count; i++)
        {
            GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
            if (RewardsCollectionAnimator.Instance.NeedBlocker)
            {
                ParticleSystem[] pss = go.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in pss)
                {
                    ps.Play();
                }
            }
            go.GetComponent<Item2RewardInfo>().SeedData(items2[i]);
            go.GetComponent<Animator>().Play("spread");
            items2GO.Add(go);
            Hashtable param = iTween.Hash("position", items2Pos[i], "time", RewardsCollectionAnimator.Instance.spreadTime, "easetype", iTween.EaseType.linear, "islocal", true);
            iTween.MoveTo(go, param);
        }

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        for (int i = 0; i < items2.Count; i++)
        {
            Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.itemsEnd.localPosition, "time", RewardsCollectionAnimator.Instance.foldTime, "easetype", iTween.EaseType.easeInBack, "islocal", true);
            if (i == 0)
            {
                param.Add("oncomplete", "OnItem2CollectComplete");
                param.Add("oncompletetarget", gameObject);
            }
            items2GO[i].name = "canbedelete";
            iTween.MoveTo(items2GO[i], param);
            items2GO[i].GetComponent<Animator>().Play("fold");
        }
    }

    /// <summary>
    /// Reached by message from the first score fold tween. It detaches and destroys every copy,
    /// then clears and drops the data list, so this clip cannot show scores again.
    /// </summary>
    public void OnScoreCollectComplete()
    {
        foreach (var v in scoreGO)
        {
            // Detaching first takes the copy out of the hierarchy at once, because Destroy only
            // takes effect at the end of the frame.
            v.transform.parent = null;
            UnityEngine.Object.Destroy(v);
        }
        scoreGO.Clear();
        scores.Clear();
        scores = null;
        scorePos.Clear();

        if (onScoreCollectFinished != null)
            onScoreCollectFinished();
    }

    public void OnItemCollectComplete()
    {
        foreach (var v in itemsGO)
        {
            v.transform.parent = null;
            UnityEngine.Object.Destroy(v);
        }
        itemsGO.Clear();
        items.Clear();
        items = null;
        itemsPos.Clear();

        if (onItemCollectFinished != null)
            onItemCollectFinished();
    }

    /// <summary>
    /// Raises onItemCollectFinished, the same callback the first item path raises, because there is
    /// no separate item2 callback.
    /// </summary>
    public void OnItem2CollectComplete()
    {
        foreach (var v in items2GO)
        {
            v.transform.parent = null;
            UnityEngine.Object.Destroy(v);
        }
        items2GO.Clear();
        items2.Clear();
        items2 = null;
        items2Pos.Clear();

        if (onItemCollectFinished != null)
            onItemCollectFinished();
    }

    public IEnumerator BeginCollectCoins(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(coinPrefab, CollectCoinCallback());
    }

    /// <summary>
    /// Coins get no spread or fold here. The single copy is handed to the coin effect coroutine,
    /// which targets the parent of the HUD gold value.
    /// </summary>
    System.Action<UnityEngine.Object, bool> CollectCoinCallback()
    {
        return new System.Action<UnityEngine.Object, bool> ((obj, ret) =>
        {
            if (ret)
            {
                GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
                StartCoroutine(VaultFunHelper.Instance.ShowCoinCollectEffect(go, CitadelSystem.inst.mPublicHUD.mGoldValue.parent.transform, 15));
            }
        });
    }

    public IEnumerator BeginCollectXP(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(xpPrefab, CollectXPCallback());
    }

    System.Action<UnityEngine.Object, bool> CollectXPCallback()
    {
        return new System.Action<UnityEngine.Object, bool> ((obj, ret) =>
        {
            if (ret)
            {
                StartCoroutine(PlayXPCollectionAnimation(obj, mXP));
            }
        });
    }

    /// <summary>
    /// The amount is passed in when the coroutine starts, so the label keeps that value. For
    /// example, xp 120 shows "+120".
    /// </summary>
    IEnumerator PlayXPCollectionAnimation(UnityEngine.Object obj, int xp)
    {
        GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
        go.GetComponentInChildren<UILabel>().text = "+" + xp.ToString();
        go.transform.localPosition = RewardsCollectionAnimator.Instance.xpRoot.transform.localPosition;

        // Waits the same spread plus hold as an item set before folding, so the label lingers for
        // as long as an item set stays on screen.
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.xpEnd.localPosition, "time", RewardsCollectionAnimator.Instance.flyTime, "easetype", iTween.EaseType.linear, "islocal", true);
        go.GetComponent<Animator>().Play("fold");
        // A separate fly effect is created under this clip, starts at the label's position and is
        // tweened to xpEnd over flyTime. The label itself only plays its fold animation in place.
        long flySfx = VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_EXP_fly", transform);
        IVfx vfx = VfxManager.Instance.Get(flySfx);
        vfx.gameObject.transform.localPosition = go.transform.localPosition;
        iTween.MoveTo(vfx.gameObject, param);

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.flyTime);

        go.transform.parent = null;
        GameObject.Destroy(go);
        // Any tween still attached is removed before the effect is released through the manager by
        // its id.
        iTween it = vfx.gameObject.GetComponent<iTween>();
        if (null != it)
        {
            GameObject.Destroy(it);
        }
        VfxManager.Instance.Delete(flySfx);

        // A landing effect is spawned under the hero mini dialog as the fly finishes.
        VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_EXP", UI.UIManager.inst.publicHUD.heroMiniDlg.transform);

        if (onXPCollectFinished != null)
            onXPCollectFinished();
    }
    
    public IEnumerator BeginCollectPower(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(powerPrefab, CollectPowerCallback());
    }

    System.Action<UnityEngine.Object, bool> CollectPowerCallback()
    {
        return (obj, ret) =>
        {
            if (ret)
            {
                StartCoroutine(PlayPowerCollectionAnimation(obj, mPower));
            }
        };
    }

    IEnumerator PlayPowerCollectionAnimation(UnityEngine.Object obj, int power)
    {
        GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
        // Positive values get a plus sign, and negative ones keep their own minus. For example, 25
        // shows "+25" and -10 shows "-10".
        go.GetComponentInChildren<UILabel>().text = (power > 0 ? "+" : string.Empty) + power.ToString();
        go.transform.localPosition = RewardsCollectionAnimator.Instance.powerRoot.transform.localPosition;

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.powerEnd.localPosition, "time", RewardsCollectionAnimator.Instance.flyTime, "easetype", iTween.EaseType.linear, "islocal", true);
        go.GetComponent<Animator>().Play("fold");

        long flySfx = VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_power_fly", transform);
        IVfx vfx = VfxManager.Instance.Get(flySfx);
        vfx.gameObject.transform.localPosition = go.transform.localPosition;
        iTween.MoveTo(vfx.gameObject, param);

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.flyTime);

        go.transform.parent = null;
        GameObject.Destroy(go);
        iTween it = vfx.gameObject.GetComponent<iTween>();
        if (null != it)
        {
            GameObject.Destroy(it);
        }
        VfxManager.Instance.Delete(flySfx);

        // Power ends by animating the hero mini dialog instead of spawning a landing effect.
        UI.UIManager.inst.publicHUD.heroMiniDlg.PlayAnimation();

        if (onPowerCollectFinished != null)
            onPowerCollectFinished();
    }

    public IEnumerator BeginCollectRes(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(resPrefab, CollectResCallback());
    }

    System.Action<UnityEngine.Object, bool> CollectResCallback()
    {
        return new System.Action<UnityEngine.Object, bool> ((obj, ret) =>
        {
            if (ret)
            {
                CalculateRessPosition();
                StartCoroutine(PlayResCollectionAnimation(obj));
            }
        });
    }

    /// <summary>
    /// Resources use their own gaps, resGapX and resGapY, but the same per-line limit as items.
    /// </summary>
    void CalculateRessPosition()
    {
        Utils.ArrangePositionMode2(RewardsCollectionAnimator.Instance.resRoot.transform.localPosition, Ress.Count, RewardsCollectionAnimator.Instance.resGapX, RewardsCollectionAnimator.Instance.resGapY, ref ressPos, RewardsCollectionAnimator.Instance.maxnuminoneline);
    }

    /// <summary>
    /// Uses the same spread, hold and fold timing as items, but folds to resEnd.
    /// </summary>
    IEnumerator PlayResCollectionAnimation(UnityEngine.Object obj)
    {
        for (int i = 0; i < Ress.Count; i++)
        {
            GameObject go = Utils.DuplicateGOB(obj as GameObject, transform.parent);
            go.GetComponent<ResRewardsInfo>().SeedData(Ress[i]);
            go.GetComponent<Animator>().Play("spread");
            ressGO.Add(go);
            Hashtable param = iTween.Hash("position", ressPos[i], "time", RewardsCollectionAnimator.Instance.spreadTime, "easetype", iTween.EaseType.linear, "islocal", true);
            iTween.MoveTo(go, param);
        }
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        for (int i = 0; i < Ress.Count; i++)
        {
            Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.resEnd.localPosition, "time", RewardsCollectionAnimator.Instance.foldTime, "easetype", iTween.EaseType.easeInBack, "islocal", true);
            if (i == 0)
            {
                param.Add("oncomplete", "OnResCollectComplete");
                param.Add("oncompletetarget", gameObject);
            }
            iTween.MoveTo(ressGO[i], param);
            ressGO[i].GetComponent<Animator>().Play("fold");
        }
    }

    /// <summary>
    /// This method is private, yet it is still reached by the oncomplete message from the first
    /// resource fold tween.
    /// </summary>
    void OnResCollectComplete()
    {
        foreach (var v in ressGO)
        {
            v.transform.parent = null;
            UnityEngine.Object.Destroy(v);
        }
        ressGO.Clear();
        Ress.Clear();
        Ress = null;
        ressPos.Clear();

        if (onResCollectFinished != null)
            onResCollectFinished();
    }
}
