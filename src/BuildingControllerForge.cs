using System.Collections;
using UI;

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
        if (EquipmentManager.Instance.HasUnCollectedEquipment(BagType.Hero))
        {
            if (!m_CollectionUI)
            {
                CityCircleBtnPara p = new CityCircleBtnPara(AtlasType.Gui_2, "btn_finish_forging", "id_build", new EventDelegate(delegate () {
                    EquipmentManager.Instance.CollectEquipment(BagType.Hero, (ret, orgData) => {
                        if (ret)
                        {
                            Hashtable hashtable = orgData as Hashtable;
                            UIManager.inst.OpenPopup("Equipment/EquipmentForgeSuccessfullyPopup",
                                new EquipmentForgeSuccessfullyPopup.Parameter { bagType = BagType.Hero, equipmenItemID = int.Parse(hashtable["item_id"].ToString()) });
                        }
                    });
                }));
                m_CollectionUI = CollectionUIManager.Instance.OpenCollectionUI(transform, p, CollectionUI.CollectionType.TrainSoldier);
            }
        }
        else if (m_CollectionUI)
        {
            m_CollectionUI.Close();
            m_CollectionUI = null;
        }
    }
}
