/*
 * Draws one joined march row in the fortress slot list: the owner's name and portrait, troop
 * total, a state tip, troop details and dragon marker. It also shows a recall or send-home button
 * whose visibility depends on alliance ownership and member titles. A click expands or collapses
 * the row and resizes its background a moment later from the measured widget bounds. It then
 * notifies the container through OnOpenCallBackDelegate so the table can reposition. RecallMarch
 * either recalls the player's own march or sends another member's troops home from the fortress on
 * the selected tile.
 */
using UnityEngine;
using System;
using I2.Loc;
public class AllianceFortressJoinedSlotItem : MonoBehaviour
{
    public UITexture playerIcon;
    public UILabel playerName;
    public UILabel memberCount;
    public UILabel troopsCount;
    public UIProgressBar progressBar;
    public UILabel progressLabel;
    public UIButton speedUpBt;
    public UILabel btnsts;
    public UILabel tip;
    public UISprite dragonIcon;
    public GameObject noDragon;

    public GameObject OpenContent;
    public GameObject dragonContent;

    public UISprite openBg;
    public UISprite normalBg;
    public UISprite arrow;
 
    public DragonUIInfo dragonInfo;
    public MarchTroopsUIInfo marchInfo;

    public UITable childContainer;
    public UIButton disband;

    long march_id;
    string state;
    bool isOpen;
    bool firstTime = true;
    public bool isLock = true;

    public Action OnOpenCallBackDelegate;

    /// <summary>
    /// The second argument is the fortress state string and is stored in state for the tip. If the
    /// march or its owner is not cached, the method stops early and the rest of the row keeps its
    /// previous content.
    /// </summary>
    public void SetData(long march_id, string rally_id)
    {
        this.march_id = march_id;
        this.state = rally_id;

        var marchData = DB.DBManager.inst.DB_March.Get(march_id);
        
        if(marchData == null)
        {
            return;
        }

        troopsCount.text = marchData.troopsInfo.totalCount.ToString();

        var u = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
        if (u == null)
            return;
        playerName.text = u.userName;

        string path = DB.UserData.GetPortraitIconPath(u.portrait);
        CustomIconLoader.Instance.requestCustomIcon(playerIcon, path, u.Icon, false);

        RefreshUI();
        RefreshTroops();
        RefreshDragon();

        // The disband button is always hidden on setup.
        NGUITools.SetActive(disband.gameObject,false);

        childContainer.repositionNow = true;
        childContainer.Reposition();
        UpdateCallBackBtnState();

    }

    /// <summary>
    /// 更新撤回按钮状态
    /// </summary>
    void UpdateCallBackBtnState()
    {
        // Works from the fortress on the currently selected map tile. If either that fortress or
        // the march is not found, the button is left as it was.
        int recaller_title = 0;//召回人title
        int sender_title = 0;//部队主人title
        DB.AllianceData allianceData = PlayerData.inst.allianceData;
        DB.MarchData ma = DB.DBManager.inst.DB_March.Get(march_id);
        TileData tile = PVPSystem.Instance.Map.SelectedTile;
        DB.AllianceFortressData afd = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(tile.Location);
        if (afd == null||ma == null)
            return;
        // The fortress is owned by the player's alliance but the march belongs to another
        // alliance: the button is labelled send-back and nothing else is changed.
        if (allianceData != null && afd.OwnerAllianceID == allianceData.allianceId && ma.ownerAllianceId != allianceData.allianceId)//自己联盟建造拥有的炮台
        {
            
            btnsts.text = ScriptLocalization.Get("watchtower_march_send_back_reinforcements_button", true);
            return;
        }
        else if(!(allianceData != null && ma.ownerAllianceId == allianceData.allianceId && afd.allianceId == allianceData.allianceId))
        {
            // Reached unless both the march and the fortress belong to the player's alliance. Only
            // the march owner keeps the button, as recall; anyone else has it hidden.
            if(ma.ownerUid == PlayerData.inst.uid)
            {
                btnsts.text = ScriptLocalization.Get("march_callback", true);
            }
            else
            {
                NGUITools.SetActive(speedUpBt.gameObject, false);
            }
            return;
        }


        if(allianceData != null)
        {
            var m1 = allianceData.members.Get(PlayerData.inst.uid);
            if(m1 != null)
            {
                recaller_title = m1.title;
            }
            var m2 = allianceData.members.Get(ma.ownerUid);
            if(m2 != null)
            {
                sender_title = m2.title;
            }
        }
        // Within one alliance, title 5 or higher may send anyone back, title 4 only members with a
        // lower title, and lower titles only their own march. For example, recaller 4 and sender 4
        // gives disabled.
        if(recaller_title >= 5)
        {
            speedUpBt.isEnabled = true;
        }
        else if(recaller_title == 4)
        {
            if(sender_title < recaller_title)
            {
                speedUpBt.isEnabled = true;
            }
            else
            {
                speedUpBt.isEnabled = false;
            }
        }
        else if(ma.ownerUid == PlayerData.inst.uid)
        {
            speedUpBt.isEnabled = true;
        }
        else
        {
            speedUpBt.isEnabled = false;
        }
        // The player's own march always ends enabled, whatever the title checks decided.
        if(ma.ownerUid == PlayerData.inst.uid)
        {
            speedUpBt.isEnabled = true;
        }

        // An enabled button reads recall for the player's own march and send-back otherwise; a
        // disabled button is hidden.
        if(speedUpBt.isEnabled == true)
        {
            if(ma.ownerUid == PlayerData.inst.uid)
            {
                btnsts.text = ScriptLocalization.Get("march_callback", true);
            }
            else{
                btnsts.text = ScriptLocalization.Get("watchtower_march_send_back_reinforcements_button", true);
            }
        }
        else
        {
            NGUITools.SetActive(speedUpBt.gameObject, false);
        }
        
    }


