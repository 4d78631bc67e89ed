/*
 * One ranking row. In normal mode every row shows its rank number and alternates between two
 * backgrounds by rank parity. Otherwise ranks 1 to 3 hide the number and get their own background
 * plus a crown texture loaded from the leaderboard icon folder. Lower ranks fall back to the
 * alternating backgrounds. Clear releases the loaded texture.
 */
using UnityEngine;

public class TimeLimitActivityRankItem : MonoBehaviour
{
    const string ICON_FOLDER_PATH = "Texture/LeaderboardIcons/";
    const string FIRST_CROWN_PATH = "icon_no1"; 
    const string SECOND_CROWN_PATH = "icon_no2";
    const string THIRD_CROWN_PATH = "icon_no3";
    public UISprite[] bgs;
    public UISprite firstBg;
    public UISprite secondBg;
    public UISprite thirdBg;
    public UITexture icon;
    public UILabel rank;
    public UILabel name; 
    public UILabel worldName;

    /// <summary>
    /// Set by the container before SetData. True gives the plain alternating style.
    /// </summary>
    public bool Normal{ get; set; }

    public void Clear()
    {
        BuilderFactory.Instance.Release(icon);
    }

    private void HideAll()
    {
        NGUITools.SetActive(bgs[0].gameObject, false);
        NGUITools.SetActive(bgs[1].gameObject, false);
        NGUITools.SetActive(firstBg.gameObject, false);
        NGUITools.SetActive(secondBg.gameObject, false);
        NGUITools.SetActive(thirdBg.gameObject, false);
        NGUITools.SetActive(icon.gameObject, false);
    }

    public void SetData(ActivityRankData data)
    {
        NGUITools.SetActive(rank.gameObject, false);
        // The rank text is visible in normal mode or for ranks above 3. For example, rank 2 in
        // non-normal mode shows only the crown.
        if(Normal || data.rank>3)
            NGUITools.SetActive(rank.gameObject, true);
        worldName.text = data.WorldName;
        rank.text = data.rank.ToString();
        name.text = data.FullName;
        // Runs before the branch so every SetData call starts with all backgrounds and the crown
        // icon hidden. This matters when a row is reused with a different rank. The rank label is
        // not touched.
        HideAll();
        if (Normal)
        {
            // Even ranks show bgs[0] and odd ranks show bgs[1]. For example, rank 4 uses bgs[0]
            // and rank 5 uses bgs[1].
            NGUITools.SetActive(bgs[0].gameObject, data.rank % 2 == 0);
            NGUITools.SetActive(bgs[1].gameObject, !(data.rank % 2 == 0));
        }
        else
        {
            switch (data.rank)
            {
                case 1:
                    NGUITools.SetActive(firstBg.gameObject, true);
                    NGUITools.SetActive(icon.gameObject, true);
                    // The texture path is the folder plus the crown file name, and no callback is
                    // passed.
                    BuilderFactory.Instance.HandyBuild(icon, ICON_FOLDER_PATH + FIRST_CROWN_PATH, null);
                    break;
                case 2:
                    NGUITools.SetActive(secondBg.gameObject, true);
                    NGUITools.SetActive(icon.gameObject, true);
                    BuilderFactory.Instance.HandyBuild(icon, ICON_FOLDER_PATH + SECOND_CROWN_PATH, null);
                    break;
                case 3:
                    NGUITools.SetActive(thirdBg.gameObject, true);
                    NGUITools.SetActive(icon.gameObject, true);
                    BuilderFactory.Instance.HandyBuild(icon, ICON_FOLDER_PATH + THIRD_CROWN_PATH, null);
                    break;

                default:
                    NGUITools.SetActive(bgs[0].gameObject, data.rank % 2 == 0);
                    NGUITools.SetActive(bgs[1].gameObject, !(data.rank % 2 == 0));
                    break;
            }
        }
    }
}
