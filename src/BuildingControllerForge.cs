/// <summary>
/// The forge in the city, where the hero's equipment is forged: once a forged piece waits in it, a
/// bubble over it collects the piece (Blacksmith:collect) and shows it, as the dragon knight's
/// chamber does its knight's.
/// </summary>
public class BuildingControllerForge : BuildingControllerNew
{
    private CollectionUI m_CollectionUI;

    public override void InitBuilding()
    {
        base.InitBuilding();
        UpdateCollectionUI();
    }

    public override void OnChanged()
    {
        base.OnChanged();
        UpdateCollectionUI();
    }

    private void UpdateCollectionUI()
    {
        m_CollectionUI = UpdateEquipmentCollectionUI(m_CollectionUI, BagType.Hero);
    }
}
