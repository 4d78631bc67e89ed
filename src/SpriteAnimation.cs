/// <summary>
/// The busy icon of the name and tag checks: NGUI's sprite animation under the name the prefabs
/// give it.
/// </summary>
public class SpriteAnimation : UISpriteAnimation
{
}
