/// <summary>
/// Takes progress from the stats table through UseStats and loads its icon as a texture.
/// </summary>
public class DragonBasePresent : BasePresent
{
    public DragonBasePresent()
    {
    }

    public override void Refresh()
    {
        this.UseStats();
    }

	public override int IconType
	{
		get{
			return ICON_UITEXTURE;
		}
	}
}
