/*
 * Shows one soldier type's battle results and icon in a set of labels, filled from a plain data
 * object.
 */
using UnityEngine;

public class SoldierInfo : MonoBehaviour {
	public UILabel name;
    public UILabel level;
    public UITexture icon;
    public UILabel killed;
    public UILabel wounded;
    public UILabel survived;
    public UILabel kill;
	
	public void SeedData(Data d)
    {
        name.text = d.name;
        level.text = d.level;
        // The dead field feeds the killed label, while kill is a separate count shown in the kill
        // label.
        killed.text = d.dead.ToString();
        wounded.text = d.wounded.ToString();
        survived.text = d.survived.ToString();
        kill.text = d.kill.ToString();
        BuilderFactory.Instance.HandyBuild(icon, d.icon, null);
    }

    public class Data {
        public string name;
        public string icon;
        public string level;
        public long survived = 0;
        public long wounded = 0;
        public long dead = 0;
        public long kill = 0;
        public int priority;
    }
}
