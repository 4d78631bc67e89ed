using UnityEngine;

/// <summary>
/// Scales the particle systems under its object to particleScale (their authored size is scale
/// 1): the particles' start size and speed, and the object itself when alsoScaleGameobject is
/// set. Changes to particleScale apply on the next frame; clearOldParticles drops the particles
/// already emitted at the old scale.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
    public float particleScale = 1f;

    public bool alsoScaleGameobject = true;

    public bool clearOldParticles = true;

    private float m_AppliedScale = 1f;

    private void Update()
    {
        if (particleScale <= 0f || Mathf.Approximately(particleScale, m_AppliedScale))
            return;
        float ratio = particleScale / m_AppliedScale;
        m_AppliedScale = particleScale;
        if (alsoScaleGameobject)
            transform.localScale = transform.localScale * ratio;
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].startSize *= ratio;
            systems[i].startSpeed *= ratio;
            if (clearOldParticles)
                systems[i].Clear(false);
        }
    }
}
