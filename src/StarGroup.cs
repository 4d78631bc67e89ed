/*
 * Shows a star count either as up to five individual stars or, above five, as a single star with
 * an "x" count label. SetCount redraws only when the count changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarGroup : MonoBehaviour
{
    private const int MAX_STAR = 5;
    public GameObject multStars;
    public UILabel count;
    private bool init;
    public GameObject noramls;
    public GameObject[] stars;

    /// <summary>
    /// Starts at -1 so the first SetCount call always redraws, including for a count of zero.
    /// </summary>
    private int currentCount = -1;
    private List<GameObject> list = new List<GameObject>();

    void Start()
    {
        if (!init)
        {
            init = true;
        }
    }

    public void SetCount(int startCount)
    {
        if (currentCount == startCount)
            return;

        Clear();
        currentCount = startCount;
        // A count above MAX_STAR switches to the compact form, so 7 shows as "x7". Otherwise the
        // first count stars are shown and the rest, up to index 4, are hidden, which needs at
        // least five entries in stars.
        if (currentCount > MAX_STAR)
        {
            NGUITools.SetActive(noramls, false);
            NGUITools.SetActive(multStars, true);
            NGUITools.SetActive(count.gameObject, true);
            count.text = "x" + currentCount.ToString();
           
        }
        else
        {
            NGUITools.SetActive(multStars, false);
            NGUITools.SetActive(noramls, true);
            NGUITools.SetActive(count.gameObject, false);
            for (int i = 0; i < currentCount; i++)
            {
                var star = stars[i];
                NGUITools.SetActive(star, true);
            }
            for (int i = currentCount; i < MAX_STAR; i++)
            {
                var star = stars[i];
                NGUITools.SetActive(star, false);
            }
        }
    }

    private void Clear()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            var star = stars[i];
            NGUITools.SetActive(star, false);
        }
    }
}
