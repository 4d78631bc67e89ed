/*
 * Plays the visual effect of power flying from a building to the power display in the HUD. Shoot
 * places one shared effect object under the 2D UI camera at the start position and converts the
 * target into that camera's local space. It then attaches a Shooter that moves the effect there.
 * When the flight ends, the Shooter is removed and OnPowerSfxComplete runs. The effect object is
 * loaded and created only once and then reused, through the flySfx field.
 */
using UnityEngine;

/// <summary>
/// The power the collected troops bring: it flies from the building to the HUD's power value,
/// which then plays its gain (OnPowerSfxComplete).
/// </summary>
public partial class BarracksManager
{
    private const string POWER_FLY_PATH = "Prefab/VFX/fx_power_fly";

    private void Shoot(Transform source, Transform target)
    {
        Camera uiCamera = UIManager.inst.ui2DCamera;
        // Without a source, a target or a UI camera, nothing is played and OnPowerSfxComplete is
        // never called.
        if (source == null || target == null || uiCamera == null)
            return;
        // The prefab is loaded and instantiated only on the first shot; if loading fails, that
        // shot is skipped.
        if (flySfx == null)
        {
            GameObject prefab = AssetManager.Instance.HandyLoad(POWER_FLY_PATH) as GameObject;
            if (prefab == null)
                return;
            flySfx = Object.Instantiate(prefab) as GameObject;
        }
        // Parenting the effect under the UI camera makes its local position camera space, which is
        // the same space as the end point below.
        flySfx.transform.parent = uiCamera.transform;
        flySfx.transform.localScale = Vector3.one;
        flySfx.transform.localPosition = GetBeginPosition(source);
        flySfx.SetActive(true);

        Vector3 end = uiCamera.transform.InverseTransformPoint(target.position);
        // Z is zeroed so that the flight stays in the camera plane.
        end.z = 0;
        float distance = Vector3.Distance(flySfx.transform.localPosition, end);
        Shooter shooter = flySfx.AddComponent<Shooter>();
        Shooter.ShooterPara para = new Shooter.ShooterPara();
        para.go = flySfx;
        para.begin = flySfx.transform.localPosition;
        para.end = end;
        para.initspeed = Vector3.zero;
        para.absorbBaseSpeed = distance;
        // The distance serves as both base speed and acceleration, so longer flights start faster
        // and speed up more.
        para.absorbAcceleration = distance;
        para.onFinished = () =>
        {
            // A new Shooter is added on every shot, and each one is destroyed here when it
            // finishes.
            Object.Destroy(shooter);
            OnPowerSfxComplete();
        };
        shooter.Shoot(para);
    }
}
