/*
 * Queues reward animations and plays them through a lazily created singleton overlay. Callers fill
 * the public data lists or pass amounts to the Collect methods, which only set flags. The next
 * LateUpdate gathers every pending kind into one new RewardsCollectionAnimationClip child, hands
 * it the lists, staggers the kinds by gapTime and schedules the clip's finish. When the clip
 * reports back, OnClipFinished destroys it, hides the blocker and sweeps leftover marked copies.
 * The clip reads the timing, gap and anchor fields here through Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class RewardsCollectionAnimator : MonoBehaviour
{
    private const string collectPrefab = "Prefab/UI/Common/RewardsCollection";

    public Transform itemsRoot;
    public Transform xpRoot;
    public Transform powerRoot;
    public Transform resRoot;
    public Transform scoreRoot;

    public Transform itemsEnd;
    public Transform xpEnd;
    public Transform powerEnd;
    public Transform resEnd;
    public Transform scoreEnd;

    public GameObject blocker;

    static RewardsCollectionAnimator _instance;
    /// <summary>
    /// The last requested blocker setting wins for the whole batch, and CollectCoins leaves it
    /// unchanged.
    /// </summary>
    bool needBlocker;

    int mXP;
    int mPower;

    /// <summary>
    /// canLateUpdate marks that a batch is pending. Each need flag adds one kind to that batch and
    /// is cleared once the kind is handed to a clip.
    /// </summary>
    bool canLateUpdate;
    bool needCollectItem;
    bool needCollectItem2;
    bool needCollectXP;
    bool needCollectPower;
    bool needCollectCoin;
    bool needCollectScore;
    bool needCollectRes;

    [HideInInspector]
    public List<ItemRewardInfo.Data> items = new List<ItemRewardInfo.Data>();
    [HideInInspector]
    public List<ResRewardsInfo.Data> Ress = new List<ResRewardsInfo.Data>(5);
    [HideInInspector]
    public List<Item2RewardInfo.Data> items2 = new List<Item2RewardInfo.Data>();
    [HideInInspector]
    public List<RewardScoreInfo.Data> scores = new List<RewardScoreInfo.Data>();

    /// <summary>
    /// Times are in seconds: spreading to the slots, holding in place, folding to the end point,
    /// and the fly time for the XP and power effects.
    /// </summary>
    public float spreadTime = 1;
    public float holdTime = 0.5f;
    public float foldTime = 1;
    public float delayTime = 0.2f;
    public float flyTime = 0.2f;

    public int maxnuminoneline = 4;

    /// <summary>
    /// The delay between the starts of successive staggered kinds.
    /// </summary>
    public float gapTime = 2;

    public float itemGapX = 300;
    public float itemGapY = 300;

    public float resGapX = 300;
    public float resGapY = 300;

    /// <summary>
    /// The first access loads the RewardsCollection prefab synchronously and copies it under the 2D
    /// overlay camera, with the blocker hidden until a batch needs it.
    /// </summary>
    public static RewardsCollectionAnimator Instance
    {
        get
        {
            if (_instance == null)
            {
                UnityEngine.Object prefab = AssetManager.Instance.HandyLoad(collectPrefab, null);
                _instance = Utils.DuplicateGOB(prefab as GameObject, UI.UIManager.inst.ui2DOverlayCamera.transform).GetComponent<RewardsCollectionAnimator>();
                _instance.blocker.SetActive(false);
                if (null == _instance)
                {
                    throw new ArgumentException("RewardsCollectionAnimator hasn't been created yet.");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Empties pending data only, so any need flags set earlier stay set.
    /// </summary>
    public void Clear()
    {
        items.Clear();
        items2.Clear();
        Ress.Clear();
        scores.Clear();
    }

    /// <summary>
    /// Running in LateUpdate lets every Collect call made during the frame join the same clip,
    /// sharing one blocker and one finish time.
    /// </summary>
    public void LateUpdate()
    {
        if (canLateUpdate)
        {
            canLateUpdate = false;
            // The clip lives on a fresh child of the animator, so the copies it places under its
            // parent become the animator's children.
            GameObject go = new GameObject("messi");
            go.transform.parent = this.transform;
            go.transform.localScale = Vector3.one;
            RewardsCollectionAnimationClip clip = go.AddComponent<RewardsCollectionAnimationClip>();

            clip.onAllCollectFinished += OnClipFinished;

            blocker.SetActive(needBlocker);

            int fcount = 0;

            // XP, power and coins start at once but still count in fcount, so each one pushes the
            // staggered kinds later.
            if (needCollectXP)
            {
                clip.mXP = mXP;
                clip.StartCoroutine(clip.BeginCollectXP(0));
                fcount++;
                needCollectXP = false;
            }

            if (needCollectPower)
            {
                clip.mPower = mPower;
                clip.StartCoroutine(clip.BeginCollectPower(0));
                fcount++;
                needCollectPower = false;
            }


            if (needCollectItem)
            {
                // The clip takes over the current list and a new empty one is allocated, so later
                // CollectItems calls cannot change the running batch.
                clip.items = items;
                clip.StartCoroutine(clip.BeginCollectItem(gapTime * fcount));
                fcount++;
                needCollectItem = false;
                items = new List<ItemRewardInfo.Data>();
            }


            if (needCollectItem2)
            {
                clip.items2 = items2;
                clip.StartCoroutine(clip.BeginCollectItem2(gapTime * fcount));
                fcount++;
                needCollectItem2 = false;
                items2 = new List<Item2RewardInfo.Data>();
            }

            if (needCollectRes)
            {
                clip.Ress = Ress;
                clip.StartCoroutine(clip.BeginCollectRes(gapTime * fcount));
                fcount++;
                needCollectRes = false;
                Ress = new List<ResRewardsInfo.Data>();
            }

            if (needCollectCoin)
            {
                clip.StartCoroutine(clip.BeginCollectCoins(0));
                fcount++;
                needCollectCoin = false;
            }

            if (needCollectScore)
            {
                clip.scores = scores;
                clip.StartCoroutine(clip.BeginCollectScore(gapTime * fcount));
                fcount++;
                needCollectScore = false;
                scores = new List<RewardScoreInfo.Data>();
            }

            // The last staggered kind starts at (fcount - 1) * gapTime and then needs spread, hold
            // and fold, plus half a second of margin. For example, XP, items and resources with
            // the defaults have delays 0, 2 and 4 and fcount 3, so allTime = 2 * 2 + 1 + 0.5 + 1 +
            // 0.5 = 7 s, just after the resources finish folding at 6.5 s.
            float allTime = (fcount - 1) * gapTime + spreadTime + holdTime + foldTime + 0.5f;
            clip.StartCoroutine(clip.InvokeFinishCallback(allTime));
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays stable while the loop
    /// destroys marked children. Deactivating them first hides them at once.
    /// </summary>
    void OnClipFinished(GameObject tar)
    {
        tar.transform.parent = null;
        GameObject.Destroy(tar);
        blocker.SetActive(false);
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if ("canbedelete" == child.name)
            {
                child.gameObject.SetActive(false);
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    public bool NeedBlocker
    {
        get
        {
            return needBlocker;
        }
    }

    /// <summary>
    /// Callers add entries to items first. With none queued, nothing is flagged and the blocker
    /// setting is left untouched.
    /// </summary>
    public void CollectItems(bool showBlocker = true)
    {
        if (items.Count == 0) return;
        canLateUpdate = true;
        needCollectItem = true;
        needBlocker = showBlocker;
    }

    public void CollectItems2(bool showBlocker = true)
    {
        if (items2.Count == 0) return;
        canLateUpdate = true;
        needCollectItem2 = true;
        needBlocker = showBlocker;
    }

    public void CollectScore(bool showBlocker = true)
    {
        if (scores.Count == 0) return;
        canLateUpdate = true;
        needCollectScore = true;
        needBlocker = showBlocker;
    }

    /// <summary>
    /// Zero amounts are ignored, and a second call in the same frame replaces the stored amount
    /// rather than adding to it.
    /// </summary>
    public void CollectXP(int xp, bool showBlocker = true)
    {
        if (xp == 0) {
            return;
        }
        mXP = xp;
        canLateUpdate = true;
        needCollectXP = true;
        needBlocker = showBlocker;
    }

    public void CollectPower(int power, bool showBlocker = true)
    {
        if (power == 0)
            return;
        mPower = power;
        canLateUpdate = true;
        needCollectPower = true;
        needBlocker = showBlocker;
    }

    public void CollectResource(bool showBlocker = true)
    {
        if (Ress.Count == 0) return;
        canLateUpdate = true;
        needCollectRes = true;
        needBlocker = showBlocker;
    }

    /// <summary>
    /// Coins need no data, so this always flags a batch.
    /// </summary>
    public void CollectCoins()
    {
        canLateUpdate = true;
        needCollectCoin = true;
    }

    /// <summary>
    /// Maps a resource key and amount to resource data; for example, ("wood", 300) gives a count of
    /// 300 of Wood. Matching is exact and case sensitive, and any other key returns null.
    /// </summary>
    internal ResRewardsInfo.Data GetRRID(KeyValuePair<string, int> sd)
    {
        if ("food" == sd.Key)
        {
            return new ResRewardsInfo.Data { count = sd.Value, rt = ResRewardsInfo.ResType.Food };
        }
        else if ("wood" == sd.Key)
        {
            return new ResRewardsInfo.Data { count = sd.Value, rt = ResRewardsInfo.ResType.Wood };
        }
        else if ("ore" == sd.Key)
        {
            return new ResRewardsInfo.Data { count = sd.Value, rt = ResRewardsInfo.ResType.Ore };
        }
        else if ("silver" == sd.Key)
        {
            return new ResRewardsInfo.Data { count = sd.Value, rt = ResRewardsInfo.ResType.Silver };
        }
        else if ("steel" == sd.Key)
        {
            return new ResRewardsInfo.Data { count = sd.Value, rt = ResRewardsInfo.ResType.Steel };
        }
        return null;
    }

}
