/*
 * Plays a guard skill on demand. Once an Animation and a GuardEventReceiver exist in the scene,
 * setting m_Play loads the skill file named by m_FileName, hands every parsed event to the
 * receiver and cross-fades to the skill's take.
 */
using UnityEngine;

public class SkillEditor : MonoBehaviour 
{
    public string m_FileName;
    public bool m_Play;

    private Animation m_Animation;
    private GuardEventReceiver m_Receiver;
    // Update is called once per frame
    void Update () 
    {
        // Keeps searching each frame until both objects are found; nothing plays before that.
        if (!m_Animation || !m_Receiver)
        {
            m_Animation = FindObjectOfType<Animation>();
            m_Receiver = FindObjectOfType<GuardEventReceiver>();
        }
        else
        {
            if (m_Play)
            {
                // Reset at once so a single toggle plays the skill only once.
                m_Play = false;

                string path = "Prefab/DragonKnight/Objects/NPCSKills/" + m_FileName;

                TextAsset asset = AssetManager.Instance.HandyLoad(path) as TextAsset;
                // A null parse result skips playback silently.
                GuardSkill skill = GuardSkillParser.Parse(m_Receiver.gameObject, asset);
                if (skill != null)
                {
                    for (int i = 0; i < skill.EventDataList.Count; ++i)
                    {
                        GuardEventData evt = skill.EventDataList[i];
                        m_Receiver.SetEventData(evt);
                    }

                    m_Animation.CrossFade(skill.Take);
                }
            }
        }
    }
}
