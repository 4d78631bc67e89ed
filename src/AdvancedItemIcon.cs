/*
 * Draws one item icon from three stacked textures named in the item's config entry: a base image,
 * a central image and a chip image. SetItemData starts loading all three layers, then Adjust sizes
 * and stacks them against the UITexture on the parent object.
 */
using UnityEngine;

public class AdvancedItemIcon : MonoBehaviour {
	public UITexture layer1;
	public UITexture layer2;
	public UITexture layer3;

	public void SetItemData(string itemid, System.Action<bool> callBack = null,bool needtempicon = true,bool useWidgetSetting = false)
	{
		ItemStaticInfo stasticInfo = ConfigManager.inst.DB_Items.GetItem(itemid);
		// Only the base layer reports completion through callBack and may show a temporary icon;
		// the central and chip layers load with no callback.
		BuilderFactory.Instance.Build(layer1, "Texture/ItemIcons/" + stasticInfo.Image, callBack,needtempicon,useWidgetSetting);
		BuilderFactory.Instance.Build(layer2, "Texture/ItemIcons/" + stasticInfo.image_central, null,false,useWidgetSetting);
		BuilderFactory.Instance.Build(layer3, "Texture/ItemIcons/" + stasticInfo.image_chip, null,false,useWidgetSetting);

		Adjust(itemid);
	}

	private void Adjust(string itemid)
	{
		// The parent must carry a UITexture, and every layer starts at exactly its width and
		// height.
		UITexture parentTexture = transform.parent.GetComponent<UITexture>();
		// 深度确保在最上层
		layer1.width = parentTexture.width;
		layer2.width = parentTexture.width;
		layer3.width = parentTexture.width;
		layer1.height = parentTexture.height;
		layer2.height = parentTexture.height;
		layer3.height = parentTexture.height;
		
		layer1.depth = parentTexture.depth + 1;
		layer2.depth = parentTexture.depth + 2;
		layer3.depth = parentTexture.depth + 3;

		ItemStaticInfo stasticInfo = ConfigManager.inst.DB_Items.GetItem(itemid);
		// Only the base and central layers are scaled, so the chip keeps the parent size; with a
		// parent 100 wide and a scaling of 0.85 the width becomes 85, and the int cast drops any
		// fraction.
		layer1.width = (int)(layer1.width * stasticInfo.base_image_scaling);
		layer1.height = (int)(layer1.height * stasticInfo.base_image_scaling);
		layer2.width = (int)(layer2.width * stasticInfo.image_central_scaling);
		layer2.height = (int)(layer2.height * stasticInfo.image_central_scaling);
		
	}

	public void Release()
	{
		BuilderFactory.Instance.Release(layer1);
		BuilderFactory.Instance.Release(layer2);
		BuilderFactory.Instance.Release(layer3);
	}
}
