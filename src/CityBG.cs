/*
 * Moves the city camera to a fixed starting local position when Init is called, and does nothing
 * if the UI manager or its city camera is missing.
 */
using UnityEngine;
using UI;

public class CityBG : MonoBehaviour
{
    public Vector3 initCameraPosition = new Vector3(-683280, 1894185, 1);
    public void Init()
    {
        if (UIManager.inst != null && UIManager.inst.cityCamera != null)
        {
            CityCamera cityCam = UIManager.inst.cityCamera;
            if (cityCam)
            {
                cityCam.transform.localPosition = initCameraPosition;
            }
        }
    }
}
