/*
 * Runs the roulette (wheel) dialog: it shows the wheel's rewards and the player's talus
 * (copper_coin) count, asks the server for a spin result and animates the turntable to that
 * result's angle. It then plays the reward collection. A press passes through CheckPropsCount,
 * then UpdateRewardHitIndex sends "casino:play", and StartSpinRoulette polls the fields that reply
 * sets. SpinRoulette then tweens the wheel, and OnSpinFinished hands off to ShowCollectionEffects.
 * The fields rewardHitIndex and spinReplied are shared between the request callback and the
 * polling coroutine, and spinButton stays disabled from the press until a reward branch or the
 * no-result path re-enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;

public class CasinoDlg : Dialog
{
    public GameObject turntable;
    public UIButton spinButton;
    public UILabel throwTalusLabel;
    public UILabel spinCostLabel;
    public UITexture[] itemTextures;
    public float spinDuration = 5.5f;
    /// <summary>
    /// Added to every target angle so the wheel's zero position lines up with the configured
    /// stopAngle values.
    /// </summary>
    private float spinAngleOffset = 180f;
    private TweenRotation currentTweenRotation;
    /// <summary>
    /// Zero-based slot of the last server result, where server group_id 3 gives 2. -1 means no
    /// result yet or the reply carried none.
    /// </summary>
    private int rewardHitIndex;
    /// <summary>
    /// Snapshot taken in OnShow and used only by ShowCasinoDetails to decide whether to prompt for
    /// more talus; labels read PlayerData directly.
    /// </summary>
    private long throwTalusCount;
    /// <summary>
    /// True from SpinRoulette until OnSpinFinished; OnClose uses it to present the reward of a spin
    /// still in flight.
    /// </summary>
    private bool isSpinning;
    /// <summary>
    /// Set by the "casino:play" callback whether or not it succeeded, so the polling loop in
    /// StartSpinRoulette can stop on a failed reply.
    /// </summary>
    private bool spinReplied;

    public override void OnCreate(UIControler.UIParameter orgParam = null)
    {
        base.OnCreate(orgParam);

        // Prepares the reward table that the cost, icon and angle lookups below read.
        RouletteRewardInfo.Instance.Initialize();
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);

        throwTalusCount = PlayerData.inst.userData.copper_coin;
        isSpinning = false;

        // Paired with RemoveEventHandler in OnHide, so the user-data listener is attached only
        // while the dialog is visible.
        AddEventHandler();
        ShowCasinoDetails();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        AudioManager.Instance.StopSound("sfx_city_casino_spin");
        RemoveEventHandler();
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);

        // Closing mid-spin still plays the collection for the result the server already returned.
        if (isSpinning)
            ShowCollectionEffects();
    }

    //This method is to show roulette details: texture, talus, spin cost number and npc portrait.
    public void ShowCasinoDetails()
    {
        // The popup opens only when the player lacks the spin cost and today's free spin is not
        // available.
        if (throwTalusCount < RouletteRewardInfo.Instance.NeedTalusToSpinOnce && !CasinoFunHelper.Instance.isFreeSpinRoulette())
            UIManager.inst.OpenPopup("Casino/GetMorePopup", new CasinoGetMorePopup.Parameter { type = "casino1" });

        throwTalusLabel.text = PlayerData.inst.userData.copper_coin.ToString();
        ShowMainContent();
        FillItemDataOnRoulette();
        UpdateTextInfo();
        UpdataNPC();
    }

    public void OnCurrencyBtnPressed()
    {
        UIManager.inst.OpenDlg("Casino/CasinoStoreDlg", new CasinoStoreDlg.Parameter() { displayType = (int)CasinoStoreDlg.DisplayType.Talus }, true, true, true);
    }

    public void SpinButtonPressed()
    {
        // Fails when the player is short of talus; it also consumes today's free spin by setting
        // the helper's flag.
        if (!CheckPropsCount())
            return;

        // Re-enabled in ShowCollectionEffects or DelayShowCardPanel, or by StartSpinRoulette when
        // the server reply carries no result.
        spinButton.enabled = false;
        UpdateRewardHitIndex();
        // The result arrives asynchronously, so the coroutine waits for it instead of using
        // UpdateRewardHitIndex's return value.
        StartCoroutine("StartSpinRoulette");
        throwTalusLabel.text = PlayerData.inst.userData.copper_coin.ToString();
    }

    public void OnBackBtnPressed()
    {
        UIManager.inst.CloseDlg();
    }

    private void ShowMainContent()
    {
        Transform iconTrans = transform.Find("CasinoEntrance/SpinRoulette/FrontPanel/PremiumCurrencyBtn/icon");
        if (iconTrans != null)
        {
            UITexture texture = iconTrans.GetComponent<UITexture>();
            if (texture)
            {
                MarksmanPayload.Instance.FeedMarksmanTexture(texture, "Texture/ItemIcons/item_casino_knucklebone_tiny");
            }
        }
    }

    private void GiveupLastChestInfo()
    {
        MessageHub.inst.GetPortByAction("casino:closeChest").SendRequest(null);
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_User.onDataChanged += OnUerDataChange;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_User.onDataChanged -= OnUerDataChange;
    }

    private void OnUerDataChange(long user_id)
    {
        // The user table raises changes for any uid; only the local player's talus count is shown.
        if (user_id == PlayerData.inst.uid)
        {
            throwTalusLabel.text = PlayerData.inst.userData.copper_coin.ToString();
        }
    }

    private IEnumerator StartSpinRoulette()
    {
        // Polls each frame until the "casino:play" callback has run. There is no
        // timeout.
        while (rewardHitIndex == -1 && !spinReplied)
        {
            throwTalusLabel.text = PlayerData.inst.userData.copper_coin.ToString();
            yield return null;
        }

        // A reply without a valid group_id leaves no slot to stop on, so the button is re-enabled
        // and no spin plays.
        if (rewardHitIndex == -1)
        {
            spinButton.enabled = true;
            yield break;
        }

        SpinRoulette();
    }

    private void SpinRoulette()
    {
        float stopAngle = GetRouletteItemAngle(rewardHitIndex);
        TweenRotation tween = turntable.AddComponent<TweenRotation>();
        tween.from = new Vector3(0, 0, turntable.transform.localEulerAngles.z);
        // With the default 5.5 s, the target is 1980 + 180 + stopAngle = 2160 + stopAngle, which
        // is six whole turns, so the wheel rests at stopAngle. For example, stopAngle 45 gives
        // 2205, which ends at 45°.
        tween.to = new Vector3(0, 0, spinDuration * 360f + spinAngleOffset + stopAngle);
        tween.duration = spinDuration;
        tween.callWhenFinished = "OnSpinFinished";
        tween.onFinished.Add(new EventDelegate(OnSpinFinished));
        // GetComponent returns the first TweenRotation on the turntable, so the new tween reuses
        // that component's easing curve.
        tween.animationCurve = turntable.GetComponent<TweenRotation>().animationCurve;
        tween.Play(true);

        AudioManager.Instance.PlaySound("sfx_city_casino_spin", true);
        // Kept so OnSpinFinished can destroy this tween; each spin adds a new component.
        currentTweenRotation = tween;
        isSpinning = true;

        throwTalusLabel.text = PlayerData.inst.userData.copper_coin.ToString();
    }

    //Get the roulette reward and return to index.
    private bool UpdateRewardHitIndex()
    {
        rewardHitIndex = -1; //-1 means no result yet, the roulette waits.
        spinReplied = false;

        //start play.
        MessageHub.inst.GetPortByAction("casino:play").SendRequest(null, (bool ret, object data) =>
            {
                spinReplied = true;
                if (ret)
                {
                    Hashtable argData = data as Hashtable;
                    int group_id = -1;
                    // A successful reply without group_id leaves rewardHitIndex at -1, which
                    // StartSpinRoulette treats as no result.
                    if (null != argData && null != argData["group_id"])
                    {
                        DatabaseTools.UpdateData(argData, "group_id", ref group_id);

                        if (group_id != -1)
                            rewardHitIndex = group_id - 1;
                        else
                            return;
                    }
                }
            });

        return rewardHitIndex != -1;
    }

    private void UpdateTextInfo()
    {
        if (CasinoFunHelper.Instance.isFreeSpinRoulette())
        {
            spinCostLabel.color = Color.white;
            spinCostLabel.text = Utils.XLAT("id_uppercase_free");
        }
        else
        {
            // The cost label turns red when the current talus count is below the spin cost.
            if (PlayerData.inst.userData.copper_coin < RouletteRewardInfo.Instance.NeedTalusToSpinOnce)
                spinCostLabel.color = Color.red;
            else
                spinCostLabel.color = Color.white;

            spinCostLabel.text = RouletteRewardInfo.Instance.NeedTalusToSpinOnce.ToString();
        }
    }

    private void UpdataNPC()
    {
        Transform iconTrans = transform.Find("CasinoEntrance/SpinRoulette/npc");
        if (null != iconTrans)
        {
            UITexture icontexture = iconTrans.GetComponent<UITexture>();

            if (icontexture != null)
                Utils.SetPortrait(icontexture, "Texture/STATIC_TEXTURE/tutorial_npc_03");
        }
    }

    private RouletteRewardItem GetRouletteRewardItem(int index)
    {
        List<RouletteRewardItem> rouletteRewardList = RouletteRewardInfo.Instance.GetRouletteRewardItemList();
        // The index < Count check assumes group ids run 1..Count; within that range the slot is
        // matched by groupId == index + 1, not by list position.
        if (null != rouletteRewardList && index < rouletteRewardList.Count)
        {
            for (int i = 0; i < rouletteRewardList.Count; ++i)
            {
                if (rouletteRewardList[i].groupId == index + 1)
                {
                    return rouletteRewardList[i];
                }
            }
        }
        return null;
    }

    private float GetRouletteItemAngle(int index)
    {
        List<RouletteRewardItem> rouletteRewardList = RouletteRewardInfo.Instance.GetRouletteRewardItemList();
        if (null != rouletteRewardList && index < rouletteRewardList.Count)
        {
            for (int i = 0; i < rouletteRewardList.Count; ++i)
            {
                if (rouletteRewardList[i].groupId == index + 1)
                {
                    return rouletteRewardList[i].stopAngle;
                }
            }
        }
        // An unmatched slot yields angle 0, so the wheel would stop at its base offset.
        return 0;
    }

    private void OnSpinFinished()
    {
        isSpinning = false;
        // Removes this spin's tween so the next SpinRoulette starts from the wheel's current angle
        // with a fresh component.
        Destroy(currentTweenRotation);
        AudioManager.Instance.StopSound("sfx_city_casino_spin");
        ShowCollectionEffects();
        UpdateTextInfo();
    }

    private void ShowCollectionEffects(bool showCardWin = true)
    {
        if (rewardHitIndex == -1)
            return;

        RouletteRewardItem rouletteRewardItem = GetRouletteRewardItem(rewardHitIndex);
        if (rouletteRewardItem != null)
        {
            RewardsCollectionAnimator.Instance.Clear();

            ItemRewardInfo.Data itemReward = new ItemRewardInfo.Data();
            ResRewardsInfo.Data resReward = new ResRewardsInfo.Data();

            DailyRewardFactor dailyRewardFactor = ConfigManager.inst.DB_DailyActivies.GetCurrentRewardFactor();

            switch (rouletteRewardItem.rewardItemType)
            {
                // Chest wins open the card-picking dialog a second later; DelayShowCardPanel
                // re-enables the spin button there.
                case "chest":
                    if (showCardWin)
                    {
                        itemReward.icon = "Texture/ItemIcons/icon_casino_card";
                        itemReward.count = 1;
                        Invoke("DelayShowCardPanel", 1f);
                    }
                    break;
                case "item":
                    // rewardItemName holds the numeric item id; an empty name looks up id -1.
                    int itemId = string.IsNullOrEmpty(rouletteRewardItem.rewardItemName) ? -1 : int.Parse(rouletteRewardItem.rewardItemName);
                    int itemCount = rouletteRewardItem.rewardItemCount;
                    ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
                    if (null != itemStaticInfo)
                        itemReward.icon = itemStaticInfo.ImagePath;
                    itemReward.count = itemCount;
                    // Re-enabled before collection starts so the next spin is available without
                    // waiting for the animation.
                    spinButton.enabled = true;

                    RewardsCollectionAnimator.Instance.items.Add(itemReward);
                    RewardsCollectionAnimator.Instance.CollectItems();
                    break;
                case "wood":
                    AddResourceRewardCollection(rouletteRewardItem, resReward, dailyRewardFactor.CasinoWoodRatio);
                    spinButton.enabled = true;
                    RewardsCollectionAnimator.Instance.CollectResource();
                    break;
                case "food":
                    AddResourceRewardCollection(rouletteRewardItem, resReward, dailyRewardFactor.CasinoFoodRatio);
                    spinButton.enabled = true;
                    RewardsCollectionAnimator.Instance.CollectResource();
                    break;
                case "ore":
                    AddResourceRewardCollection(rouletteRewardItem, resReward, dailyRewardFactor.CasinoOreRatio);
                    spinButton.enabled = true;
                    RewardsCollectionAnimator.Instance.CollectResource();
                    break;
                case "silver":
                    AddResourceRewardCollection(rouletteRewardItem, resReward, dailyRewardFactor.CasinoSilverRatio);
                    spinButton.enabled = true;
                    RewardsCollectionAnimator.Instance.CollectResource();
                    break;
            }

            PlayCollectionSound(rouletteRewardItem.rewardItemType);
        }
    }

    private void PlayCollectionSound(string rewardItemType)
    {
        // Chest rewards skip this sound because DelayShowCardPanel plays its own chest sound.
        if (rewardItemType.Contains("chest"))
            return;

        AudioManager.Instance.StopAndPlaySound("sfx_item_buy");
    }

    private void AddResourceRewardCollection(RouletteRewardItem rouletteRewardItem, ResRewardsInfo.Data resReward, float ratio)
    {
        // Lower-cased here, while ShowCollectionEffects matches the same types case-sensitively.
        switch (rouletteRewardItem.rewardItemType.ToLower())
        {
            case "wood":
                resReward.rt = ResRewardsInfo.ResType.Wood;
                break;
            case "food":
                resReward.rt = ResRewardsInfo.ResType.Food;
                break;
            case "ore":
                resReward.rt = ResRewardsInfo.ResType.Ore;
                break;
            case "silver":
                resReward.rt = ResRewardsInfo.ResType.Silver;
                break;
            default:
                break;
        }

        // The ratio is truncated before multiplying, so a ratio of 1.5 on 1000 wood gives 1000,
        // and a ratio below 1 gives 0.
        resReward.count = rouletteRewardItem.rewardItemCount * (int)ratio;
        RewardsCollectionAnimator.Instance.Ress.Add(resReward);
    }

    private void DelayShowCardPanel()
    {
        AudioManager.Instance.StopAndPlaySound("sfx_harvest_timed_chest");
        // hitChestId -1 opens the pick-card dialog for a freshly won chest rather than resuming a
        // saved one.
        UIManager.inst.OpenDlg("Casino/CasinoPickCardDlg", new CasinoPickCardDlg.Parameter() { hitChestId = -1, canShuffle = true }, true, true, true);
        spinButton.enabled = true;
    }

    private bool CheckPropsCount()
    {
        if (CasinoFunHelper.Instance.isFreeSpinRoulette())
        {
            // Marks the free spin as used so isFreeSpinRoulette reports false for the rest of the
            // day, before the server's play stats update.
            CasinoFunHelper.Instance.isFreeOnceTime = true;
            return true;
        }

        if (PlayerData.inst.userData.copper_coin < RouletteRewardInfo.Instance.NeedTalusToSpinOnce)
        {
            UIManager.inst.OpenPopup("Casino/GetMorePopup", new CasinoGetMorePopup.Parameter { type = "casino1" });
            return false;
        }

        return true;
    }

    private void FillItemDataOnRoulette()
    {
        List<RouletteRewardItem> roulettRewardList = RouletteRewardInfo.Instance.GetRouletteRewardItemList();

        // Slot i of the reward list fills itemTextures[i], so the texture array must be at least
        // as long as the list.
        for (int i = 0; i < roulettRewardList.Count; i++)
        {
            RouletteRewardItem item = roulettRewardList[i];
            string iconPath = string.Empty;

            switch (item.rewardItemType)
            {
                case "chest":
                    iconPath = "Texture/ItemIcons/icon_casino_card";
                    break;
                case "item":
                    ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(string.IsNullOrEmpty(item.rewardItemName) ? -1 : int.Parse(item.rewardItemName));
                    if (null != itemStaticInfo)
                        iconPath = itemStaticInfo.ImagePath;
                    break;
                default:
                    // Resource rewards such as wood or food map to building sprites through their
                    // type name.
                    iconPath = "Texture/BuildingConstruction/" + Utils.GetResoureSpriteName(item.rewardItemType);
                    break;
            }

            if (!string.IsNullOrEmpty(iconPath))
                BuilderFactory.Instance.HandyBuild(itemTextures[i], iconPath, null);
        }
    }
}
