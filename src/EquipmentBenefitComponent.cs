/*
 * Renders one benefit row. Init reads the EquipmentBenefitComponentData held in data, fills the
 * name and value labels and builds the icon texture. Dispose releases that texture.
 */
using I2.Loc;
using UnityEngine;
using UI;

public class EquipmentBenefitComponent : ComponentRenderBase
{
    public UITexture icon;
    public UILabel descriptionLabel;
    public UILabel valueLabel;

    public override void Init()
    {
        // Init expects data to hold an EquipmentBenefitComponentData; with any other type the cast
        // gives null.
        EquipmentBenefitComponentData data1 = data as EquipmentBenefitComponentData;
        descriptionLabel.text = data1.element.propertyDefinition.Name;
        // ConvertToDisplayString turns the raw benefit value into the text shown beside the name.
        valueLabel.text = data1.element.propertyDefinition.ConvertToDisplayString(data1.element.value, true, true);
        BuilderFactory.Instance.Build(icon, data1.element.propertyDefinition.ImagePath, null, true, false);
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
    }
}

public class EquipmentBenefitComponentData : IComponentData
{
    public Benefits.BenefitValuePair element;

    public EquipmentBenefitComponentData(Benefits.BenefitValuePair element)
    {
        this.element = element;
    }
}
