/*
 * Fills an NGUI UISprite from a name of the form "atlas@sprite". Prepare caches the target's
 * UISprite. For a bare sprite name, GetPath resolves it against the sprite's current atlas at
 * once. Otherwise GetPath turns the atlas part into a path under "Atlas", and ResultHandler takes
 * the loaded GameObject's UIAtlas and assigns the sprite. Failures fall back to MissingAtlas and
 * MissingSpriteName and set IsSuccess to false.
 */
using UnityEngine;

public class UISpriteBuilder : BaseBuilder
{
    UISprite uiSprite;
    UIAtlas atlas;

    protected override void Prepare()
    {
		if (Target == null)
		{
			return;
		}
		if (uiSprite == null)
		{
			uiSprite = Target.GetComponent<UISprite>();
		}
    }

    protected override void Clear()
    {
        if (uiSprite != null)
        {
            uiSprite.atlas = null;
            uiSprite = null;
        }
    }

    protected override System.Type GetResourceType()
    {
        return typeof(GameObject);
    }

    protected override string GetPath()
    {
        // For example, "Common@btn_ok" splits into two parts, giving the path "Atlas/Common" and
        // the ImageName "btn_ok". "btn_ok" alone yields one part and takes the branch below.
        string[] curtStr = ImageName.Split('@');
        if (curtStr.Length <= 1)
        {
			if (uiSprite != null)
			{
				if(uiSprite.atlas == null)
				{
					uiSprite.atlas = MissingAtlas;
					IsSuccess = false;
				}
				if(uiSprite.atlas.GetSprite(ImageName) == null)
				{
					uiSprite.atlas = MissingAtlas;
					uiSprite.spriteName = MissingSpriteName;
					IsSuccess = false;
				}
				else
				{
					uiSprite.spriteName = ImageName;
					IsSuccess = true;
				}
				if(OnCompleteHandler != null)
				{
					OnCompleteHandler(IsSuccess);
				}
			}
            // The empty path comes back after the sprite has already been set and
            // OnCompleteHandler called in this branch.
            return string.Empty;
        }

        string atlasName = curtStr[0];
        // ImageName is overwritten with the sprite part, so ResultHandler later looks up only that
        // part.
        ImageName = curtStr[1];
        string path = "Atlas";

        // For "@btn_ok" the atlas part is empty, so the sprite name itself is returned as the
        // path.
        if (string.IsNullOrEmpty(atlasName))
        {
            return ImageName;
        }
        return path + "/" + atlasName + string.Empty;
    }

    protected override void ResultHandler(UnityEngine.Object result)
    {
        Texture2D tex = result as Texture2D;
        GameObject atlasObj = result as GameObject;

        // atlas is reassigned only when result is a GameObject. Otherwise the value from an
        // earlier load remains.
        if(atlasObj != null)
        {
            atlas = atlasObj.GetComponent<UIAtlas>();
        }

        if (atlas == null)
        {
            atlas = MissingAtlas;
            IsSuccess = false;
        }

        if (uiSprite == null)
        {
            IsSuccess = false;
            return;
        }

        if (atlas != null && atlas.GetSprite(ImageName) == null)
        {
            uiSprite.atlas = MissingAtlas;
            uiSprite.spriteName = MissingSpriteName;
            IsSuccess = false;
        }
        else if (atlas != null && uiSprite != null && !string.IsNullOrEmpty(ImageName))
        {
            uiSprite.atlas = atlas;
            uiSprite.spriteName = ImageName;
            IsSuccess = true;
        }
        else
        {
            uiSprite.atlas = MissingAtlas;
            uiSprite.spriteName = MissingSpriteName;
            IsSuccess = false;
        }
    }
}
