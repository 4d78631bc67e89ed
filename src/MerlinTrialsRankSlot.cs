/*
 * Draws one leaderboard row from a RankData: the portrait, the name with an optional alliance tag,
 * the two counts and the rank. Ranks 1 to 3 get a tinted background and a rank icon texture in
 * place of the rank number; every other rank shows the number label. Redrawing happens only
 * through SetData, so the row changes only when the dialog hands it new data.
 */
using UnityEngine;

public class MerlinTrialsRankSlot : MonoBehaviour
{
    const string PREFIX_RANK_ICON = "icon_no";

    [SerializeField] UITexture _playerIcon;
    [SerializeField] UILabel _labelPlayerName;
    [SerializeField] UILabel _labelCompleteNumber;
    [SerializeField] UILabel _labelLostNumber;
    [SerializeField] UISprite _spriteBkgFrame;
    [SerializeField] UILabel _labelRank;
    [SerializeField] UITexture _textureRank;

    /// <summary>
    /// Background tints for the first three ranks, given as 0–255 RGB values scaled to Unity's 0–1
    /// range.
    /// </summary>
    Color RANK_FIRST_COLOR = new Color(64 / 255f, 54 / 255f, 22 / 255f);
    Color RANK_SECOND_COLOR = new Color(68 / 255f, 68 / 255f, 68 / 255f);
    Color RANK_THIRD_COLOR = new Color(64 / 255f, 59 / 255f, 51 / 255f);

    MerlinTrialsPayload.RankData _rankData;

    public void SetData(MerlinTrialsPayload.RankData rankData)
    {
        _rankData = rankData;
        UpdateUI();
    }

    void UpdateUI()
    {
        if (_rankData == null) return;

        // The portrait texture path is a fixed prefix plus the row's portrait value; the icon
        // value is passed to the custom icon loader along with it.
        CustomIconLoader.Instance.requestCustomIcon(_playerIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + _rankData.portrait, _rankData.icon);

        if (string.IsNullOrEmpty(_rankData.allianceTag))
        {
            _labelPlayerName.text = _rankData.name;
        }
        else
        {
            // A tagged player shows as "(TAG)Name"; an empty or null tag shows the name alone.
            _labelPlayerName.text = string.Format("({0}){1}", _rankData.allianceTag, _rankData.name);
        }
        
        _labelCompleteNumber.text = Utils.FormatThousands(_rankData.number.ToString());
        _labelLostNumber.text = Utils.FormatThousands(_rankData.lostedNumber.ToString());
        _labelRank.text = _rankData.rank.ToString();

        // Rank 2, for example, uses the second tint and loads "Texture/LeaderboardIcons/icon_no2",
        // and the number label is hidden.
        if (_rankData.rank >= 1 && _rankData.rank <= 3)
        {
            NGUITools.SetActive(_textureRank.gameObject, true);
            NGUITools.SetActive(_labelRank.gameObject, false);

            switch (_rankData.rank)
            {
                case 1:
                    {
                        _spriteBkgFrame.color = RANK_FIRST_COLOR;
                    }
                    break;
                case 2:
                    {
                        _spriteBkgFrame.color = RANK_SECOND_COLOR;
                    }
                    break;
                case 3:
                    {
                        _spriteBkgFrame.color = RANK_THIRD_COLOR;
                    }
                    break;
            }
            BuilderFactory.Instance.HandyBuild(_textureRank, "Texture/LeaderboardIcons/" + PREFIX_RANK_ICON + _rankData.rank, null, true, true);
        }
        else
        {
            NGUITools.SetActive(_textureRank.gameObject, false);
            NGUITools.SetActive(_labelRank.gameObject, true);
        }
    }
}
