/// <summary>
/// Control target kinds: none, a GameObject, or a sprite renderer.
/// </summary>
public enum CtrlType
{
	none,
	gameObject,
	spriteRender
}
