/*
 * Shows a given text in one label, replaced on each UpdateUI.
 */
using UnityEngine;

public class BlockEntryView : MonoBehaviour
{


	public UILabel contentLabel;

    public void UpdateUI(string content)
    {
        contentLabel.text = content;
    }
}
