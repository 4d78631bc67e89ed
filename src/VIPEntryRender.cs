/*
 * Fills one VIP bonus row from an Effect: icon, name and value. A Property takes precedence; a
 * Privilege instead shows unlocked when its modifier is positive and locked otherwise. With
 * neither, the icon and labels stay as they were. The increase marker is toggled only when one is
 * assigned, and OnDispose releases the icon loaded here.
 */
using UnityEngine;

public class VIPEntryRender : MonoBehaviour
{

    public UITexture iconTexture;
    public UILabel descriptionLabel;
    public UILabel valueLabel;
    public GameObject increaseGameobject;

    public void Init(Effect effect, bool showIncrease)
    {
        if (effect.Property != null)
        {
            BuilderFactory.Instance.HandyBuild((UIWidget)iconTexture, (string)effect.Property.ImagePath, (System.Action<bool>)null, true, false, string.Empty);
            descriptionLabel.text = effect.Property.Name;
            valueLabel.text = effect.FormattedModifier;
        }
        else if (effect.Privilege != null)
        {
            BuilderFactory.Instance.HandyBuild((UIWidget)iconTexture, (string)effect.Privilege.ImagePath, (System.Action<bool>)null, true, false, string.Empty);
            descriptionLabel.text = effect.Privilege.Name;
            valueLabel.text = (effect.Modifier > 0f ? Utils.XLAT("id_unlocked") : Utils.XLAT("id_locked"));
        }
        if(increaseGameobject)
        {
            increaseGameobject.SetActive(showIncrease);
        }
    }

    public void OnDispose()
    {
        BuilderFactory.Instance.Release(iconTexture);
    }
}
