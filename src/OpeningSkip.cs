/*
 * Skips the opening. It records the skip in player prefs, removes the first UI object under the 2D
 * camera if there is one, terminates the cinematic manager and destroys the skip button.
 */
using UnityEngine;
using UI;

public class OpeningSkip : MonoBehaviour
{
    public void OnClick()
    {
        PlayerPrefsEx.SetInt("openingcinematic", 1);

        int childCount = UIManager.inst.ui2DCamera.transform.childCount;
        if (childCount > 0)
        {
            Transform tf = UIManager.inst.ui2DCamera.transform.GetChild(0);
            tf.parent = null;
            GameObject.Destroy(tf.gameObject);
        }

        OpeningCinematicManager.Instance.Terminate();
        GameObject.Destroy(gameObject);
    }

}
