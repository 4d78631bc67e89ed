using UnityEngine;
using System;

namespace March.View
{
	/// <summary>
	/// Same load-and-unload flow as the base view, with the gather walk model instead.
	/// </summary>
	public class GatherView : MarchView
	{
		public override void CreateModelFromResource(Action<GameObject> callback)
		{
			if (callback != null)
			{
				AssetManager.Instance.LoadAsync("Prefab/TroopModels/Gather_Walk", delegate(UnityEngine.Object obj, bool ret)
				{
					if (ret && this.isLoading)
					{
						GameObject arg = UnityEngine.Object.Instantiate(obj as GameObject);
						callback(arg);
					}
					AssetManager.Instance.UnLoadAsset("Prefab/TroopModels/Gather_Walk", null, null);
				}, null);
			}
		}
	}
}
