/*
 * Drives the alliance chest page. It shows how many chests the alliance has to send, the
 * alliance's treasury score from AllianceTreasuryVaultPayload and the player's own daily-active
 * points. It also draws a progress bar with one marker per score threshold from the alliance-level
 * chest config. NotifyUpdate redraws at once with the cached score; on the next Update it fetches
 * the current score from the server and redraws again. CalcProgressDelta and CalcProgress turn the
 * score into a slider value in which each pair of neighbouring thresholds takes an equal share of
 * the bar. The send button posts a request and redraws on reply.
 */
using DB;
using I2.Loc;
using System.Collections;
using UI;
using UnityEngine;

public class AllianceChestPage : MonoBehaviour
{
    [SerializeField]
    private GameObject _RootHaveAllianceChestToSend;
    [SerializeField]
    private GameObject _RootAlreadySend;
    [SerializeField]
    private GameObject _RootNoChestToSend;

    [SerializeField]
    private UILabel _LabelChestCountToSend;
    [SerializeField]
    private UILabel _LabelChestCountToSendTomorrow;
    [SerializeField]
    private UILabel _LabelCurrentScore;
    [SerializeField]
    private UILabel _LabelSelfScore;

    [SerializeField]
    private UISlider _SliderCurrentProgress;

    [SerializeField]
    private UIButton _ButtonSend;


    [SerializeField]
    private UIButton _ButtonSendGrey;

    [SerializeField]
    private Transform[] _AllSplitTag;

    [SerializeField]
    private UILabel[] _LabelAllScore;
    [SerializeField]
    private UILabel[] _LabelAllChestCount;
    [SerializeField]
    private UISprite[] _SpriteAllChestIcon;

    /// <summary>
    /// Chests available to send now, read from the alliance data. Returns 0 when the player has no
    /// alliance data.
    /// </summary>
    private int AllianceChestCountToSend
    {
        get
        {
            DB.AllianceData allianceData = PlayerData.inst.allianceData;
            if(allianceData != null)
            {
                return allianceData.TreasureChestAmount;
            }
            return 0;
        }
    }

    /// <summary>
    /// Chests the config grants for the current treasury score at this alliance's level. Returns 0
    /// when the alliance data or the level's config is missing.
    /// </summary>
    private int AllianceChestCountToSendTomorrow
    {
        get
        {
            DB.AllianceData allianceData = PlayerData.inst.allianceData;
            if (allianceData != null)
            {
                AllianceActivityChestInfo info = ConfigManager.inst.DB_AllianceActivityChest.GetDataByAllianceLevel(allianceData.allianceLevel);
                if(info != null)
                {
                    return info.GetAllChestCanGet(CurrentScore);
                }
            }
            return 0;
        }
    }


    /// <summary>
    /// The treasury point last loaded by AllianceTreasuryVaultPayload. It is not refreshed here.
    /// </summary>
    private int CurrentScore
    {
        get { return AllianceTreasuryVaultPayload.Instance.AllianceTreasuryPoint; }
    }

    /// <summary>
    /// Set by NotifyUpdate and consumed by Update, so the server fetch is issued from the frame
    /// loop rather than inside the caller.
    /// </summary>
    bool _needUpdate = false;
    public void NotifyUpdate()
    {
        UpdateUI();
        _needUpdate = true;
    }

    protected void Update()
    {
        if(_needUpdate)
        {
            _needUpdate = false;
            AllianceTreasuryVaultPayload.Instance.LoadAllianceTreasuryPoint(UpdateUI);
        }
    }


    /// <summary>
    /// Each gap between neighbouring thresholds gets an equal slice of the bar: with four
    /// thresholds, delta is 1/3. Returns 0 for a null config.
    /// </summary>
    float CalcProgressDelta(AllianceActivityChestInfo allianceActivityChestInfo)
    {
        float delta = 0f;
        if (allianceActivityChestInfo != null)
        {
            delta = 1f / (allianceActivityChestInfo.AllRequireScore.Length - 1);
        }
        return delta;
    }

    /// <summary>
    /// The loop stops at the first threshold the score does not exceed. Example with thresholds {0,
    /// 100, 300}, delta 0.5 and score 200: index ends at 2, so progress is 1 × 0.5 plus (200 − 100)
    /// / (300 − 100) × 0.5, giving 0.75. A score of exactly 100 stops at index 1 and gives 0.5. A
    /// score above the last threshold gives 1, and a score at or below the first gives 0.
    /// </summary>
    float CalcProgress(AllianceActivityChestInfo allianceActivityChestInfo, int currentScore)
    {
        float delta = CalcProgressDelta(allianceActivityChestInfo);
        float progress = 0f;
        if (allianceActivityChestInfo != null)
        {           
            int index = 0;
            for (index = 0; index < allianceActivityChestInfo.AllRequireScore.Length; index++)
            {
                if (currentScore > allianceActivityChestInfo.AllRequireScore[index])
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index >= allianceActivityChestInfo.AllRequireScore.Length)
            {
                progress = 1;
            }
            else if (index > 0 && index < allianceActivityChestInfo.AllRequireScore.Length)
            {
                progress += ((index - 1) * delta);
                int delta2 = allianceActivityChestInfo.AllRequireScore[index] - allianceActivityChestInfo.AllRequireScore[index - 1];
                int current2 = currentScore - allianceActivityChestInfo.AllRequireScore[index-1];
                progress += (float)current2 / delta2 * delta;
            }
            else
            {
                progress = 0;
            }
        }

        return progress;
    }




