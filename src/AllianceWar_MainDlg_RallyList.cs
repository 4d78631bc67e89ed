/*
 * Draws one side of a rally as a row of up to six portrait slots, plus the target name, the member
 * count and a marker for extra members. Callers fill the static param and pass it to Setup. Setup
 * puts the owner or a boss icon in the first slot and owner, attacker or defender portraits in the
 * following member slots. It then shows open, hidden or overflow slots depending on the count and
 * canJoin. BuildPortrait turns a portrait index or one of two negative sentinels into a texture,
 * OnDisable releases all slots, and Reset binds the child widgets.
 */
using UnityEngine;

public class AllianceWar_MainDlg_RallyList : MonoBehaviour
{
    #region Classes
    /// <summary>
    /// Input for Setup. The static param below is one instance reused across rows, so any field a
    /// caller does not set keeps the previous row's value.
    /// </summary>
    public class Params
    {
        public enum RallyListType
        {
            MEMBER,
            BOSS,
            FORTRESS,
            FALLEN_KNIGHT
        }

        public RallyListType rallyType;
        /// <summary>
        /// Asset path built into the first slot when rallyType is BOSS.
        /// </summary>
        public string bossIcon = string.Empty;
        public bool isAttack;
        public bool canJoin;
        public string ownerName;
        public int ownerPortrait;
        public string ownerCustomIconUrl;
        public int memberCount;

        /// <summary>Clears the owner's portrait, name and custom icon before the next row fills them.</summary>
        public void ResetOwner()
        {
            ownerPortrait = 0;
            ownerName = string.Empty;
            ownerCustomIconUrl = string.Empty;
        }
    }

    [System.Serializable]
    protected class Panel
    {
        /// <summary>
        /// Number of portrait slots; Reset builds the portrait array with this many.
        /// </summary>
        public const int PORTRAIT_COUNT = 6;
        public UILabel targetName;
        public UILabel totalCount;
        public Transform colon;
        public UITexture[] portraits;
    }
    #endregion

    /// <summary>
    /// Negative sentinels passed to BuildPortrait in place of a portrait number. They select the
    /// generic attacker icon (-1) or defender icon (-2).
    /// </summary>
    public const int RALLY_LIST_ATTACKER_PORTRAIT_INDEX = -1;
    public const int RALLY_LIST_DEFENDER_PORTRAIT_INDEX = -2;

    [SerializeField]
    private Panel panel;
    
