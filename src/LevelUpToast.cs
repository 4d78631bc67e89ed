/*
 * Fills a toast with plain text; playing it spawns an effect under the toast, sets that effect's
 * render order behind the label, and after two seconds deletes the effect and sets played so the
 * manager moves on.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class LevelUpPara
{
    public string titleId;
}

public class LevelUpToast : ToastDialog
{
    const string vfxPath = "Prefab/VFX/exp01";
    public UILabel content;

    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }

    public override void SeedData(object args)
    {
        content.text = args as string;
    }

    public override void Play()
    {
        isplaying = true;
        StartCoroutine(Animation());
    }

    IEnumerator Animation()
    {
        // The handle returned here is the only way to delete this effect once the wait ends.
        long fxHandle = VfxManager.Instance.CreateAndPlay(vfxPath, transform);
        RenderQueueModifier modifier = GetComponentInChildren<RenderQueueModifier>();
        modifier.m_target = content;
        modifier.m_type = RenderQueueModifier.RenderType.BACK;
        yield return new WaitForSeconds(2f);
        VfxManager.Instance.Delete(fxHandle);
        isplaying = false;
        played = true;
    }

}
