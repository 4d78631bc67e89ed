/*
 * Spawns a copy of the spirit prefab under its own transform, resets its local position and scale,
 * and hands it the text to display.
 */
using UnityEngine;

public class SpiritDecreaseController : MonoBehaviour
{
    [SerializeField]
    private GameObject m_SpiritPrefab;

    public void Add(string spirit)
    {
        GameObject go = Utils.DuplicateGOB(m_SpiritPrefab, this.transform);
        go.SetActive(true);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        SpiritDecrease decrease = go.GetComponent<SpiritDecrease>();
        decrease.spirit = spirit;
    }
}
