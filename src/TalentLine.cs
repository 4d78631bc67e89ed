/*
 * Places and rotates one connector line between two grid cells, stretching its sprite to the
 * distance between them. It can also show an overlay along the line. Each call first shows the
 * base line and hides the overlay.
 */
using UnityEngine;

public class TalentLine : MonoBehaviour {


    private Vector3 activeLineScale = new Vector3(50f, 0f, 0f);
    private Vector3 activeLinePosition = Vector3.zero;

    public Transform line;
    public UISprite lineSprite;
    public Transform lineActive;

    public bool active;

    public void SetPosition(int startX, int startY, int endX, int endY, bool isActive = false)
    {
        line.gameObject.SetActive(true);
        lineActive.gameObject.SetActive(false);

        Vector3 worldPosition;
        Vector3 worldScale;

        worldPosition.x = 0.5f * (endX + startX) * 230 + 400;
        worldPosition.y = (0.5f * (endY + startY) - 2f) * 180;

        worldPosition.z = 0f;
        worldScale.x = (endX - startX) * 230;
        worldScale.y = (endY - startY) * 180;

        worldScale.z = 0f;

        base.transform.localPosition = worldPosition;
        base.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(worldScale.y, worldScale.x) * Mathf.Rad2Deg);

        int length = (int)worldScale.magnitude;
        lineSprite.width = length;
        // The overlay's y scale becomes the line length and its x position half of it.
        activeLinePosition.x = (activeLineScale.y = length) / 2f;
        lineActive.gameObject.SetActive(isActive);

        if (isActive)
        {
            lineActive.localPosition = activeLinePosition;
            lineActive.localScale = activeLineScale;
        }        
    }
}
