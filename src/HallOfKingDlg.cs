/*
 * Shows the kingdom hall for the player's world: its flag, name, king, king message and kingdom
 * silver, plus every king skill from config. OnOpen clears the fields, requests the hall data from
 * the server and listens for skill casts. Either reply runs UpdateAll, which fills the fields from
 * the local wonder and hall records and marks the skill list dirty, so Update rebuilds it on the
 * next frame. Only the king sees the modify button and can tap into the message input. Edits pass
 * through OnTextChanged, which cleans and caps the text and enables sending only when it differs
 * from the stored message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UI;

public class HallOfKingDlg : Dialog
{
    #region Fields

    [SerializeField]
    private KingSkillItem _kingSkillItemTemplate = null;

    [SerializeField]
    private UITable _table = null;

    [SerializeField]
    private UIScrollView _scrollView = null;

    [SerializeField]
    private UISprite _textureKingdomFlag = null;

    [SerializeField]
    private UILabel _labelKingdomName = null;

    [SerializeField]
    private UILabel _labelKingName = null;

    [SerializeField]
    private UIButton _buttonModifyMessage = null;

    [SerializeField]
    private UIInput _inputMessage = null;

    [SerializeField]
    private UILabel _labelKingdomSilver = null;

    private List<KingSkillItem> _allKingSkillItem = new List<KingSkillItem>();
    /// <summary>
    /// Raised by UpdateAll and consumed in Update, so several updates within one frame rebuild the
    /// skill list only once.
    /// </summary>
    private bool _listDirty = false;
    /// <summary>
    /// Last accepted message text, restored whenever an edit goes over the byte cap.
    /// </summary>
    private string _previousMessage;

    #endregion

    #region Properties

    /// <summary>
    /// Looked up on every access by the player's world id, so it reflects data that arrives after
    /// the dialog opens; it is null when nothing is stored.
    /// </summary>
    protected DB.HallOfKingData CurrentHallOfKingData
    {
        get
        {
            return DB.DBManager.inst.DB_HallOfKing.Get(PlayerData.inst.userData.world_id);
        }
    }

    #endregion

    /* API ----------------------------------------------------------------- */

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        // Hides the template so that only its clones appear in the table.
        _kingSkillItemTemplate.gameObject.SetActive(false);

        ClearAll();
        RequestManager.inst.SendRequest("king:loadHallOfKingData",null, OnSendRequestCallback);

        MessageHub.inst.GetPortByAction("king:castKingSkill").AddEvent(OnUseSkillCallback);
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);

        MessageHub.inst.GetPortByAction("king:castKingSkill").RemoveEvent(OnUseSkillCallback);
    }


    /* events -------------------------------------------------------------- */

    protected void OnUseSkillCallback(object data)
    {
        UpdateAll();
    }

    /* mics ---------------------------------------------------------------- */

    protected void ClearAll()
    {
        _textureKingdomFlag.gameObject.SetActive(false);
        _labelKingdomName.text = string.Empty;
        _labelKingName.text = string.Empty;
        _inputMessage.value = string.Empty;
        // Blocks focusing the input until UpdateAll knows whether the player is the king.
        _inputMessage.GetComponent<BoxCollider>().enabled = false;
        _labelKingdomSilver.text = string.Empty;
    }

    protected void OnSendRequestCallback(bool result, object data)
    {
        if (result)
        {
            UpdateAll();
        }
        else
        {
            D.error("PortType.KING_LOAD_HALL_OF_KING_DATA failed");
        }
    }

    protected void UpdateAll()
    {
        // Raised before the checks below, so the skill list is rebuilt even when wonder or hall
        // data is missing.
        _listDirty = true;

        DB.WonderData wonder = DB.DBManager.inst.DB_Wonder.Get(PlayerData.inst.userData.world_id);
        if (wonder == null)
        {
            D.error("can not find wonder data.");
            return;
        }

        DB.HallOfKingData hallData = CurrentHallOfKingData;
        if (hallData == null)
        {
            D.error("can not find hall of king data");
            return;
        }

        DB.UserData king_alliance = DB.DBManager.inst.DB_User.Get(wonder.KING_UID);

        // A FLAG of zero leaves the flag hidden, as ClearAll set it.
        if (wonder.FLAG != 0)
        {
            _textureKingdomFlag.gameObject.SetActive(true);
            _textureKingdomFlag.spriteName = wonder.FlagIconPath;
        }
        _labelKingdomName.text = wonder.LabelName;
        _labelKingName.text = king_alliance != null ? king_alliance.userName_Alliance_Name : string.Empty;
        _inputMessage.value = hallData.KingMessage;
        _labelKingdomSilver.text = I2.Loc.ScriptLocalization.Get("throne_kings_chamber_currency", true) + hallData.KingdomCoin;
        // Starts disabled; OnTextChanged enables it once the edited text differs from the stored
        // message.
        _buttonModifyMessage.isEnabled = false;

        _buttonModifyMessage.gameObject.SetActive(PlayerData.inst.uid == wonder.KING_UID);
        _inputMessage.GetComponent<BoxCollider>().enabled = (PlayerData.inst.uid == wonder.KING_UID);
    }

    public void Update()
    {
        if (_listDirty)
        {
            _listDirty = false;

            UpdateSkillList();
        }
    }

    public void UpdateSkillList()
    {
        DestoryAllKingSkillItem();

        List<KingSkillInfo> allSkillInfo = ConfigManager.inst.DB_KingSkill.GetAll();
        foreach (KingSkillInfo info in allSkillInfo)
        {
            KingSkillItem item = CreateKingSkillItem();
            item.SetSkillData(info);
        }

        _table.repositionNow = true;
        _table.Reposition();

        // Unrestricted movement is used around ResetPosition, then momentum is zeroed before
        // vertical movement is restored, so the rebuilt list starts at its top without leftover
        // scrolling.
        _scrollView.movement = UIScrollView.Movement.Unrestricted;
        _scrollView.ResetPosition();
        _scrollView.currentMomentum = Vector3.zero;
        _scrollView.movement = UIScrollView.Movement.Vertical;
    }



    /* misc ---------------------------------------------------------------- */

    protected void DestoryAllKingSkillItem()
    {
        foreach (KingSkillItem item in _allKingSkillItem)
        {
            // DestroyImmediate removes the old items right away, so the Reposition in
            // UpdateSkillList lays out only the new ones.
            Object.DestroyImmediate(item.gameObject);
        }
        _allKingSkillItem.Clear();
    }

    protected KingSkillItem CreateKingSkillItem()
    {
        GameObject skillItem = GameObject.Instantiate(_kingSkillItemTemplate.gameObject) as GameObject;
        skillItem.SetActive(true);
        skillItem.transform.SetParent(_table.transform);
        skillItem.transform.localScale = Vector3.one;

        KingSkillItem script = skillItem.GetComponent<KingSkillItem>();
        _allKingSkillItem.Add(script);

        return script;
    }

    /* api ----------------------------------------------------------------- */


    public void OnButtonModifyMessageClicked()
    {
        string content = IllegalWordsUtils.Filter(_inputMessage.value);
        // Setting an empty value first means the next assignment always changes the input, even
        // when filtering left the text the same. The filtered text is what gets posted.
        _inputMessage.value = string.Empty;
        _inputMessage.value = content;

        Hashtable postData = new Hashtable();
        postData.Add("msg", _inputMessage.value);
        RequestManager.inst.SendRequest("king:setHallOfKingMessage", postData, OnRequestModifyMessageCallback);
    }

    /// <summary>
    /// On success, OnTextChanged runs again and compares the input with the stored message to
    /// decide whether the button stays enabled.
    /// </summary>
    protected void OnRequestModifyMessageCallback(bool result, object data)
    {
        if (result)
        {
            OnTextChanged();
        }
    }

    public void OnButtonShowHistoryClicked()
    {
        UIManager.inst.OpenPopup("HallOfKing/KingSkillHistoryPopup", null);
    }

    /// <summary>
    /// Turns square brackets into full-width brackets and drops newlines, then measures the UTF-8
    /// size. Text over 300 bytes is replaced by the previous accepted text; otherwise it becomes
    /// the new accepted text. For example, 120 CJK characters take 360 bytes and are reverted,
    /// while 100 take 300 and pass. Sending is enabled only when hall data exists and the text
    /// differs from the stored message.
    /// </summary>
    public void OnTextChanged()
    {
        string msg = _inputMessage.value;
        msg = msg.Replace("[", "【");
        msg = msg.Replace("]", "】");
        msg = msg.Replace("\n", string.Empty);

        byte[] msgBytes = Encoding.UTF8.GetBytes(msg);

        if (msgBytes.Length > 300)
        {
            msg = _previousMessage;
        }
        _previousMessage = msg;

        _inputMessage.value = msg;

        int length = Encoding.UTF8.GetBytes(msg).Length;

        bool enable = true;
        enable = enable && (CurrentHallOfKingData != null && _inputMessage.value != CurrentHallOfKingData.KingMessage);
        enable = enable && (length >= 0 && length <= 300);
        _buttonModifyMessage.isEnabled = enable;
    }

    public void OnGotoAvalonClicked()
    {
        // Closes this dialog, then jumps to the fixed tile in the player's own world.
        UIManager.inst.CloseDlg(null);

        // to avlon X=640,y=1274
        LPTile tile = new LPTile();
        tile.k = PlayerData.inst.userData.world_id;
        tile.x = 640;
        tile.y = 1274;
        LinkerHub.Instance.LHGotoTile(tile);
    }
}
