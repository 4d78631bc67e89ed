/// <summary>
/// Lazily created singleton that plays an EffectData by building the path from the fixed VFX folder
/// and the effect's resource name, then spawning it through VfxManager as a SimpleVfx. The world
/// position is turned into the PvP map's local space as the offset, the duration is set, and the
/// effect is parented to the map. An empty name plays nothing.
/// </summary>
public class EffectPlayManager
{
    private const string RESOURCE_PATH = "Prefab/VFX/SkillEffect";

   private static EffectPlayManager _instance;
    public static EffectPlayManager inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EffectPlayManager();
            }
            return _instance;
        }
    }
    public void Init()
    {
    }
    public void Dispose()
    {
    }
    public void Play(EffectData data)
    {
        string effectName = data.GetEffectResourceName();
        if (!string.IsNullOrEmpty(effectName))
        {
            SimpleVfx effect = VfxManager.Instance.Create(string.Format("{0}/{1}", RESOURCE_PATH, effectName)) as SimpleVfx;
            effect.offset = PVPSystem.Instance.Map.transform.InverseTransformPoint(data.GetPosition());
            effect.duration = data.GetDuration();
            effect.Play(PVPSystem.Instance.Map.transform);
        }
        else
        {
        }
    }
}
