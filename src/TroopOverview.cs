/*
 * Copies the five battle counters of Data into their labels as plain numbers with no formatting;
 * the dead count goes to the label named killed, and kill has a label of its own.
 */
using UnityEngine;

public class TroopOverview : MonoBehaviour {

    public class Data
    {
        public long kill = 0;
        public long dragonAoeKill = 0;
        public long survived = 0;
        public long wounded = 0;
        public long dead = 0;
    }
    public UILabel kill = null;
    public UILabel dragonAoeKill = null;
    public UILabel killed = null;
    public UILabel wounded = null;
    public UILabel survived = null;

    public void SeedData(Data d)
    {
        kill.text = d.kill.ToString();
        killed.text = d.dead.ToString();
        wounded.text = d.wounded.ToString();
        survived.text = d.survived.ToString();
        dragonAoeKill.text = d.dragonAoeKill.ToString();
    }
}
