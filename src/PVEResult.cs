/*
 * Holds inspector references for a PvE result panel: title, XP, survivor and kill labels, a label
 * and slider for each lost troop kind, and parallel reward sprite and label arrays. It has no
 * logic of its own.
 */
using UnityEngine;

public class PVEResult : MonoBehaviour
{
    public enum TroopType
    {
        infantry = 0,
        ranged,
        cavalry,
        mage,
        siege,
        /// <summary>
        /// Follows the five troop kinds, so it equals 5.
        /// </summary>
        count,
    }

    public UILabel titleLabel;
    public UILabel xpEarned;
    public UILabel troopsSurvived;
    public UILabel enemyKilled;
    public UILabel lostInfantryLabel;
    public UISlider lostInfantrySlider;
    public UILabel lostCavalryLabel;
    public UISlider lostCavalrySlider;
    public UILabel lostRangedLabel;
    public UISlider lostRangedSlider;
    public UILabel lostArtilleryCloseLabel;
    public UISlider lostArtilleryCloseSlider;
    public UILabel lostArtilleryDistanceLabel;
    public UISlider lostArtilleryDistanceSlider;
    public UISprite[] rewardObject;
    public UILabel[] rewardLabel;
}
