/*
 * Fills one claim row in a chest popup with the member's name, the gold received and the luckiest
 * marker. Every background sprite takes _bgColorForSelf when the row's uid is the current
 * player's, and _bgColorForOthers otherwise.
 */
using UnityEngine;

public class ChestReceiveDetailItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _LabelPlayerName;
    [SerializeField]
    private GameObject _RootLuckiest;
    [SerializeField]
    private UILabel _LabelGetCount;

    [SerializeField]
    private Color _bgColorForOthers;
    [SerializeField]
    private Color _bgColorForSelf;
    [SerializeField]
    private UISprite[] _allSpriteBackground;

    /// <summary>
    /// All fields are overwritten on every call, so a row can be reused for another member.
    /// </summary>
    public void SetData(long uid, string playerName, int receivedCount, bool isLuckiest)
    {
        _LabelPlayerName.text = playerName;
        _LabelGetCount.text = receivedCount.ToString();
        _RootLuckiest.SetActive(isLuckiest);

        if(uid == PlayerData.inst.uid)
        {
            foreach (var sprite in _allSpriteBackground)
            {
                sprite.color = _bgColorForSelf;
            }
        }
        else
        {
            foreach (var sprite in _allSpriteBackground)
            {
                sprite.color = _bgColorForOthers;
            }
        }
    }
}
