/*
 * Renders a two-column benefit comparison table. Init copies the values of the
 * BenefitComparisonComponentData dictionary into a list, sorts it by each property's Priority from
 * ConfigManager, and calls UpdateUI, which builds one row per entry with value1 in the self column
 * and value2 in the other. When BenefitComparisonHelper reports one side empty, a separate layout
 * hides that column and shows the matching noneTips child. elementList and titleId are set by Init
 * and read by all three layout methods, so Init has to run before any of them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BenefitComparisonComponent : ComponentRenderBase
{
    public UILabel title;
    public GameObject parent;
    public GameObject element;
    public GameObject container;
    public GameObject noneTips;

    /// <summary>
    /// Entries sorted by ascending property Priority; stays null when Init returns early.
    /// </summary>
    protected List<BenefitComparisonElement> elementList;
    protected string titleId;

    public override void Init()
    {
        base.Init();
        BenefitComparisonComponentData comparisonData = base.data as BenefitComparisonComponentData;
        // Without data or entries Init returns before elementList is built, so no layout method
        // runs and no rows are created.
        if (comparisonData == null || comparisonData.comparisonDataDic == null)
        {
            return;
        }
       
        Dictionary<string, BenefitComparisonElement> dict = comparisonData.comparisonDataDic;
        if (dict == null || dict.Count == 0)
        {
            return;
        }

        titleId = comparisonData.title;
        elementList = new List<BenefitComparisonElement>();
        foreach(var item in dict.Values)
        {
            elementList.Add(item);
        }
        // Ascending order: an entry whose property has Priority 1 is placed above one with
        // Priority 5, and each entry's ID is looked up in DB_Properties to get that Priority.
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
        // The self-empty check runs first, so if the helper reports both sides empty, the
        // self-empty layout is the one used.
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
        // Rows are added under container with AddChild, and nothing here removes rows from an
        // earlier call.
        for (int i = 0, imax = elementList.Count; i < imax; i++)
        {
            BenefitComparisonElement elementData = elementList[i];
            GameObject row = NGUITools.AddChild(container, element);
            NGUITools.SetActive(row, true);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[elementData.ID];

            //self
            GameObject selfItem = row.transform.Find("SelfItem").gameObject;
            NGUITools.SetActive(selfItem, true);
            selfItem.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            // The second argument is true only when value1 is nonzero, meaning its absolute value
            // is above float.Epsilon; a value of 0 is formatted with it false.
            selfItem.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value1, Mathf.Abs(elementData.value1) > float.Epsilon, true);

            //other
            GameObject otherItem = row.transform.Find("OtherItem").gameObject;
            NGUITools.SetActive(otherItem, true);
            otherItem.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            otherItem.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value2, Mathf.Abs(elementData.value2) > float.Epsilon, true);

            // Only the last row hides its separators, so no divider trails the table; with 3
            // entries that is the row at index 2.
            if (i == imax - 1)
            {//hide lastline
                NGUITools.SetActive(selfItem.transform.Find("Line").gameObject, false);
                NGUITools.SetActive(otherItem.transform.Find("Line").gameObject, false);
            }

        }
        // Repositioning runs after every row exists, so the TableContainer lays out the full set.
        container.GetComponent<TableContainer>().ResetPosition();
    }
    private void UpdateUI_SelfEmpty()
    {
        // Shows the self hint and hides the other hint; each row below then fills only the other
        // column.
        NGUITools.SetActive(noneTips, true);
        NGUITools.SetActive(noneTips.transform.Find("self").gameObject, true);
        NGUITools.SetActive(noneTips.transform.Find("other").gameObject, false);
        for (int i = 0, imax = elementList.Count; i < imax; i++)
        {
            BenefitComparisonElement elementData = elementList[i];
            GameObject row = NGUITools.AddChild(container, element);
            NGUITools.SetActive(row, true);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[elementData.ID];

            //self
            GameObject selfItem = row.transform.Find("SelfItem").gameObject;
            // The self column is hidden in every row because that side has nothing to show.
            NGUITools.SetActive(selfItem, false);

            //other
            GameObject otherItem = row.transform.Find("OtherItem").gameObject;
            NGUITools.SetActive(otherItem, true);
            otherItem.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            otherItem.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value2, Mathf.Abs(elementData.value2) > float.Epsilon, true);

            if (i == imax - 1)
            {//hide lastline
                // Only the other column's Line is hidden, since the self item is already inactive.
                NGUITools.SetActive(otherItem.transform.Find("Line").gameObject, false);
            }

        }
        container.GetComponent<TableContainer>().ResetPosition();
    }
    private void UpdateUI_OtherEmpty()
    {
        // Mirror of the self-empty layout: the other hint is shown and each row fills only the
        // self column.
        NGUITools.SetActive(noneTips, true);
        NGUITools.SetActive(noneTips.transform.Find("self").gameObject, false);
        NGUITools.SetActive(noneTips.transform.Find("other").gameObject, true);
        for (int i = 0, imax = elementList.Count; i < imax; i++)
        {
            BenefitComparisonElement elementData = elementList[i];
            GameObject row = NGUITools.AddChild(container, element);
            NGUITools.SetActive(row, true);
            PropertyDefinition prop = ConfigManager.inst.DB_Properties[elementData.ID];

            //self
            GameObject selfItem = row.transform.Find("SelfItem").gameObject;
            NGUITools.SetActive(selfItem, true);
            selfItem.transform.Find("Benefit").GetComponent<UILabel>().text = prop.Name;
            selfItem.transform.Find("Value").GetComponent<UILabel>().text = prop.ConvertToDisplayString(elementData.value1, Mathf.Abs(elementData.value1) > float.Epsilon, true);

            //other
            GameObject otherItem = row.transform.Find("OtherItem").gameObject;
            NGUITools.SetActive(otherItem, false);
            // Only the self column's Line needs hiding, because the other item is inactive.
            if (i == imax - 1)
            {//hide lastline
                NGUITools.SetActive(selfItem.transform.Find("Line").gameObject, false);
            }

        }
        container.GetComponent<TableContainer>().ResetPosition();
    }
}
