/*
 * Equipment-slot variant of ItemSlot_New that drives two overlay objects from its serialized
 * EquipmentPanel: one for an add action that is disabled and one for an add action that is
 * enabled. Turning either flag on turns the other off, so at most one overlay shows. Turning one
 * off leaves the other as it is.
 */
using UnityEngine;

public class EquipmentSlot : ItemSlot_New
{
    [SerializeField]
    private EquipmentPanel equipmentPanel;

    private bool _isAddDisable = false;
    private bool _isAddEnable = false;

    public bool isAddDisableShow
    {
        get
        {
            return _isAddDisable;
        }

        set
        {
            // Setting this true sets isAddEnableShow to false, which does not call back here
            // because it only acts on true.
            _isAddDisable = value;
            if (_isAddDisable)
            {
                isAddEnableShow = false;
            }
            equipmentPanel.AddDisable.SetActive(_isAddDisable);
        }
    }

    public  bool isAddEnableShow
    {
        get
        {
            return _isAddEnable;
        }

        set
        {
            _isAddEnable = value;

            if (_isAddEnable)
            {
                isAddDisableShow = false;
            }

            equipmentPanel.AddEnable.SetActive(_isAddEnable);
        }
    }

    [System.SerializableAttribute]
    protected class EquipmentPanel
    {
        public GameObject AddDisable;
        public GameObject AddEnable;
        public GameObject Sihouette;
        public GameObject EquipmentInfoContainer;
    }
}
