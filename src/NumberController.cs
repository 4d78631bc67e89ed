/*
 * Spawns a floating number. Each Play call creates an instance of NumberPrefab under this
 * transform, activates it, and writes the text and colour into its TextMesh or UILabel.
 */
using UnityEngine;

public class NumberController : MonoBehaviour
{
    public GameObject NumberPrefab;

    public void Play(string text, Color color)
    {
        // Every call creates a new instance; nothing in this class removes it.
        GameObject number = Instantiate(NumberPrefab) as GameObject;

        number.SetActive(true);
        // Passing false keeps the prefab's local position, rotation and scale under the new
        // parent.
        number.transform.SetParent(transform, false);

        TextMesh textMesh = number.GetComponent<TextMesh>();
        if(textMesh)
        {
            textMesh.text = text;
            textMesh.color = color;
        }

        UILabel label = number.GetComponent<UILabel>();
        if (label)
        {
            label.text = text;
            label.color = color;
        }
    }
}
