using UnityEngine;

/// <summary>
/// The vault's model in the city: its door, the effects of the door and of the coins, and the
/// coin the player taps to open the vault.
/// </summary>
public class Treasury : MonoBehaviour
{
    public Animator doorAnimator;
    public GameObject doorEffect;
    public GameObject coinEffect;

    public event System.Action onCoinClicked;

    /// <summary>
    /// NGUI's tap on the coin.
    /// </summary>
    void OnClick()
    {
        if (onCoinClicked != null)
            onCoinClicked();
    }
}
