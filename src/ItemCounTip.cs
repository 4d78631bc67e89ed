/*
 * Keeps a new-item marker in step with the bag: while enabled it listens to ItemBag's
 * OnNewItemChange and refreshes the marker on each event.
 */
using UnityEngine;

public class ItemCounTip : MonoBehaviour
{
    public GameObject newItem;
    public UILabel count;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        AddEventHandler();
    }

    private void AddEventHandler()
    {
        ItemBag.Instance.OnNewItemChange += Refresh;
    }

    private void RemoveEventHandler()
    {
        ItemBag.Instance.OnNewItemChange -= Refresh;
    }

    void Refresh()
    {
        // The marker is updated only once the game engine is ready, but the count label is cleared
        // on every call.
        if (GameEngine.IsReady())
        {
            NGUITools.SetActive(newItem, ItemBag.Instance.HadNewItems());
        }
        count.text = string.Empty;
    }

    void OnDisable()
    {
        RemoveEventHandler();
    }
}
