/*
 * Shows the player's dragon in the city view. Init builds a DragonView from the player's dragon
 * data, loads it asynchronously and mounts it under the given root. It also subscribes to dragon
 * database changes and shows or hides the view depending on MarchId. When the view goes from
 * Loaded to Displayed, it fires the "EnterCity" trigger, raises the sorting order and invokes
 * onDragonLoaded. Database changes for the player's own uid reload the view, but only in city
 * mode. Dispose undoes both subscriptions.
 */
using UnityEngine;
using DB;

[ExecuteInEditMode]
public class DragonCityAnimationController : MonoBehaviour
{
    DragonView dragonView;
    public Transform dragonViewRoot;

    /// <summary>
    /// Receives the dragonViewRoot field, not the transform that was passed to Init.
    /// </summary>
    public System.Action<Transform> onDragonLoaded;

    public DragonView DragonView
    {
        get { return dragonView; }
    }

    ZScaleAnimation scalar;
    string _curAnimationName;

    public void Init(Transform dragonViewRoot)
    {
        DragonViewData dvd = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 0);
        dragonView = new DragonView();

        dragonView.OnStateChange += OnDragonViewStateChange;
        
		dragonView.LoadAsync(dvd,true, (bool ret, Object asset) =>
        {
            if (ret)
            {
                // Mounts under the Init parameter, while the render layer is taken from the
                // dragonViewRoot field.
                dragonView.Mount(dragonViewRoot.transform, Vector3.zero, Quaternion.Euler(Vector3.one), Vector3.one);
                dragonView.SetRendererLayer(this.dragonViewRoot.gameObject.layer);
            }
        });

        _curAnimationName = null;
        scalar = GetComponent<ZScaleAnimation>();

        DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
        if (PlayerData.inst.dragonData != null)
        {
            // The view is shown only when MarchId is 0 and hidden for any other value.
            if (PlayerData.inst.dragonData.MarchId == 0)
            {
                dragonView.Show();
            }
            else
            {
                dragonView.Hide();
            }
        }
    }

    private void OnDragonDataChanged(long id)
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
            return;
        if (PlayerData.inst.uid == id)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        if (PlayerData.inst.dragonData != null)
        {
            DragonViewData dvd = DragonUtils.GetDragonViewData(PlayerData.inst.dragonData, 0);
            dragonView.LoadAsync(dvd, true, (bool ret, Object asset) =>
            {
                // Plays "StandBy" on this object's Animator whether or not the load succeeded.
                GetComponent<Animator>().Play("StandBy");
                if (PlayerData.inst.dragonData.MarchId == 0)
                {
                    dragonView.Show();
                }
                else
                {
                    dragonView.Hide();
                }
            });
        }
    }

    void OnDragonViewStateChange(SpriteView.State arg1, SpriteView.State arg2)
    {
        if (arg1 == SpriteView.State.Loaded && arg2 == SpriteView.State.Displayed)
        {
            dragonView.SetAnimationStateTrigger("EnterCity");
            dragonView.MainRenderer.sortingOrder = 200;
            if (onDragonLoaded != null)
            {
                onDragonLoaded(this.dragonViewRoot);
            }
        }
    }

    void DragonView_OnAnimationEvent(AnimationEvent obj)
    {
        if (dragonView.animator == null)
            return;

        if (!string.IsNullOrEmpty(obj.stringParameter) && !string.Equals(_curAnimationName, obj.stringParameter))
        {
            // A floatParameter of 0 or less falls back to a 0.1 s cross-fade. An event naming the
            // current animation is ignored.
            dragonView.animator.CrossFade(obj.stringParameter, (obj.floatParameter <= 0f)?0.1f:obj.floatParameter);
            _curAnimationName = obj.stringParameter;
        }
    }

    void ConcubinesSelector(AnimationEvent obj)
    {
        // Random.Range with int arguments excludes the upper bound, so the index is 1 to 100.
        int index = UnityEngine.Random.Range(1, 101);
        GetComponent<Animator>().SetInteger("concubines", index);
    }

    public void Dispose()
    {
        _curAnimationName = null;
        dragonView.OnStateChange -= OnDragonViewStateChange;
        DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
        dragonView.Dispose();
    }

    void Update()
    {
        // ExecuteInEditMode makes this run in the editor as well. Each frame it copies the
        // ZScaleAnimation scale onto the dragon view.
        if (null != scalar)
        {
            dragonView.SetScale(scalar.GetScale());
        }
    }
}
