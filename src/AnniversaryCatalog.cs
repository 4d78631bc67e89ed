/*
 * Drives one tab of an anniversary catalog. SetData stores the tab's name, type, index and flags
 * and redraws it. Clicking a tab resets every sibling tab under the same parent to unselected,
 * then selects this one and reports its type and index through OnCurrentCatalogClicked. Tournament
 * tabs also listen for the anniversary manager's point changes and show the count in a Badge
 * child, hidden when the count is zero or less.
 */
using UnityEngine;

public class AnniversaryCatalog : MonoBehaviour
{
    public enum CatalogType
    {
        IAP_PACKAGE,
        TOURNAMENT,
        NEW_SKIN,
        COMMUNITY_EVENT,
        OTHER
    }
    
    [SerializeField]
    private UILabel _labelSelected;
    
    [SerializeField]
    private UILabel _labelUnselected;
    
    [SerializeField]
    private GameObject _objSelected;
    
    [SerializeField]
    private GameObject _objUnselected;
    
    /// <summary>
    /// Shown on both labels; the selected flag chooses which of the two objects is visible.
    /// </summary>
    private string _catalogName = null;
    
    private CatalogType _catalogType;
    
    private int _catalogIndex;
    
    private bool _defaultSelected = false;
    
    private bool _showHot = false;
    
    public System.Action<CatalogType, int> OnCurrentCatalogClicked;
    
    public CatalogType CurrentCatalogType { get { return _catalogType; } }
    
    public void SetData(string name, CatalogType type, int catalogIndex = -1, bool selected = false, bool showHot = false)
    {
        _catalogName = name;
        _catalogType = type;
        _catalogIndex = catalogIndex;
        _defaultSelected = selected;
        _showHot = showHot;

        if (type == CatalogType.TOURNAMENT)
        {
            // Removing before adding keeps repeated SetData calls from subscribing twice.
            AnniversaryManager.Instance.OnPointChange -= OnTournamentPointChanged;
            AnniversaryManager.Instance.OnPointChange += OnTournamentPointChanged;
        }

        UpdateUI();
    }

    public void ClearData()
    {
        // The manager's event holds a delegate to this tab until this runs, so owners should call
        // it before discarding the tab.
        AnniversaryManager.Instance.OnPointChange -= OnTournamentPointChanged;
    }
    
    public void OnCatalogClicked()
    {
        // The search starts from the parent, so it includes this tab along with its siblings.
        AnniversaryCatalog[] allCatalog = transform.parent.GetComponentsInChildren<AnniversaryCatalog>();
        if (allCatalog != null)
        {
            for (int i = 0; i < allCatalog.Length; i++)
            {
                allCatalog[i].ResetCatalog();
            }
        }

        SetCatalog();
    }

    public void ResetCatalog()
    {
        NGUITools.SetActive(_objSelected, false);
        NGUITools.SetActive(_objUnselected, true);
    }

    private void SetCatalog()
    {
        NGUITools.SetActive(_objSelected, true);
        NGUITools.SetActive(_objUnselected, false);

        if (OnCurrentCatalogClicked != null)
        {
            OnCurrentCatalogClicked(_catalogType, _catalogIndex);
        }
    }

    private void UpdateUI()
    {
        _labelUnselected.text = _labelSelected.text = _catalogName;
        // A tab selected by default fires OnCurrentCatalogClicked during SetData, so the handler
        // must be assigned before SetData is called.
        if (_defaultSelected)
        {
            SetCatalog();
        }
        else
        {
            ResetCatalog();
        }

        // The Hot child is optional; tabs without it skip the flag.
        Transform hotTransform = transform.FindChild("Hot");
        if (hotTransform)
        {
            NGUITools.SetActive(hotTransform.gameObject, _showHot);
        }
    }

    private void OnTournamentPointChanged(int count)
    {
        // Guards against the event arriving after the tab's object has been destroyed.
        if (gameObject)
        {
            Transform badgeTran = transform.FindChild("Badge");
            if (badgeTran)
            {
                UILabel labelBadge = badgeTran.GetComponent<UILabel>();
                if (labelBadge)
                {
                    labelBadge.text = count.ToString();
                    NGUITools.SetActive(labelBadge.gameObject, count > 0);
                }
            }
        }
    }
}
