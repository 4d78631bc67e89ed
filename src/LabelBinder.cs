/*
 * Writes each argument's ToString into the label at the same index; arguments beyond the length of
 * mLabels are ignored.
 */
using UnityEngine;

public class LabelBinder : MonoBehaviour
{
    public UILabel[] mLabels;

    public void SetLabels(params object[] list)
    {
        for(int i = 0;i<list.Length;i++)
        {
            if(i < mLabels.Length)
            {
                mLabels[i].text = list[i].ToString();
            }
        }
    }
}
