/*
 * Advances the opening dialogue. A click loads the second talk prefab, places a copy under the 2D
 * UI camera and unloads the asset, and only then destroys this first talk.
 */
using UnityEngine;
using UI;

public class OpeningTalk1 : MonoBehaviour
{
    const string talk2path = "Prefab/OpeningCinematic/OpeningTalk2";

    public void OnClickHandle()
    {
        AssetManager.Instance.LoadAsync(talk2path, (obj, ret) =>
        {
            Utils.DuplicateGOB(obj as GameObject, UIManager.inst.ui2DCamera.transform);
            AssetManager.Instance.UnLoadAsset(talk2path);

            GameObject.Destroy(gameObject);
        });
    }
}
