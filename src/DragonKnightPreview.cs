/*
 * Shows a rotatable dragon knight model for the chosen gender under this object.
 * InitializeCharacter swaps the model only when the gender changes and loads the prefab
 * asynchronously; Rotate spins whatever model is current.
 */
using UnityEngine;

public class DragonKnightPreview : MonoBehaviour 
{
    private const string MODEL_MALE_PATH = "Prefab/UI/DragonKnight/DragonKnightMale";
    private const string MODEL_FEMALE_PATH = "Prefab/UI/DragonKnight/DragonKnightFemale";

    public Light m_Light;
    private GameObject m_HeroInstance;
    private DragonKnightGender m_Gender = DragonKnightGender.Unknown;

    public void InitializeCharacter(DragonKnightGender gender)
    {
        if (m_Gender == gender)
        {
            return;
        }
        m_Gender = gender;

        if (m_HeroInstance)
        {
            GameObject.Destroy(m_HeroInstance);
            m_HeroInstance = null;
        }

        AssetManager.Instance.LoadAsync(ModelPath, (UnityEngine.Object o, bool ret) =>
        {
            try
            {
                GameObject loaded = o as GameObject;
                // A later call may change the gender before this load completes, so a stale load
                // is dropped instead of instantiated.
                if (m_Gender == gender)
                {
                    if (m_HeroInstance)
                    {
                        GameObject.Destroy(m_HeroInstance);
                    }
                    m_HeroInstance = GameObject.Instantiate(loaded) as GameObject;
                    m_HeroInstance.transform.parent = gameObject.transform;
                    // Zeroing the local transform puts the prefab exactly at this object's origin.
                    m_HeroInstance.transform.localPosition = Vector3.zero;
                    m_HeroInstance.transform.localRotation = Quaternion.identity;
                    m_HeroInstance.transform.localScale = Vector3.one;
                }
            }
            catch
            {
            }
            // The loaded asset is released after the instance is created or the load is dropped.
            AssetManager.Instance.UnLoadAsset(ModelPath);
        });
    }

    private string ModelPath
    {
        get
        {
            if (m_Gender == DragonKnightGender.Male)
            {
                return MODEL_MALE_PATH;
            }
            else if (m_Gender == DragonKnightGender.Female)
            {
                return MODEL_FEMALE_PATH;
            }
            // Unknown gender falls back to the male model.
            return MODEL_MALE_PATH;
        }
    }

    public void SetLightEnable(bool enable)
    {
        m_Light.gameObject.SetActive(enable);
    }

    public void Rotate(float angle)
    {
        if (m_HeroInstance)
        {
            Quaternion delta = Quaternion.Euler(0f, angle, 0f);
            // Multiplying the yaw on the left turns the model about its parent's vertical axis,
            // and turns build up across drags.
            m_HeroInstance.transform.localRotation = delta * m_HeroInstance.transform.localRotation;
        }
    }
}
