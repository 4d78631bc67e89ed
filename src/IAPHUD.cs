/*
 * HUD button for the IAP store that shows the recommended package's remaining time and a VFX
 * chosen by the package group's icon. It refreshes once in Start, on each re-enable and on every
 * Oscillator second tick while enabled, and hides itself when the store is disabled or nothing is
 * recommended. The VFX instance is cached by name, so it is reloaded only when the icon changes.
 */
using System;
using Ixnelix;
using Ixnelix.Vfx;
using UnityEngine;

public class IAPHUD : MonoBehaviour
{
    const string VFX_PATH = "Prefab/IAP/";

    public GameObject m_RootNode;
    public UILabel m_Timer;

    /// <summary>
    /// Set in Start; OnEnable runs before Start on first activation, so the first refresh is left
    /// to Start.
    /// </summary>
    bool m_Start;

    GameObject m_VFX;
    string m_VfxName = string.Empty;

    void Start()
    {
        m_Start = true;
        UpdateUI();
    }

    void OnEnable()
    {
        if (m_Start)
            UpdateUI();

        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    void OnDisable()
    {
        // Unsubscribes only while the Oscillator reports it is available.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= OnSecondEvent;
    }

    public void OnIAPStoreClicked()
    {
        Utils.ShowRecommendIAPPackagePopupByPolicy();
    }

    void OnSecondEvent(int serverTimestamp)
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        if (!Utils.IsIAPStoreEnabled)
        {
            m_RootNode.SetActive(false);
            return;
        }

        var package = Utils.GetRecommendedIAPStorePackageByPolicty();
        if (package != null)
        {
            m_RootNode.SetActive(true);

            // LeftTime is truncated to an int before formatting.
            m_Timer.text = Utils.FormatTime((int)package.LeftTime, true, false);
            SetVFX(package.group.icon);
        }
        else
        {
            // DeleteVFX also clears the cached name, so the next recommended package loads its VFX
            // again.
            DeleteVFX();
            m_RootNode.SetActive(false);
        }
    }

    void SetVFX(string vfxName)
    {
        // The same name does nothing, which keeps the per-second refresh from reloading assets.
        if (m_VfxName != vfxName)
        {
            DeleteVFX();
            m_VfxName = vfxName;
            // m_VFX first holds the loaded prefab and is then replaced by its instance; if loading
            // fails, m_VfxName still holds the name, so no retry happens until the icon changes.
            m_VFX = AssetManager.Instance.HandyLoad(VFX_PATH + vfxName, typeof(GameObject)) as GameObject;
            if (m_VFX)
            {
                m_VFX = UnityEngine.Object.Instantiate(m_VFX) as GameObject;
                m_VFX.transform.parent = m_RootNode.transform;
                m_VFX.transform.localPosition = Vector3.zero;
                m_VFX.transform.localScale = Vector3.one;
            }
        }
    }

    void DeleteVFX()
    {
        // The name is cleared even when there is no instance to destroy.
        m_VfxName = string.Empty;
        if (m_VFX != null)
        {
            UnityEngine.Object.Destroy(m_VFX);
            m_VFX = null;
        }
    }
}
