/*
 * Shows one named type with a localized label (key name + "_name") and its count, and hides the
 * count label when the count is zero.
 */
using UnityEngine;

public class TypeInfo : MonoBehaviour {

    public class Data
    {
        public string name = null;
        public long count = 0;
    }
    public UILabel name;
    public UILabel count;

    public void SeedData(Data d)
    {
        name.text = I2.Loc.ScriptLocalization.Get(d.name  +  "_name");
        if (d.count == 0)
        {
            count.gameObject.SetActive(false);
        }
        else
        {
            count.gameObject.SetActive(true);
            count.text = d.count.ToString();
        }
    }
    
}
