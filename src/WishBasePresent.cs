/// <summary>
/// Takes progress from the stats table through UseStats and resolves its icon as a texture.
/// </summary>
public class WishBasePresent : BasePresent
{
    public WishBasePresent()
    {
    }

    public override void Refresh()
    {
        UseStats();
    }

    public override int IconType
    {
        get
        {
            return ICON_UITEXTURE;
        }
    }
}
