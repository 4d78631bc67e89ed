/*
 * One leaderboard row. It shows the rank icon, the player portrait, the name (prefixed by the
 * acronym in parentheses when there is one) and the number of floors explored. SetData stores the
 * values and redraws the row at once.
 */
using System;
using UnityEngine;

public class DungeonRankItemRenderer : MonoBehaviour
{
    public UITexture rankTexture;
    public UITexture playerTexture;
    public UILabel playerName;
    public UILabel playerDungeonLevel;
    public UISprite[] rankFrames;
    public UISprite dividingLine;

    private string _name;
    private string _acronym;
    private string _portrait;
    private string _icon;
    private int _level;
    private int _ranking;

    public void SetData(string name, string acronym, string portrait, string icon, int level, int ranking)
    {
        _name = name;
        _acronym = acronym;
        _portrait = portrait;
        _icon = icon;
        _level = level;
        _ranking = ranking;

        UpdateUI();
    }

    private void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(rankTexture, "Texture/LeaderboardIcons/icon_no" + _ranking);
        // An empty portrait id falls back to "0" in the texture path.
        string portrait = (String.IsNullOrEmpty(_portrait)) ? "0" : _portrait;
        string path = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + portrait;
        CustomIconLoader.Instance.requestCustomIcon(playerTexture, path, _icon, false);
        
        // With an acronym the name reads "(ABC)Name". Without one, the format drops the
        // parentheses and the empty acronym adds nothing.
        playerName.text = string.Format(string.IsNullOrEmpty(_acronym) ? "{0}{1}" : "({0}){1}", _acronym, _name);
        playerDungeonLevel.text = Utils.XLAT("dragon_knight_floors_explored") + Utils.FormatThousands(_level.ToString());
        
        // Ranking is 1-based and selects the frame at ranking - 1, so it must be between 1 and
        // rankFrames.Length. The dividing line is hidden on the row whose rank equals that length.
        NGUITools.SetActive(rankFrames[_ranking - 1].gameObject, true);
        NGUITools.SetActive(dividingLine.gameObject, _ranking == rankFrames.Length ? false : true);
    }
}
