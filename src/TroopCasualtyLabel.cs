/*
 * Fills paired attacker, defender and casualty labels and shows either the "your" or the "their"
 * container.
 */
using UnityEngine;

public class TroopCasualtyLabel : MonoBehaviour {
    public UILabel attackersOne;
    public UILabel attackersTwo;
    public UILabel defendersOne;
    public UILabel defendersTwo;
    public UILabel casualtiesOne;
    public UILabel casualtiesTwo;
    public GameObject yourContainer;
    public GameObject theirContainer;

    public void SetData(int attackCount, TroopInfo attacker, int defendCount, TroopInfo defender, int casualties, bool yourAttack)
    {
        // Troop names are localized through I2 Localization, and each text is written to both
        // labels of its pair so both containers match.
        string text = I2.Loc.ScriptLocalization.Get(attacker.m_Name, true);

        attackersTwo.text = text;
        attackersOne.text = text;

        text = I2.Loc.ScriptLocalization.Get(defender.m_Name, true);
        defendersTwo.text = text;
        defendersOne.text = text;

        text = casualties.ToString();
        casualtiesTwo.text = text;
        casualtiesOne.text = text;

        // Exactly one of the two containers is active: yourContainer when yourAttack is true,
        // theirContainer when it is false.
        yourContainer.SetActive(yourAttack);
        theirContainer.SetActive(!yourAttack);
    }
}
