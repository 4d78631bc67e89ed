/*
 * Lazy singleton that talks to the server about the artifact sale shop and opens its popups.
 * RequestServerData and BuyLimitedArtifact both rebuild the cached special-sale list from the
 * response's artifact_sale table, and other code reads that list through
 * GetArtifactSpecialSaleDataList. The equip, remove and replace calls only post a request and pass
 * the result on, without touching local state. The ShowArtifact helpers fetch sale data first and
 * open their screen only when that request succeeds.
 */
using System.Collections.Generic;
using System.Collections;
using UI;


public class ArtifactSalePayload
{
    private static ArtifactSalePayload _instance;

    public static ArtifactSalePayload Instance
    {
        get
        {
            // Created on first access.
            if (_instance == null)
                _instance = new ArtifactSalePayload();
            return _instance;
        }
    }

    private List<ArtifactSpecialSaleData> _artifactSpecialSaleDataList = new List<ArtifactSpecialSaleData>();

    /// <summary>
    /// Returns the live list, not a copy; it is cleared and refilled on every successful load or
    /// purchase, so callers should not hold on to it across requests.
    /// </summary>
    public List<ArtifactSpecialSaleData> GetArtifactSpecialSaleDataList()
    {
        return _artifactSpecialSaleDataList;
    }

    public void RequestServerData(System.Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        // The player's world id scopes the sale request.
        postData.Add("world_id", PlayerData.inst.userData.world_id);
        RequestManager.inst.SendRequest(
        "Artifact:loadArtifactSale", postData,
        (bool ret, object orgData) =>
        {
            // The response is decoded only on success; the callback runs in both cases and gets
            // the raw response.
            if (ret)
            {
                Decode(orgData as Hashtable);
            }

            if (callback != null)
                callback(ret, orgData);
        }, true);
    }

    private void Decode(Hashtable data)
    {
        // Cleared even when the response has no artifact_sale, which leaves the list empty.
        _artifactSpecialSaleDataList.Clear();
        if (data != null && data.ContainsKey("artifact_sale"))
        {
            Hashtable _artifactSaleData = data["artifact_sale"] as Hashtable;
            if (_artifactSaleData != null)
            {
                // Only the table's values are read, and their order follows Hashtable enumeration,
                // not key order.
                IEnumerator _enum = _artifactSaleData.Values.GetEnumerator();
                while (_enum.MoveNext())
                {
                    var _singleData = _enum.Current as Hashtable;
                    // A value that is not a Hashtable still adds an entry, with its fields left at
                    // their defaults.
                    ArtifactSpecialSaleData _saleData = new ArtifactSpecialSaleData();
                    if (_singleData != null)
                    {
                        _saleData.Decode(_singleData);
                    }

                    _artifactSpecialSaleDataList.Add(_saleData);
                }
            }
        }
    }

    /// <summary>
    /// artifactShopId is sent as config_id and buyCount as amount; a successful response refreshes
    /// the cached sale list the same way a load does.
    /// </summary>
    public void BuyLimitedArtifact(int artifactShopId, int buyCount, System.Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("world_id", PlayerData.inst.userData.world_id);
        postData.Add("config_id", artifactShopId);
        postData.Add("amount", buyCount);

        RequestManager.inst.SendRequest(
        "Artifact:buyArtifact", postData,
        (bool ret, object orgData) =>
        {
            if (ret)
            {
                Decode(orgData as Hashtable);
            }

            if (callback != null)
                callback(ret, orgData);
        }, true);
    }

    /// <summary>
    /// The purchase is identified by its purchased index plus artifact id; no local list is
    /// updated, so callers refresh from the callback.
    /// </summary>
    public void EquipLimitedArtifact(int purchasedIndex, int artifactId, System.Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("index", purchasedIndex);
        postData.Add("artifact_id", artifactId);

        RequestManager.inst.SendRequest(
        "Artifact:equipLimit", postData,
        (bool ret, object orgData) =>
        {
            if (callback != null)
                callback(ret, orgData);
        }, true);
    }

    public void RemoveLimitedArtifact(int purchasedIndex, int artifactId, System.Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("index", purchasedIndex);
        postData.Add("artifact_id", artifactId);

        RequestManager.inst.SendRequest(
        "Artifact:unequipLimit", postData,
        (bool ret, object orgData) =>
        {
            if (callback != null)
                callback(ret, orgData);
        }, true);
    }

    /// <summary>
    /// Both the old and the new index and id pairs go in one request, so a single server call
    /// covers the swap.
    /// </summary>
    public void ReplaceLimitedArtifact(int oldPurchasedIndex, int oldArtifactId,
                                       int newPurchasedIndex, int newArtifactId,
                                       System.Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("old_index", oldPurchasedIndex);
        postData.Add("old_artifact_id", oldArtifactId);
        postData.Add("new_index", newPurchasedIndex);
        postData.Add("new_artifact_id", newArtifactId);

        RequestManager.inst.SendRequest(
        "Artifact:replaceLimit", postData,
        (bool ret, object orgData) =>
        {
            if (callback != null)
                callback(ret, orgData);
        }, true);
    }

    public void ShowArtifactDetail(int artifactId)
    {
        UIManager.inst.OpenPopup("Artifact/ArtifactDetailsPopup", new ArtifactDetailsPopup.Parameter { artifactId = artifactId });
    }

    /// <summary>
    /// specialPrice defaults to -1, the same value ArtifactNormalSaleItemRenderer passes.
    /// </summary>
    public void ShowArtifactBuyConfirm(int artifactShopId, long normalPrice, long specialPrice = -1, System.Action onBuyFinished = null)
    {
        UIManager.inst.OpenPopup("Artifact/ArtifactConfirmBuyPopup", new ArtifactConfirmBuyPopup.Parameter
        {
            artifactShopId = artifactShopId,
            normalPrice = normalPrice,
            specialPrice = specialPrice,
            onBuyFinished = onBuyFinished,
        });
    }

    /// <summary>
    /// 显示限时商店
    /// </summary>
    public void ShowArtifactSaleStore()
    {
        // Opens the store dialog only after the sale list loads; on failure nothing opens and no
        // callback runs.
        RequestServerData((bool ret, object data) => {
            if (ret)
            {
                UIManager.inst.OpenDlg("Artifact/ArtifactSaleStoreDlg", null, true, true, true);
            }
        });
    }

    /// <summary>
    /// 显示限时商店，请求完成后回调
    /// </summary>
    public void ShowArtifactSaleStore(System.Action<bool, object> callback)
    {
        // Works like the overload above, but the caller's callback runs after the open attempt,
        // whether or not the request succeeded.
        RequestServerData((bool ret, object data) => {
            if (ret)
            {
                UIManager.inst.OpenDlg("Artifact/ArtifactSaleStoreDlg", null, true, true, true);
            }

            if (callback != null)
                callback(ret, data);
        });
    }

    /// <summary>
    /// Refreshes the sale data, then shows the inventory through Utils on success; the callback
    /// always runs.
    /// </summary>
    public void ShowArtifactBuyInventory(System.Action<bool, object> callback = null)
    {
        RequestServerData((bool ret, object data) => {
            if (ret)
            {
                Utils.ShowArtifactBuyInventory();
            }

            if (callback != null)
                callback(ret, data);
        });
    }
}
