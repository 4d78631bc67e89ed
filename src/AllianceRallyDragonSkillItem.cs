/*
 * Holds a lev label and an icon texture for a dragon skill item; Clear does nothing.
 */
using UnityEngine;

public class AllianceRallyDragonSkillItem : MonoBehaviour
{
    public UILabel lev;
    public UITexture icon;

    public AllianceRallyDragonSkillItem()
    {
    }

    public void Clear()
    {
        
    }
}
