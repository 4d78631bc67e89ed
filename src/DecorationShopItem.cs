/*
 * Component that only exposes an Icon field for assignment in the inspector.
 */
using UnityEngine;

public class DecorationShopItem : MonoBehaviour
{
	public Icon icon;
}
