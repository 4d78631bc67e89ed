/*
 * Shows one owned hero as a scaled-down hero item plus name, title and score labels. SetData loads
 * the item prefab, clones it as a child of this object at 0.6 scale in x and y, and fills it with
 * the card with its level label on. It then fills the labels from config and from the card's
 * score.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;

public class ParliamentHeroItemExt : MonoBehaviour
{
    private ParliamentHeroItem normalInfo;
    [SerializeField]
    private UILabel labelTitle;
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private UILabel labelScore;

    private GameObject _HeroBookItemTemplate;

	public void SetData(LegendCardData legendCardData)
	{
        if (legendCardData == null)
        {
            D.error("ParliamentHeroCard::SetData(ParliamentHeroInfo:null)");
            return;
        }
        _HeroBookItemTemplate = AssetManager.Instance.HandyLoad("Prefab/UI/Common/ParliamentHeroItem") as GameObject;
        normalInfo = CreateHeroBookItem();
        normalInfo.ShowlabelLevel(true);
        normalInfo.SetData(legendCardData);
        // Expects a config row for the card's LegendId, since Name is read from the result.
        ParliamentHeroInfo heroInfo = ConfigManager.inst.DB_ParliamentHero.Get(legendCardData.LegendId);
        labelName.text = heroInfo.Name;
        labelTitle.text = HeroCardUtils.GetHeroTitle(legendCardData.LegendId);
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("0", legendCardData.Score.ToString());
        labelScore.text = ScriptLocalization.GetWithPara("hero_score_level_num", para, true);
    }

    protected ParliamentHeroItem CreateHeroBookItem()
    {
        GameObject newParliamentHeroItem = Instantiate(_HeroBookItemTemplate) as GameObject;
        newParliamentHeroItem.transform.SetParent(transform);
        newParliamentHeroItem.transform.localPosition = Vector3.zero;
        Vector3 scale = Vector3.one;
        // Z stays at 1, so only the visible size shrinks.
        scale.x = scale.y = 0.6f;
        newParliamentHeroItem.transform.localScale = scale;
        ParliamentHeroItem heroBookItem = newParliamentHeroItem.GetComponent<ParliamentHeroItem>();
        return heroBookItem;
    }
}
