using UnityEngine;

/// <summary>
/// Floating "used item" message that drifts upward and destroys itself.
/// </summary>
public class UsedTips : MonoBehaviour
{
    public UILabel labelMsg;

    // Use this for initialization
    void Start ()
    {
        
    }

    // Update is called once per frame
    void Update ()
    {
        // Rises 0.2 world units per second, independent of frame rate.
        transform.Translate(Vector3.up * Time.deltaTime * 0.2f);
    }

    public void SetContent(string msg, Vector3 pos)
    {
        labelMsg.text = string.Format("You successfully used a {0}", msg);
        transform.position = pos;
        gameObject.SetActive(true);
        Destroy(gameObject, 3.0f);
    }
}
