/// <summary>
/// Sprite indicator whose constructor and UpdateUI override do nothing.
/// </summary>
public class GVESpriteIndicator : SpriteIndicator
{
    public GVESpriteIndicator()
    {
       
    }

    public override void UpdateUI(TileData tile)
    {
     
    }
}
