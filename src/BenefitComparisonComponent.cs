using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists benefits side by side, self next to other, sorted by property priority; when one side is
/// empty only the other side's column is shown with a notice.
/// </summary>
public class BenefitComparisonComponent : ComponentRenderBase
{
    public UILabel title;
    public GameObject parent;
    public GameObject element;
    public GameObject container;
    public GameObject noneTips;

    protected List<BenefitComparisonElement> elementList;
    protected string titleId;

    public override void Init()
    {
        base.Init();
        BenefitComparisonComponentData buildingComponentData = base.data as BenefitComparisonComponentData;
        // A null payload or dictionary leaves the panel untouched, and so does an empty one, with
        // no title set.
        if (buildingComponentData == null || buildingComponentData.comparisonDataDic == null)
        {
            return;
        }
       
        Dictionary<string, BenefitComparisonElement> dict = buildingComponentData.comparisonDataDic;
        if (dict == null || dict.Count == 0)
        {
            return;
        }

        titleId = buildingComponentData.title;
        elementList = new List<BenefitComparisonElement>();
        foreach(var item in dict.Values)
        {
            elementList.Add(item);
        }
        // The sort order is ascending Priority; every ID has to exist in DB_Properties or the
        // lookup fails.
        elementList.Sort((BenefitComparisonElement x, BenefitComparisonElement y) =>
        {
            PropertyDefinition xProp = ConfigManager.inst.DB_Properties[x.ID];
            PropertyDefinition yProp = ConfigManager.inst.DB_Properties[y.ID];
            return xProp.Priority.CompareTo(yProp.Priority);
        });

        UpdateUI();
    }
    
    private void UpdateUI()
    {
        title.text = Utils.XLAT(titleId);
        // The self-empty check runs first, so when both sides are empty the self notice is the one
        // shown.
        if (BenefitComparisonHelper.IsSelfBenefitEmpty(elementList))
        {
            UpdateUI_SelfEmpty();
            return;
        }
        else if (BenefitComparisonHelper.IsOtherBenefitEmpty(elementList))
        {
            UpdateUI_OtherEmpty();
            return;
        }

        NGUITools.SetActive(noneTips, false);
        for (int i = 0, imax = elementList.Count; i < imax; i++)
        {
            BenefitComparisonElement elementData = elementList[i];
            // Rows are appended to container and never cleared here, so calling Init again adds
            // duplicate rows.
            GameObject ga = NGUITools.AddChild(container, element);
            NGUITools.SetActive(ga, true);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[elementData.ID];

            //self
            GameObject go = ga.transform.Find("SelfItem").gameObject;
            NGUITools.SetActive(go, true);
            go.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            // The second argument is true only for a non-zero value, so a zero value is passed
            // with false.
            go.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value1, Mathf.Abs(elementData.value1) > float.Epsilon, true);

            //other
            GameObject go2 = ga.transform.Find("OtherItem").gameObject;
            NGUITools.SetActive(go2, true);
            go2.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            go2.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value2, Mathf.Abs(elementData.value2) > float.Epsilon, true);

            // The last row drops its separator line so the table doesn't end on a divider.
            if (i == imax - 1)
            {//hide lastline
                NGUITools.SetActive(go.transform.Find("Line").gameObject, false);
                NGUITools.SetActive(go2.transform.Find("Line").gameObject, false);
            }

        }
        // The layout is recalculated once, after every row has been added.
        container.GetComponent<TableContainer>().ResetPosition();
    }
    private void UpdateUI_SelfEmpty()
    {
        NGUITools.SetActive(noneTips, true);
        NGUITools.SetActive(noneTips.transform.Find("self").gameObject, true);
        NGUITools.SetActive(noneTips.transform.Find("other").gameObject, false);
        for (int i = 0, imax = elementList.Count; i < imax; i++)
        {
            BenefitComparisonElement elementData = elementList[i];
            GameObject ga = NGUITools.AddChild(container, element);
            NGUITools.SetActive(ga, true);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[elementData.ID];

            //self
            GameObject go = ga.transform.Find("SelfItem").gameObject;
            // Only the other column is filled; the self item is hidden on each row.
            NGUITools.SetActive(go, false);

            //other
            GameObject go2 = ga.transform.Find("OtherItem").gameObject;
            NGUITools.SetActive(go2, true);
            go2.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            go2.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value2, Mathf.Abs(elementData.value2) > float.Epsilon, true);

            if (i == imax - 1)
            {//hide lastline
                NGUITools.SetActive(go2.transform.Find("Line").gameObject, false);
            }

        }
        container.GetComponent<TableContainer>().ResetPosition();
    }
    private void UpdateUI_OtherEmpty()
    {
        NGUITools.SetActive(noneTips, true);
        NGUITools.SetActive(noneTips.transform.Find("self").gameObject, false);
        NGUITools.SetActive(noneTips.transform.Find("other").gameObject, true);
        for (int i = 0, imax = elementList.Count; i < imax; i++)
        {
            BenefitComparisonElement elementData = elementList[i];
            GameObject ga = NGUITools.AddChild(container, element);
            NGUITools.SetActive(ga, true);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[elementData.ID];

            //self
            GameObject go = ga.transform.Find("SelfItem").gameObject;
            NGUITools.SetActive(go, true);
            go.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            go.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value1, Mathf.Abs(elementData.value1) > float.Epsilon, true);

            //other
            GameObject go2 = ga.transform.Find("OtherItem").gameObject;
            // Mirrors the self-empty case: only the self column is filled, so only its line is
            // hidden on the last row.
            NGUITools.SetActive(go2, false);
            if (i == imax - 1)
            {//hide lastline
                NGUITools.SetActive(go.transform.Find("Line").gameObject, false);
            }

        }
        container.GetComponent<TableContainer>().ResetPosition();
    }
}
