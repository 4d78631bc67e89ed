/*
 * MonoBehaviour whose Start and Update methods are empty.
 */
using UnityEngine;

public class ShopItemUIBase : MonoBehaviour 
{	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
