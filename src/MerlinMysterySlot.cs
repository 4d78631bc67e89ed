/*
 * Draws one in-app purchase offer with its icon, name and store price, and tracks which offer in
 * its group is selected. SetData clears the selection mark and draws the offer. A press on the
 * item notifies OnItemPressCallback, then marks this slot as the only selected one among its
 * siblings. A press on buy starts the store purchase and redraws the slot after the purchase
 * callback.
 */
using UnityEngine;

public class MerlinMysterySlot : MonoBehaviour
{
    [SerializeField]
    private ItemIconRenderer _itemIcon;
    [SerializeField]
    private UILabel _labelItemName;
    [SerializeField]
    private UILabel _labelItemPrice;
    [SerializeField]
    private GameObject _selectedStatus;

    private MerlinTrialsShopSpecificInfo _shopInfo;

    /// <summary>
    /// Receives the pressed slot's shop info; it is raised before the selection mark moves.
    /// </summary>
    public System.Action<MerlinTrialsShopSpecificInfo> OnItemPressCallback;

    public void SetData(MerlinTrialsShopSpecificInfo shopInfo)
    {
        _shopInfo = shopInfo;
        ResetSelectStatus();
        UpdateUI();
    }

    public void OnBuyPressed()
    {
        if (_shopInfo == null)
        {
            return;
        }

        IAPStorePackagePayload.Instance.BuySpecialProduct(_shopInfo.internalId, _shopInfo.ProductId, _shopInfo.name, _shopInfo.IapGroupName, () => {
            UpdateUI();
        });
    }

    public void OnItemPressed()
    {
        if (_shopInfo == null)
        {
            return;
        }
        if (OnItemPressCallback != null)
        {
            OnItemPressCallback(_shopInfo);
        }
        ShowSelectStatus(true);
    }

    public void ResetSelectStatus()
    {
        NGUITools.SetActive(_selectedStatus, false);
    }

    private void UpdateUI()
    {
        if (_shopInfo == null)
        {
            return;
        }

        _itemIcon.SetData(_shopInfo.ImagePath);
        _labelItemName.text = _shopInfo.Name;
        // The price text comes from the payment manager using the product id and pay id, not from
        // a stored number.
        _labelItemPrice.text = PaymentManager.Instance.GetFormattedPrice(_shopInfo.ProductId, _shopInfo.payId);
    }

    /// <summary>
    /// Clears the mark on every MerlinMysterySlot under the same parent, this slot included, then
    /// turns this slot's mark on. At most one slot in a group ends up selected.
    /// </summary>
    public void ShowSelectStatus(bool show)
    {
        MerlinMysterySlot[] slots = transform.parent.GetComponentsInChildren<MerlinMysterySlot>();
        if (slots != null)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].ResetSelectStatus();
            }
        }
        NGUITools.SetActive(_selectedStatus, true);
    }
}
