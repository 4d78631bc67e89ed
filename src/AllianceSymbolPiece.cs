/*
 * Carries a symbol piece's position in its sprite array, set by the piece panel.
 */
using UnityEngine;

public class AllianceSymbolPiece : MonoBehaviour
{
    public int index = -1;
}
