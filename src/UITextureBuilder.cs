/*
 * Loads a Texture2D named by ImageName into the target's UITexture. Prepare caches the component
 * on first use. When needTempIcon is set and BundleManager has not cached the file, Prepare shows
 * a placeholder until ResultHandler applies the loaded texture. Unless useWidgetSetting is set,
 * ResultHandler also resizes the widget to the texture's aspect ratio.
 */
using UnityEngine;

public class UITextureBuilder : BaseBuilder
{
    UITexture uiTexture;
	
    protected override void Prepare()
    {
		if(Target == null)
		{
			return;
		}
		if (uiTexture == null)
		{
			uiTexture = Target.GetComponent<UITexture>();
			
			IsSuccess = false;
			uiTexture.mainTexture = null;
			if (needTempIcon  && !BundleManager.Instance.IsFileCached(ImageName) )
			{
                // A CustomMissingTexture, when assigned, takes precedence over the shared
                // MissingTexture.
                if (CustomMissingTexture)
                {
                    uiTexture.mainTexture = CustomMissingTexture;
                } else
                {
                    uiTexture.mainTexture = MissingTexture;
                }
			}
		}
    }

    protected override void Clear()
    {
        if (uiTexture != null)
        {
            uiTexture.mainTexture = null;
            uiTexture = null;
        }
    }

    protected override System.Type GetResourceType()
    {
		return typeof(Texture2D);
    }

    protected override string GetPath()
    {
        return ImageName;
    }

    protected override void ResultHandler(UnityEngine.Object result)
    {
        Texture2D tex = result as Texture2D;

        if (tex != null)
        {
            IsSuccess = true;
			uiTexture.mainTexture = tex;
			if (useWidgetSetting)
			{
				return;
			}
			// Free allows the width or height written below to stand without being tied to another
			// aspect source.
			uiTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            // The width is kept and the height follows the texture: a widget 100 wide with a
            // 200x50 texture gives a ration of 0.5 and a height of 25. When the widths already
            // match, the height is kept instead: a widget 40 high with a 100x80 texture gives a
            // ration of 0.5 and a width of 50.
            if (tex.width != uiTexture.width)
            {
				float ration = uiTexture.width / (float)tex.width;
				uiTexture.height = (int)(tex.height * ration);
            }
			else
			{
				float ration = uiTexture.height / (float)tex.height;
				uiTexture.width = (int)(tex.width * ration);
			}
        }
        else
        {
            IsSuccess = false;
			// Without needTempIcon, a failed load leaves the texture cleared by Prepare.
			if(needTempIcon)
			{
				if (CustomMissingTexture)
				{
					uiTexture.mainTexture = CustomMissingTexture;
				}
				else
				{
					uiTexture.mainTexture = MissingTexture;
				}
			}
        }
    }
}
