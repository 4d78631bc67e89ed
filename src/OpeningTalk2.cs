/*
 * Second opening dialogue. On click, Basic resolution loads the rally panel under the 2D UI
 * camera, NoRally goes straight to board action 2, and other resolutions do neither.
 */
using UnityEngine;
using System;
using UI;

public class OpeningTalk2 : MonoBehaviour
{
	const string rallypath = "Prefab/OpeningCinematic/OpeningRally";
	static Action<UnityEngine.Object, bool> cbs;
    public void OnClickHandle()
    {
		if (OpeningCinematicManager.Instance.Resolution == OpeningCinematicManager.ResolutionType.Basic)
		{
			AssetManager.Instance.LoadAsync(rallypath, (obj, ret) =>
			{
				Utils.DuplicateGOB(obj as GameObject, UIManager.inst.ui2DCamera.transform);
				AssetManager.Instance.UnLoadAsset(rallypath);
			});
		}
		else if (OpeningCinematicManager.Instance.Resolution == OpeningCinematicManager.ResolutionType.NoRally)
		{
			OpeningCinematicManager.Instance.board.PlayAction(2);
		}

        // Runs at once, before the rally panel's asynchronous load finishes, unlike OpeningTalk1,
        // which waits for its load.
        GameObject.Destroy(gameObject);
    }
}
