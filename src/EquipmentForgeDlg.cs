using UI;

/// <summary>
/// The hero's forge: the scrolls the player holds, with the chosen one ready to forge.
/// </summary>
public class EquipmentForgeDlg : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public BagType bagType = BagType.Hero;
        /// <summary>
        /// The scroll chosen when the forge opens; 0 for the first.
        /// </summary>
        public int currentSelectInfoID;
    }

    public ScrollContent scrollContent;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        BagType bagType = param != null ? param.bagType : BagType.Hero;
        scrollContent.Init(bagType);
        if (param != null && param.currentSelectInfoID != 0)
            scrollContent.ViewScroll(param.currentSelectInfoID);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        scrollContent.Dispose();
    }
}