    #region UI
    protected void UpdateUI()
    {
        DB.AllianceData alliance = PlayerData.inst.allianceData;
        if(alliance != null)
        {
            // The three roots are exclusive: chests ready to send, chests present but sending not
            // allowed now, or no chests at all.
            _RootHaveAllianceChestToSend.SetActive(alliance.CanSendTreasureChest && alliance.TreasureChestAmount > 0);
            _RootAlreadySend.SetActive(!alliance.CanSendTreasureChest && alliance.TreasureChestAmount > 0);
            _RootNoChestToSend.SetActive(alliance.TreasureChestAmount <= 0);

            bool _isHaveChest = alliance.TreasureChestAmount > 0;
            // Only members for whom Utils.IsR4Member is true see the live send button. Other
            // members with chests see the grey one, and with no chests neither shows.
            _ButtonSend.gameObject.SetActive(_isHaveChest && Utils.IsR4Member());
            _ButtonSendGrey.gameObject.SetActive(_isHaveChest && !Utils.IsR4Member());

            _LabelChestCountToSend.text = string.Format("x{0}", AllianceChestCountToSend);
            _LabelChestCountToSendTomorrow.text = string.Format("x{0}", AllianceChestCountToSendTomorrow);
            _LabelCurrentScore.text = CurrentScore.ToString();
            _LabelSelfScore.text = DBManager.inst.DB_DailyActives.CurrentPoint.ToString();

            AllianceActivityChestInfo allianceActivityChestInfo = ConfigManager.inst.DB_AllianceActivityChest.GetDataByAllianceLevel(alliance.allianceLevel);
            if (allianceActivityChestInfo != null)
            {
                float delta = CalcProgressDelta(allianceActivityChestInfo);

                // The loop runs only as far as the shortest of the config's thresholds and the
                // three UI arrays. Extra labels or thresholds are left untouched.
                for (int i = 0; i < allianceActivityChestInfo.AllRequireScore.Length && i < _LabelAllScore.Length  && i < _LabelAllChestCount.Length && i < _SpriteAllChestIcon.Length; i++)
                {
                    _LabelAllScore[i].text = allianceActivityChestInfo.AllRequireScore[i].ToString();
                    _LabelAllChestCount[i].text = string.Format("x{0}", allianceActivityChestInfo.AllChestValue[i]);

                    // Reached thresholds show the chest icon in white, unreached ones in blue.
                    if (CurrentScore >= allianceActivityChestInfo.AllRequireScore[i])
                    {
                        _SpriteAllChestIcon[i].color = Color.white;
                    }
                    else
                    {
                        _SpriteAllChestIcon[i].color = Color.blue;
                    }

                    // The slider is moved to each threshold's position in turn so the split tag
                    // can copy the thumb's local position. The real progress is set after the
                    // loop.
                    _SliderCurrentProgress.value = i * delta;

                    if (i < _AllSplitTag.Length)
                    {
                        _AllSplitTag[i].localPosition = _SliderCurrentProgress.thumb.localPosition;
                    }
                }
            }
            // This runs even when the config is missing; CalcProgress then returns 0 and the bar
            // is empty.
            _SliderCurrentProgress.value = CalcProgress(allianceActivityChestInfo, CurrentScore);
        }

    }


    #endregion

    #region Button Event
    /// <summary>
    /// Non-R4 members get a rank toast instead of a request. The reply redraws the page whether or
    /// not the send succeeded, but the sound plays only on success.
    /// </summary>
    public void OnButtonSendAllianceChestClicked()
    {
        if (Utils.IsR4Member())
        {
            Hashtable postData = new Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            postData.Add("alliance_id", PlayerData.inst.allianceId);

            RequestManager.inst.SendRequest("TreasuryVault:sendAllianceTreasury", postData, (bool success, object orgData) =>
            {
                UpdateUI();
                if (success)
                {
                    AudioManager.Instance.StopAndPlaySound("sfx_city_jackpot_item_special");
                }
            }, true);
        }
        else
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_alliance_giftbox_insufficient_rank", true), null);
        }
    }

    public void OnButtonGetScoreClicked()
    {
        UIManager.inst.OpenPopup("DailyActivy/DailyActiviesPopup", null);
    }
    #endregion
}
