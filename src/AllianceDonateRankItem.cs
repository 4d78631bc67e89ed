/*
 * Renders one row of an alliance donation ranking and decodes that row's data from a server
 * hashtable. AllianceDonateRankItemData.Decode first reads the identity fields. It then takes its
 * donation, experience and honor values from the first period group (day, then week, then history)
 * that holds a donation key. SetData on the row component loads the portrait, formats the numbers
 * and shows at most one background, chosen by rank. Clear releases the portrait texture so a
 * pooled row can be reused.
 */
using UnityEngine;
using System.Collections;

public class AllianceDonateRankItem : MonoBehaviour {
    public UITexture playerIcon;
    public UISprite normalBg_1; 
    public UISprite normalBg_2;
    public UISprite firstBg; 
    public UISprite secondBg; 
    public UISprite thirthBg; 

    public UILabel rank; 
    public UILabel playerName; 
    public UILabel donation; 
    public UILabel contruction; 
    public UILabel honor;

    /// <summary>
    /// The rank picks the medal background. The index is the row's position and is used only to
    /// alternate the plain stripes for ranks above 3.
    /// </summary>
    public void SetData(AllianceDonateRankItemData data, int index)
    {

        // The portrait texture path is built from the Portrait number, and Icon is handed to the
        // custom icon loader along with it.
        CustomIconLoader.Instance.requestCustomIcon(playerIcon,
            string.Format("Texture/Hero/Portrait_Icon/player_portrait_icon_{0}", data.Portrait), data.Icon, false);
        playerName.text = data.Name;
        donation.text = Utils.FormatThousands(data.Donation.ToString());
        honor.text = Utils.FormatThousands(data.Honor.ToString());
        contruction.text = Utils.FormatThousands(data.Alliance_EXP.ToString());

        rank.text = data.Rank.ToString();

        // Rows are pooled and reused, so every background is hidden first. Otherwise a background
        // left from an earlier row could remain visible.
        HideBg();
        if(data.Rank > 3 )
        {
            // Even indexes show normalBg_1 and odd ones show normalBg_2, so index 4 gets
            // normalBg_1 and index 5 gets normalBg_2. A rank of 0 or below matches no branch and
            // leaves all backgrounds hidden.
            NGUITools.SetActive(normalBg_1.gameObject, index % 2 == 0);
            NGUITools.SetActive(normalBg_2.gameObject, index % 2 > 0);
        }
        else if(data.Rank == 1)
        {
            NGUITools.SetActive(firstBg.gameObject, true);
        }
        else if(data.Rank == 2)
        {
            NGUITools.SetActive(secondBg.gameObject, true);
        }
        else if(data.Rank == 3)
        {
            NGUITools.SetActive(thirthBg.gameObject, true);
        }
    }

    /// <summary>
    /// Releases the portrait texture through BuilderFactory. The popup calls this before returning
    /// the row to its pool.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(playerIcon);
    }

    void HideBg()
    {
        NGUITools.SetActive(normalBg_1.gameObject, false);
        NGUITools.SetActive(normalBg_2.gameObject, false);
        NGUITools.SetActive(firstBg.gameObject, false);
        NGUITools.SetActive(secondBg.gameObject, false);
        NGUITools.SetActive(thirthBg.gameObject, false);
    }
}

public class AllianceDonateRankItemData
{
    public long uid { get; set; }
    public string Image { get; set; }
    public string Name { get; set; }
    public long Honor { get; set; }
    public long Donation { get; set; }
    public int Portrait { get; set; }
    public long Alliance_EXP { get; set; }
    public int Rank { get; set; }
    public string Icon { get; set; }
    
