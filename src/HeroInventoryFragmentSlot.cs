/*
 * Represents one row in the hero fragment list. SetData stores the hero, draws it through the
 * embedded hero item and clears the highlight. A click passes the stored hero to the
 * OnFragmentPressed subscriber, and RefreshUI turns the highlight on only when it is given this
 * row's own hero.
 */
using System;
using UnityEngine;

public class HeroInventoryFragmentSlot : MonoBehaviour
{
    [SerializeField]
    private ParliamentHeroItem _parliamentHeroItem;

    [SerializeField]
    private GameObject _highlightNode;

    public Action<ParliamentHeroInfo> OnFragmentPressed;

    private ParliamentHeroInfo _parliamentHeroInfo;

    public void SetData(ParliamentHeroInfo parliamentHeroInfo)
    {
        _parliamentHeroInfo = parliamentHeroInfo;
        UpdateUI();
        RefreshUI(null);
    }

    public void OnFragmentClicked()
    {
        if (_parliamentHeroInfo == null)
        {
            return;
        }

        if (OnFragmentPressed != null)
        {
            OnFragmentPressed(_parliamentHeroInfo);
        }
    }

    /// <summary>
    /// Compares by reference, so passing null turns the highlight off on every row that holds data.
    /// </summary>
    public void RefreshUI(ParliamentHeroInfo parliamentHeroInfo)
    {
        NGUITools.SetActive(_highlightNode, _parliamentHeroInfo == parliamentHeroInfo);
    }

    private void UpdateUI()
    {
        if (_parliamentHeroInfo == null)
        {
            return;
        }
        _parliamentHeroItem.SetFragmentData(_parliamentHeroInfo,false);
    }
}
