/*
 * Displays one legend and its skills. SeedData hides the icon when the legend id is 0. Otherwise
 * it looks up the legend in config, sets the icon, level and name, and clones skillTemplate once
 * for each skill found in config. Each clone is shifted right by its list index times skillGap.
 * Clones stay in the pool until Reset releases their textures and destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class HeroInformation : MonoBehaviour {
    public GameObject heroicon;
    public UITexture icon;
    public GameObject skillTemplate;
    public UILabel heroname;

    public class Data
    {
        public long Legend;
        public int level;
        public List<long> Skills;
    }

    public float skillGap = 200f;

    //pool
    private List<GameObject> pool = new List<GameObject>();

    public void SeedData(Data d)
    {
        if (d.Legend == 0)
        {
            heroicon.SetActive(false);
            return;
        }
        else
        {
            heroicon.SetActive(true);
        }

        // If the lookup returns null, the name and icon are left as they were and no skill clones
        // are made.
        LegendInfo leg = ConfigManager.inst.DB_Legend.GetLegendInfo((int)d.Legend);

        if (leg != null)
        {
            BuilderFactory.Instance.HandyBuild(icon, leg.Icon);
            heroicon.GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("id_lv", true) + d.level;

            //name
            heroname.text = leg.Loc_Name;
        }

        // The offset uses the list index, so a skipped skill leaves a gap. With skillGap 200, the
        // third skill sits 400 right of the template.
        for (int i = 0; i < d.Skills.Count; i++)
        {
            LegendSkillInfo skill = ConfigManager.inst.DB_LegendSkill.GetSkillInfo((int)d.Skills[i]);

            // A skill id the config does not know is skipped.
            if (leg != null && skill != null)
            {
                GameObject sk = Utils.DuplicateGOB(skillTemplate);
                Vector3 pos = sk.transform.localPosition;
                pos.x += i * skillGap;
                sk.transform.localPosition = pos;
                sk.SetActive(true);
                pool.Add(sk);

                BuilderFactory.Instance.HandyBuild(sk.GetComponentInChildren<UITexture>(), skill.Image);

                sk.GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("id_lv", true) + skill.Level;
            }
        }
    }

    /// <summary>
    /// Call this before seeding again. SeedData only adds clones, so old ones would otherwise
    /// remain.
    /// </summary>
    public void Reset()
    {
        BuilderFactory.Instance.Release(icon);

        for (int i = 0; i < pool.Count; i++)
        {
            BuilderFactory.Instance.Release(pool[i].GetComponentInChildren<UITexture>());
            pool[i].transform.parent = null;
            Destroy(pool[i]);
        }
        pool.Clear();
    }
}
