/*
 * Shows one shop entry's time and gold; gold must be integer text for int.Parse.
 */
using UnityEngine;

public class BuildQueueShopItem : MonoBehaviour
{
    public UILabel time;
    public UILabel gold;
    public int index;
    
    public void UpdateUI(string time, string gold, int index)
    {
        this.time.text = time;
        Utils.SetPriceToLabel(this.gold, int.Parse(gold));
        this.index = index;
    }
}
