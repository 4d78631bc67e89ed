/*
 * Holds nine inspector-editable integers that default to 0 through 8. The class has no methods.
 */
using UnityEngine;

public class RewardItemIndex : MonoBehaviour
{

    public int clickIndex0 = 0;
    public int clickIndex1 = 1;
    public int clickIndex2 = 2;
    public int clickIndex3 = 3;
    public int clickIndex4 = 4;
    public int clickIndex5 = 5;
    public int clickIndex6 = 6;
    public int clickIndex7 = 7;
    public int clickIndex8 = 8;
}
