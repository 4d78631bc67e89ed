/*
 * Holds an Icon and a UIButton reference, both assigned in the Unity inspector.
 */
using UnityEngine;

public class CommunityTemplate : MonoBehaviour
{
    public Icon icon;
    public UIButton button;
}
