/*
 * A march view that loads the trade walk prefab instead of the base prefab. It keeps the base
 * behaviour of dropping a load that finishes after Dispose and always unloading the asset.
 */
using UnityEngine;
using System;
public class TradeView : MarchView
{
	public override void CreateModelFromResource(Action<GameObject> callback)
	{
		if (callback != null)
		{
			AssetManager.Instance.LoadAsync("Prefab/TroopModels/Trade_Walk", delegate(UnityEngine.Object obj, bool ret)
			{
				if (ret && this.isLoading)
				{
					GameObject arg = UnityEngine.Object.Instantiate(obj as GameObject);
					callback(arg);
				}
				AssetManager.Instance.UnLoadAsset("Prefab/TroopModels/Trade_Walk", null, null);
			}, null);
		}
	}
}