    /// <summary>
    /// Runs from SetData and from every Refresh tick: it hides the progress bar, activates the tip
    /// and the action button, and resets the tip text from the stored state.
    /// </summary>
    private void RefreshUI()
    {
        NGUITools.SetActive(progressBar.gameObject, false);
        NGUITools.SetActive(tip.gameObject, true);
        NGUITools.SetActive(speedUpBt.gameObject, true);
        tip.text = GetHintByState();
    }

    /// <summary>
    /// A new value rotates the arrow to -90 degrees around Z when open and back to zero when
    /// closed; setting the current value again does nothing.
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return isOpen;
        }
        set
        {
            if (isOpen != value)
            {
                isOpen = value;
                if (isOpen)
                {
                    arrow.transform.localEulerAngles = new Vector3(0, 0, -90);


                }
                else
                {

                    arrow.transform.localEulerAngles = Vector3.zero;

                }
            }
        }
    }

    public void OnClickHandler()
    {
        // Rows without a positive march id cannot be expanded.
        if (march_id <= 0)
            return;
        IsOpen = !IsOpen;
        NGUITools.SetActive(OpenContent, IsOpen);
        NGUITools.SetActive(normalBg.gameObject, false);


        var ma = DB.DBManager.inst.DB_March.Get(march_id);
        NGUITools.SetActive(disband.transform.parent.gameObject, false);


        // Sizing waits 0.01 s so the toggled content is laid out before its bounds are measured.
        // Collapsed height is fixed at 255. Expanded height is the bound height plus 0 on the
        // first open and plus 80 afterwards, or plus 150 first and plus 30 afterwards when the
        // disband group is active.
        Utils.ExecuteInSecs(0.01f, () =>
        {
            if (!IsOpen)
                normalBg.height = 255;
            else
            {
                var b = NGUIMath.CalculateRelativeWidgetBounds(this.transform);

                if (disband.transform.parent.gameObject.activeSelf) //join-cancle
                {
                    if (firstTime)
                    {
                        firstTime = false;
                        normalBg.height = (int)b.size.y + 150;
                    }
                    else
                        normalBg.height = (int)b.size.y + 30;
                }
                else if (firstTime)
                {
                    firstTime = false;
                    normalBg.height = (int)b.size.y;
                }
                else
                    normalBg.height = (int)b.size.y + 80;

            }
            NGUITools.SetActive(normalBg.gameObject, true);
            normalBg.ResizeCollider();
            // After the background is resized, the parent's collider is rebuilt to match, the
            // table is repositioned and the container is told through the callback.
            NGUITools.AddWidgetCollider(transform.parent.gameObject);
            childContainer.Reposition();
            if (OnOpenCallBackDelegate != null)
                OnOpenCallBackDelegate();

        }
        );

    }

    void RefreshTroops()
    {
        marchInfo.SetData(march_id);
    }

    /// <summary>
    /// Shows the dragon icon or the no-dragon marker according to withDragon; the detailed dragon
    /// panel is shown only when isDragonInfo is true.
    /// </summary>
    void RefreshDragon()
    {
        DB.MarchData ma = DB.DBManager.inst.DB_March.Get(march_id);
        string type = "attack";
        bool isDragonInfo = false;

        NGUITools.SetActive(dragonIcon.gameObject, ma.withDragon);
        NGUITools.SetActive(dragonInfo.gameObject, isDragonInfo);
        NGUITools.SetActive(noDragon, !ma.withDragon);

        if (isDragonInfo)
            dragonInfo.SetDragon(ma.dragonId, type, (int)ma.dragon.tendency, ma.dragon.level);
    }
    /// <summary>
    /// The march owner recalls through the march system; any other player sends that owner's troops
    /// home from the fortress found on the selected tile.
    /// </summary>
    public void RecallMarch()//按钮点击事件
    {
        DB.MarchData ma = DB.DBManager.inst.DB_March.Get(march_id);
        if (ma.ownerUid == PlayerData.inst.uid)
        {
            GameEngine.Instance.marchSystem.Recall(march_id);
        }
        else
        {
            TileData tile = PVPSystem.Instance.Map.SelectedTile;
            DB.AllianceFortressData afd = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(tile.Location);
            GameEngine.Instance.marchSystem.SendFortressTroopHome(afd.fortressId,ma.ownerUid,null);
        }
    }
    public void Refresh()
    {
        RefreshUI();
    }

    public void Speeduphandler()
    {
        var p = new MarchSpeedUpPopup.Parameter();
        p.marchData = DB.DBManager.inst.DB_March.Get(march_id);
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", p);
    }


    /// <summary>
    /// Drops the open callback so the row stops calling into its container once cleared.
    /// </summary>
    public void Clear()
    {
        OnOpenCallBackDelegate = null;
    }


    /// <summary>
    /// Only building and defending map to player-status keys; any other state leaves name as
    /// string.Empty for the lookup.
    /// </summary>
    string GetHintByState()
    {
        string text = string.Empty;
        string name = string.Empty;

        switch (state)
        {
            case "building":
                name = "alliance_fort_player_status_constructing";
                break;
            case "defending":
                name = "alliance_fort_player_status_defending";
                break;
        }
        text = ScriptLocalization.Get(name, true);
        return text;
    }
}
