/*
 * Lists the king skill cast log in a popup. OnOpen hides the row template and requests the log. On
 * success, the reply's ArrayList is stored, rows are rebuilt from it, and a dirty flag makes
 * LateUpdate lay the table out once more. Each usable record becomes one row: its UTC time, then a
 * localized sentence chosen by the skill's type and filled with the record's params. The close
 * button closes the popup by its ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class KingSkillHistoryPopup : Popup
{
    [SerializeField]
    private UITable _table = null;

    [SerializeField]
    private UIScrollView _scrollView = null;

    [SerializeField]
    private KingSkillHistoryItem _kingSkillHistoryItemTemplate = null;

    [SerializeField]
    private GameObject _rootTagNoRecord = null;

    private List<KingSkillHistoryItem> _allKingSkillHistoryItem = new List<KingSkillHistoryItem>();
    /// <summary>
    /// Raw server reply. Each entry is read as a Hashtable with time, skill_id and params keys, and
    /// an entry that is not a list becomes null here.
    /// </summary>
    private ArrayList _allRecords;
    /// <summary>
    /// Raised after a rebuild so that LateUpdate repositions the table once more. A failed request
    /// leaves it unset.
    /// </summary>
    private bool _dirty;

    /* API ----------------------------------------------------------------- */

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        _kingSkillHistoryItemTemplate.gameObject.SetActive(false);

        RequestManager.inst.SendRequest("king:loadKingSkillLog", null, OnRequestCallback);

    }

    /* events -------------------------------------------------------------- */
    protected void OnRequestCallback(bool result, object data)
    {
        if (result)
        {
            _allRecords = data as ArrayList;
            UpdateList();
            _dirty = true;
        }
    }

    /* asset management ---------------------------------------------------- */
    protected void LateUpdate()
    {
        if (_dirty)
        {
            _dirty = false;

            _table.repositionNow = true;
            _table.Reposition();
        }
    }

    protected void UpdateList()
    {
        DestoryAllKingSkillHistoryItem();

        if (_allRecords != null)
        {
            for (int i = 0; i < _allRecords.Count; ++i) 
            {
                // Entries that are not Hashtables, and records whose skill id has no config,
                // produce no row. A value that fails to parse leaves time or skillId at 0.
                Hashtable data = _allRecords[i] as Hashtable;

                if (data != null)
                {
                    long time = 0;
                    int skillId = 0;
                    long.TryParse(data["time"].ToString(), out time);
                    int.TryParse(data["skill_id"].ToString(), out skillId);
                    KingSkillInfo skillInfo = ConfigManager.inst.DB_KingSkill.GetById(skillId);

                    if (skillInfo != null)
                    {
                        ArrayList values = data["params"] as ArrayList;
                        // Params are keyed by position, so a params list of [12, 3] becomes
                        // {"0":"12","1":"3"} for the localized text to refer to.
                        Dictionary<string, string> param = new Dictionary<string, string>();

                        if (values != null)
                        {
                            for (int j = 0; j < values.Count; j++)
                            {
                                param.Add(j.ToString(), values[j].ToString());
                            }
                        }

                        // A skill type not listed below keeps this empty key.
                        string handle = string.Empty;
                        switch (skillInfo.SkillType)
                        {
                            case "get_gold":
                                handle = "throne_king_skill_1_history_description";
                                break;
                            case "after_war_training":
                                handle = "throne_king_skill_2_history_description";
                                break;
                            case "find_target":
                                handle = "throne_king_skill_5_history_description";
                                break;
                            case "force_teleport":
                                handle = "throne_king_skill_3_history_description";
                                break;
                            case "send_troop_forbidden":
                                handle = "throne_king_skill_4_history_description";
                                break;
                            default:
                                break;
                        }
                        // The row text is the UTC time, a line break, then the filled sentence.
                        string detail = Utils.FormatTimeToUTC(time) + "\r\n" + I2.Loc.ScriptLocalization.GetWithPara(handle, param, true);

                        KingSkillHistoryItem item = CreateKingSkillHistoryItem();
                        item.SetDetail(detail);

                    }
                }
            }
        }

        // The marker is shown when the reply held no records or was not a list.
        _rootTagNoRecord.gameObject.SetActive(_allRecords == null || _allRecords.Count <= 0);

        _table.repositionNow = true;
        _table.Reposition();

        _scrollView.movement = UIScrollView.Movement.Unrestricted;
        _scrollView.ResetPosition();
        _scrollView.currentMomentum = Vector3.zero;
        _scrollView.movement = UIScrollView.Movement.Vertical;
    }

    protected void DestoryAllKingSkillHistoryItem()
    {
        foreach (KingSkillHistoryItem item in _allKingSkillHistoryItem)
        {
            // DestroyImmediate removes the old rows at once, so the Reposition in UpdateList lays
            // out only the new ones.
            Object.DestroyImmediate(item.gameObject);
        }
        _allKingSkillHistoryItem.Clear();
    }

    protected KingSkillHistoryItem CreateKingSkillHistoryItem()
    {
        GameObject skillItem = GameObject.Instantiate(_kingSkillHistoryItemTemplate.gameObject) as GameObject;
        skillItem.SetActive(true);
        skillItem.transform.SetParent(_table.transform);
        skillItem.transform.localScale = Vector3.one;

        KingSkillHistoryItem script = skillItem.GetComponent<KingSkillHistoryItem>();
        _allKingSkillHistoryItem.Add(script);

        return script;
    }

    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
