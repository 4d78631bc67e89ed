/*
 * Shows the battle show's target city. FeedData spawns the city prefab for the target level under
 * this transform and fills the alliance symbol, level and name labels. OnTileAssetLoaded places
 * the spawned city, and Dispose either cancels a spawn still pending or destroys the spawned city.
 */
using UnityEngine;

public class AttackShowTargetCity : MonoBehaviour
{
    public PVPAllianceSymbol allianceSymbol;
    public TextMesh levelLabel;
    public TextMesh nameLabel;

    private PrefabSpawnRequestEx _request;
    private GameObject _userCity;

    public void FeedData(AttackShowPara para)
    {
        // CityPrefabNames is indexed by level minus one, so level 1 uses the first entry and
        // targetLevel must be at least 1.
        _request = PrefabManagerEx.Instance.
            SpawnAsync(MapUtils.CityPrefabNames[para.targetLevel - 1], transform,
            OnTileAssetLoaded, null);

        // An alliance code of -1 means no alliance, so the symbol is hidden.
        if (para.targetAllianceCode == -1)
        {
            allianceSymbol.gameObject.SetActive(false);
        }
        else
        {
            allianceSymbol.gameObject.SetActive(true);
            allianceSymbol.SetSymbols(para.targetAllianceCode);
        }

        levelLabel.text = para.targetLevel.ToString();
        nameLabel.text = para.targetName;
    }

    void OnTileAssetLoaded(GameObject go, object userData)
    {
        // Clearing the request marks the spawn as done, which tells Dispose to destroy the city
        // rather than cancel.
        _request = null;
        if (go)
        {
            _userCity = go;
            go.transform.localPosition = new Vector3(0,90,0);
            go.transform.localScale = Vector3.one;
            Utils.SetLayer(go, LayerMask.NameToLayer("Actor"));

            SpriteRenderer[] renders = go.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sr in renders)
            {
                // Raising every sprite's sorting order by 5 draws the city above sprites that
                // shared its original orders.
                sr.sortingOrder+=5;
            }
        }
    }

    public void Dispose()
    {
        if (_request == null)
            PrefabManagerEx.Instance.Destroy(_userCity);
        else
        {
            _request.cancel = true;
            _request = null;
        }
    }
}
