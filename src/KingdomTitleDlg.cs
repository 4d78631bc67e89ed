/*
 * Shows every configured kingdom title as a button row. Rows are sorted by the config's sort field
 * and labelled with the holder when the title is nominated. Rows are rebuilt from nothing on each
 * show and after an appointment, and _rows tracks them so ClearRows can destroy them. A click
 * sends an appointment request when the dialog holds a player to name and the title is not the
 * king's; otherwise it opens the title's info popup. After a successful appointment the title data
 * is fetched again from the server and the rows are redrawn.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The titles of a kingdom and who holds them. The king names a player to a title
/// ("wonder:appointTitle"); otherwise a title shows what it gives.
/// </summary>
public class KingdomTitleDlg : Dialog
{
    public const string TITLE_INFO_POPUP = "Wonder/KingdomTitleInfoPopup";

    public class Parameter : Dialog.DialogParameter
    {
        public int kingdomId;
        /// <summary>
        /// The player the king is naming to a title; 0 when no one is.
        /// </summary>
        public long needNominateUserId;
    }

    public UIGrid titleGrid;
    /// <summary>
    /// A title row: a button whose label shows the title and its holder.
    /// </summary>
    public GameObject titleTemplate;

    /// <summary>
    /// Kept across shows: an OnShow without a Parameter reuses the last one, which is null if none
    /// was ever given.
    /// </summary>
    private Parameter _param;
    private readonly List<GameObject> _rows = new List<GameObject>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null)
            _param = param;
        Refresh();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearRows();
    }

    private void Refresh()
    {
        ClearRows();
        // Sorting a new list leaves the config's own list in its order.
        List<WonderTitleInfo> titles = new List<WonderTitleInfo>(ConfigManager.inst.DB_WonderTitle.GetWonderTitleInfoList());
        // Ascending by sort, so sort values 3, 1, 2 give rows in the order 1, 2, 3; titles with
        // equal sort values have no fixed order, since List.Sort is not stable.
        titles.Sort((x, y) => x.sort.CompareTo(y.sort));
        foreach (WonderTitleInfo title in titles)
        {
            GameObject row = NGUITools.AddChild(titleGrid.gameObject, titleTemplate);
            row.SetActive(true);
            UILabel label = row.GetComponentInChildren<UILabel>();
            // The holder shows only for a nominated title with a known user, so a title named X
            // held by Y reads "X: Y" and an empty one reads just "X".
            string holder = title.IsNominated && title.NominatedUser != null ? title.NominatedUser.UserName : string.Empty;
            label.text = string.IsNullOrEmpty(holder) ? title.Name : string.Format("{0}: {1}", title.Name, holder);
            WonderTitleInfo clicked = title;
            // The lambda captures the copy made for this row, so each button reports its own
            // title.
            EventDelegate.Add(row.GetComponent<UIButton>().onClick, () => OnTitleClick(clicked));
            _rows.Add(row);
        }
        titleGrid.repositionNow = true;
    }

    private void OnTitleClick(WonderTitleInfo title)
    {
        // Appointing needs a pending player and a title other than the king's; in every other case
        // the click falls through to the info popup.
        if (_param != null && _param.needNominateUserId != 0 && title.id != ConfigWonderTitle.KING_ID)
        {
            Hashtable postData = new Hashtable();
            postData["target_world_id"] = _param.kingdomId;
            postData["title_id"] = title.internalId;
            postData["target_uid"] = _param.needNominateUserId;
            MessageHub.inst.GetPortByAction(PortType.WONDER_APPOINT_TITLE).SendRequest(postData, (ret, data) =>
            {
                if (!ret)
                    return;
                // Cleared only on success, so later clicks open info popups instead of naming the
                // same player again; after a failure the next click tries again.
                _param.needNominateUserId = 0;
                ReloadTitles();
            }, true);
            return;
        }
        // The popup is opened without the king's bonuses and without its view-info button, so it
        // cannot open this dialog on top of itself; kingdomId is 0 when the dialog has no
        // parameter.
        UIManager.inst.OpenPopup(TITLE_INFO_POPUP, new KingdomTitleInfoPopup.Parameter()
        {
            kingdomId = _param != null ? _param.kingdomId : 0,
            wonderTitleInfo = title,
            showKingBenefit = false,
            needViewInfo = false
        });
    }

    private void ReloadTitles()
    {
        Hashtable postData = new Hashtable();
        postData["target_world_id"] = _param.kingdomId;
        MessageHub.inst.GetPortByAction(PortType.WONDER_LOAD_TITLE_INFO).SendRequest(postData, (ret, data) =>
        {
            if (ret && data != null)
                ConfigManager.inst.DB_WonderTitle.UpdateWonderTitleData(data as Hashtable, true);
            // Redraws even when the reload fails, from whatever title data is already held.
            Refresh();
        }, true);
    }

    private void ClearRows()
    {
        // Destroy removes the rows at the end of the frame, and clearing the list stops a later
        // ClearRows from destroying them again.
        foreach (GameObject row in _rows)
            Destroy(row);
        _rows.Clear();
    }
}
