/*
 * Unity component whose Awake is empty, so it runs no code of its own.
 */
using UnityEngine;

public class ScreenAdjust : MonoBehaviour
{
	void Awake()
	{
	}
}