    /// <summary>
    /// Hashtable keys the server uses for one ranking entry. The day, week and history keys are
    /// three alternative period groups.
    /// </summary>
    public struct Params
    {
        public const string UID = "uid";
        public const string PLAYER_NAME = "name";
        public const string RANK = "rank";
        public const string DAY_DONATION = "day_donation";
        public const string DAY_XP = "day_alliance_exp";
        public const string DAY_HONOR = "day_honor";
        public const string PORTRAIT = "portrait";
        public const string WEEK_DONATION = "week_donation";
        public const string WEEK_XP = "week_alliance_exp";
        public const string WEEK_HONOR = "week_honor";
        public const string HISTORY_DONATION = "history_donation";
        public const string HISTORY_XP = "history_alliance_exp";
        public const string HISTORY_HONOR = "history_honor";
        public const string PLAYER_ICON = "icon";
    }

    /// <summary>
    /// Anything that is not a Hashtable leaves every field unchanged. uid, rank and portrait use
    /// long.Parse or int.Parse, which throw on non-numeric text.
    /// </summary>
    public void Decode(object orgData)
    {
        var data = orgData as Hashtable;
        if (data == null)
        {
            return;
        }
        // Set only when a period group contains its donation key. That key's presence is what
        // stops decoding before a later group can overwrite the values.
        bool hasData = false;
        if (data.ContainsKey(Params.UID))
        {
            var orgUid = data[Params.UID];
            uid = long.Parse(orgUid.ToString());
        }

        if (data.ContainsKey(Params.PLAYER_NAME))
        {
            var orgName = data[Params.PLAYER_NAME];
            Name = orgName.ToString();
        }
        if (data.ContainsKey(Params.PLAYER_ICON))
        {
            var orgIcon = data[Params.PLAYER_ICON];
            this.Icon = orgIcon.ToString();
        }

        if (data.ContainsKey(Params.RANK))
        {
            var orrgRank = data[Params.RANK];
            Rank = int.Parse(orrgRank.ToString());
        }
       
        if (data.ContainsKey(Params.PORTRAIT))
        {
            var orgPortrait = data[Params.PORTRAIT];
            Portrait = int.Parse(orgPortrait.ToString());
        }
        if(data.ContainsKey(Params.DAY_DONATION))
        {
            Donation = Utils.TryParseLong(data, Params.DAY_DONATION);
            hasData = true;
        }
        if(data.ContainsKey(Params.DAY_XP))
        {
            Alliance_EXP = Utils.TryParseLong(data, Params.DAY_XP);
        }
        if(data.ContainsKey(Params.DAY_HONOR))
        {
            Honor = Utils.TryParseLong(data, Params.DAY_HONOR);
        }

        // For example, if both day_donation and week_donation are present, the day values are kept
        // and the week group is never read. A group holding only XP or honor does not stop
        // decoding, so a later group can overwrite those values.
        if(hasData)
        {
            return;
        }

        if (data.ContainsKey(Params.WEEK_DONATION))
        {
            Donation = Utils.TryParseLong(data, Params.WEEK_DONATION);
            hasData = true;
        }
        if (data.ContainsKey(Params.WEEK_XP))
        {
            Alliance_EXP =Utils.TryParseLong(data, Params.WEEK_XP);
        }
        if (data.ContainsKey(Params.WEEK_HONOR))
        {
            Honor = Utils.TryParseLong(data, Params.WEEK_HONOR);
        }

        if(hasData)
        {
            return;
        }

        // History is the last group and is applied without a stop flag. If no group is present,
        // Donation, Alliance_EXP and Honor stay at zero.
        if (data.ContainsKey(Params.HISTORY_DONATION))
        {
            Donation = Utils.TryParseLong(data, Params.HISTORY_DONATION);
        }
        if (data.ContainsKey(Params.HISTORY_XP))
        {
            Alliance_EXP = Utils.TryParseLong(data, Params.HISTORY_XP);
        }
        if (data.ContainsKey(Params.HISTORY_HONOR))
        {
            Honor = Utils.TryParseLong(data, Params.HISTORY_HONOR);
        }
    }
}
