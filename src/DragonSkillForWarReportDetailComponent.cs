/*
 * Runs the base war-report Init, then re-activates the object, which the base hides when data is
 * missing. With no data it shows the no-dragon label in place of the dragon and skills.
 */
using UnityEngine;
using UI;

public class DragonSkillForWarReportDetailComponent : DragonSkillForWarReportComponent
{
    public UILabel noDragon;
    
    public override void Init()
    {
        base.Init();

        this.gameObject.SetActive(true);
        DragonSkillForWarReportComponentData d = this.data as DragonSkillForWarReportComponentData;
		if (d == null)
		{//no dragon
			this.dragon.gameObject.SetActive(false);
			skillList.gameObject.SetActive(false);
			noDragon.gameObject.SetActive(true);
		}
		else
		{
			noDragon.gameObject.SetActive(false);
		}
    }
}
