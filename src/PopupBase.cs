using UnityEngine;

/// <summary>
/// A popup that runs itself (opened by PopupManager.Open): it sets itself up once it is shown and
/// goes away when it closes.
/// </summary>
public class PopupBase : MonoBehaviour
{
    protected virtual void Start()
    {
        OnShowPopup();
    }

    public virtual void OnShowPopup()
    {
    }

    public virtual void OnClosePopup()
    {
    }

    public void Close()
    {
        OnClosePopup();
        Destroy(gameObject);
    }
}
