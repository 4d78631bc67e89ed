// Stand-in for the Vibration plugin (Vibration.Vibrate): a machine with no vibrator; it logs each call.
using UnityEngine;

public static class Vibration
{
    public static void Vibrate()
    {
        Debug.Log("Vibration.Vibrate");
    }
}
