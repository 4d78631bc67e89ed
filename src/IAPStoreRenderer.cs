/*
 * Base for store views that redraw their contents on demand.
 */
using UnityEngine;
using DB;

public abstract class IAPStoreRenderer : MonoBehaviour
{
    public abstract void UpdateUI();
}
