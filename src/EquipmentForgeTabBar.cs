/// <summary>
/// The tab bar of the forge's and the hero inventory's pages: a button bar that reports the
/// picked tab, as the equipment treasury's tab bar does.
/// </summary>
public class EquipmentForgeTabBar : EquipmentTreasuryTabBar
{
}