    #region Public API
    /// <summary>
    /// Shared by all rows: a caller sets its fields and then calls Setup. BuildPortrait also reads
    /// the custom icon URL from here.
    /// </summary>
    public static Params param = new Params();
    /// <summary>
    /// Slot 0 gets the owner portrait when there is at least one member, or the boss icon for BOSS
    /// whatever the count. Slots 1 to memberCount-1, capped at the array length, get the owner
    /// portrait for FALLEN_KNIGHT and the attacker or defender icon otherwise. For example,
    /// memberCount 3 with canJoin true on an attacking MEMBER list puts the owner in slot 0 and
    /// attacker icons in slots 1–2, shows slots 3–5 empty as join slots, and hides the marker.
    /// </summary>
    public void Setup(Params param)
    {
        panel.targetName.text = param.ownerName;
        panel.totalCount.text = param.memberCount.ToString();

        if (param.memberCount > 0 && param.rallyType != Params.RallyListType.BOSS)
        {
            panel.portraits[0].gameObject.SetActive(true);
            BuildPortrait(panel.portraits[0], param.ownerPortrait);
        }

        if (param.rallyType == Params.RallyListType.BOSS)
        {
            panel.portraits[0].gameObject.SetActive(true);
            BuilderFactory.Instance.HandyBuild(panel.portraits[0], param.bossIcon, null, true, false, string.Empty);
        }
        else if (param.rallyType == Params.RallyListType.FALLEN_KNIGHT)
        {
            for (int i = 1; i < param.memberCount && i < panel.portraits.Length; i ++ )
            {
                panel.portraits[i].gameObject.SetActive(true);
                BuildPortrait(panel.portraits[i], param.ownerPortrait);
            }
        }
        else
        {
            for (int i = 1; i < param.memberCount && i < panel.portraits.Length; i ++ )
            {
                panel.portraits[i].gameObject.SetActive(true);
                BuildPortrait(panel.portraits[i], param.isAttack ? RALLY_LIST_ATTACKER_PORTRAIT_INDEX : RALLY_LIST_DEFENDER_PORTRAIT_INDEX);
                
            }
        }
        // With fewer members than slots, the remaining slots become empty join slots when joining
        // is allowed, or are hidden otherwise; the overflow marker is hidden in both cases.
        if (param.memberCount < Panel.PORTRAIT_COUNT)
        {
            if (param.canJoin)
            {
                for (int i = param.memberCount; i < panel.portraits.Length; i++)
                {
                    panel.portraits[i].gameObject.SetActive(true);
                    panel.portraits[i].mainTexture = null;
                }
            }
            else
            {
                for (int i = param.memberCount; i < panel.portraits.Length; i++)
                {
                    panel.portraits[i].gameObject.SetActive(false);
                }
            }
            panel.colon.gameObject.SetActive(false);
        }
        else if (param.memberCount == Panel.PORTRAIT_COUNT)
        {
            // With exactly six members, slot 5 was filled by the loop above. With canJoin it is
            // blanked again and the marker is shown; otherwise it keeps the member and the marker
            // stays hidden.
            panel.portraits[Panel.PORTRAIT_COUNT - 1].gameObject.SetActive(true);
            if (param.canJoin)
            {
                panel.portraits[Panel.PORTRAIT_COUNT - 1].mainTexture = null;
                panel.colon.gameObject.SetActive(true);
            }
            else
            {
                panel.colon.gameObject.SetActive(false);
            }
        }
        else
        {
            // With more than six members, all slots are filled and the marker signals the members
            // not shown.
            panel.colon.gameObject.SetActive(true);
        }
    }
    #endregion

    #region Implemenations
    /// <summary>
    /// The two sentinels pick fixed attacker or defender textures. Any other value becomes a
    /// portrait path, so 7 gives player_portrait_icon_7, which is loaded through the custom icon
    /// loader together with param.ownerCustomIconUrl.
    /// </summary>
    private void BuildPortrait(UIWidget widget, int iconIndex)
    {
        if (iconIndex == RALLY_LIST_DEFENDER_PORTRAIT_INDEX)
        {
            BuilderFactory.Instance.HandyBuild(widget, "Texture/Hero/Portrait_Icon/player_portrait_icon_defender", null, true, false, string.Empty);
        }
        else if (iconIndex == RALLY_LIST_ATTACKER_PORTRAIT_INDEX)
        {
            BuilderFactory.Instance.HandyBuild(widget, "Texture/Hero/Portrait_Icon/player_portrait_icon_attacker", null, true, false, string.Empty);
        }
        else
        {
            CustomIconLoader.Instance.requestCustomIcon(widget as UITexture, string.Format("Texture/Hero/Portrait_Icon/player_portrait_icon_{0}", iconIndex), param.ownerCustomIconUrl);
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// Releases whatever BuilderFactory built into each slot when the row is disabled.
    /// </summary>
    public void OnDisable()
    {
        for (int i = 0; i < panel.portraits.Length; i ++ )
        {
            BuilderFactory.Instance.Release(panel.portraits[i]);
        }
    }

    /// <summary>
    /// Editor Reset: binds the labels and the marker by child path and builds a fresh six-slot
    /// array from Portrait_0 to Portrait_5, clearing each texture.
    /// </summary>
    public void Reset()
    {
        GameObject go = transform.Find("Name").gameObject;
        panel.targetName = go.GetComponent<UILabel>();

        go = transform.Find("MemberIcon/MemberCount").gameObject;
        panel.totalCount = go.GetComponent<UILabel>();

        go = transform.Find("MoreMember").gameObject;
        panel.colon = go.GetComponent<Transform>();

        panel.portraits = new UITexture[Panel.PORTRAIT_COUNT];
        for (int i = 0; i < Panel.PORTRAIT_COUNT; i++)
        {
            go = transform.Find("Portrait_" + i).gameObject;
            panel.portraits[i] = go.GetComponent<UITexture>();
            panel.portraits[i].mainTexture = null;
        }
    }
    #endregion
}
