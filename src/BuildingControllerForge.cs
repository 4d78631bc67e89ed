/// <summary>
/// The forge in the city, where the hero's equipment is forged: a bubble over it once a forged
/// item waits to be collected (CollectionForgeUI) taps through to the forge itself.
/// </summary>
public class BuildingControllerForge : BuildingControllerNew
{
}
