/*
 * Draws the room view with two room objects, a source for the room being left and a target for the
 * room being entered, and animates between them. Each object is instantiated from the room
 * background path in its floor's config and is rebuilt only when that path changes. In Scroll
 * mode, PlayAnimation picks a slide or zoom from the floor and coordinate differences; in
 * FadeOutIn mode it cross-fades. The optional callback runs 0.3 s after the start. Shake and
 * ground queries act on the target room.
 */
using System.Collections;
using UnityEngine;

public class MazeRoomAnimation : MonoBehaviour
{
    public enum AnimationMode
    {
        Scroll,
        FadeOutIn
    }

    private const float ANIM_DURATION = 0.3f;
    /// <summary>
    /// Local y of a centred room. On a floor change the target starts at 472 - 966 = -494, and the
    /// source ends at 472 + 966 = 1438.
    /// </summary>
    private const float ORIGION_Y = 472f;
    private const float HEIGHT = 966f;
    private const float SCREEN_CENTER_X = 0f;
    private const float ORIGION_SCALE = 1f;
    /// <summary>
    /// The zoom extents: a room entered forward grows from 0.6 to 1 while the one it leaves grows
    /// from 1 to 1.4, and backward reverses this.
    /// </summary>
    private const float TARGET_SCALE = 1.4f;
    private const float CHANGE_SCALE = 0.6f;
    private const float ORIGION_ALPHA = 1f;
    private const float TARGET_ALPHA = 0f;

    [SerializeField]
    private MazeRoomItem _sourceRoomItem;

    [SerializeField]
    private MazeRoomItem _targetRoomItem;

    /// <summary>
    /// Background path of the object currently in each slot, compared on the next request to avoid
    /// re-instantiating the same room.
    /// </summary>
    private string _sourceRoomResource;
    private string _targetRoomResource;

    public void Start()
    {
    }

    /// <summary>
    /// Both slots share this method through ref parameters. When the path differs, the old object
    /// is destroyed and the asset is loaded, cloned and unloaded at once, keeping only the clone.
    /// The clone is placed at the local origin with unit scale and fitted horizontally.
    /// </summary>
    private void CreateRoomItem(Room room, ref string currentResource, ref MazeRoomItem roomItem)
    {
        DungeonMainStaticInfo config = ConfigManager.inst.DB_DungeonMain.Get(room.FloorInternalId);
        if (roomItem == null || currentResource != config.RoomBackgroundPath)
        {
            currentResource = config.RoomBackgroundPath;
            if (roomItem)
            {
                Destroy(roomItem.gameObject);
            }
            GameObject template = Instantiate(AssetManager.Instance.Load(currentResource)) as GameObject;
            AssetManager.Instance.UnLoadAsset(currentResource);
            template.transform.SetParent(transform);
            template.transform.localPosition = Vector3.zero;
            template.transform.localScale = Vector3.one;
            roomItem = template.GetComponent<MazeRoomItem>();
            roomItem.FitHorizonal();
        }
    }

    /// <summary>
    /// Only the target slot is updated; this shows the room just arrived in.
    /// </summary>
    public void SetCurrentRoomData(Room room)
    {
        CreateRoomItem(room, ref _targetRoomResource, ref _targetRoomItem);
        _targetRoomItem.SetRoom(room);
    }

    /// <summary>
    /// Both slots are rebuilt and bound before choosing the animation. In Scroll mode the checks
    /// run in priority order: a floor increase, then x, then y. For example, (1, 2) to (2, 2) on
    /// the same floor slides right. A floor decrease has no case of its own, and if nothing differs
    /// no motion plays, though the callback is still scheduled.
    /// </summary>
    public void PlayAnimation(Room source, Room target, System.Action callback = null, AnimationMode animationMode = AnimationMode.Scroll)
    {
        CreateRoomItem(source, ref _sourceRoomResource, ref _sourceRoomItem);
        CreateRoomItem(target, ref _targetRoomResource, ref _targetRoomItem);

        _sourceRoomItem.SetRoom(source);
        _targetRoomItem.SetRoom(target);
        if (animationMode == AnimationMode.Scroll)
        {
            if (source.Floor < target.Floor)
            {
                AudioManager.Instance.PlaySound("sfx_dragon_knight_floor_exit", false);
                PlayDownAnimation(source, target);
            }
            else if (source.RoomX < target.RoomX)
            {
                AudioManager.Instance.PlaySound("sfx_dragon_knight_move", false);
                PlayRightAnimation(source, target);
            }
            else if (source.RoomX > target.RoomX)
            {
                AudioManager.Instance.PlaySound("sfx_dragon_knight_move", false);
                PlayLeftAnimation(source, target);
            }
            else if (source.RoomY < target.RoomY)
            {
                AudioManager.Instance.PlaySound("sfx_dragon_knight_move", false);
                PlayForwardAnimation(source, target);
            }
            else if (source.RoomY > target.RoomY)
            {
                AudioManager.Instance.PlaySound("sfx_dragon_knight_move", false);
                PlayBackwardAnimation(source, target);
            }
        }
        else if (animationMode == AnimationMode.FadeOutIn)
        {
            StartCoroutine(PlayFadeOutInAnimation(source, target));
        }
        // The callback timer runs separately from the tweens and starts at the same moment.
        StartCoroutine(AnimationCallbackCoroutine(callback));
    }

    private IEnumerator AnimationCallbackCoroutine(System.Action callback)
    {
        yield return new WaitForSeconds(ANIM_DURATION);
        if (callback != null)
        {
            callback();
        }
    }

    public Transform GetRoomGroundTransform()
    {
        if (_targetRoomItem)
        {
            return _targetRoomItem.GetShakeRoot();
        }
        return null;
    }

    public void ShakeRoom()
    {
        if (_targetRoomItem)
        {
            _targetRoomItem.Shake();
        }
    }

    public void SmallShakeRoom()
    {
        if (_targetRoomItem)
        {
            _targetRoomItem.SmallShakeRoom();
        }
    }

    public MazeRoomItem GetTargetRoomItem()
    {
        return _targetRoomItem;
    }

    public void SetSourceRoomEnabled(bool enabled)
    {
        if (_sourceRoomItem)
        {
            _sourceRoomItem.gameObject.SetActive(enabled);
        }
    }

    /// <summary>
    /// The source fades out over 0.3 s while the target waits at alpha 0, then the target fades in
    /// over another 0.3 s. The full fade takes 0.6 s, although the callback fires at 0.3 s.
    /// </summary>
    protected IEnumerator PlayFadeOutInAnimation(Room source, Room target)
    {
        SetSourceRoomEnabled(true);
        _sourceRoomItem.SetPosition(SCREEN_CENTER_X, ORIGION_Y);
        _sourceRoomItem.SetScale(ORIGION_SCALE);
        _sourceRoomItem.SetAlpha(ORIGION_ALPHA);
        _sourceRoomItem.AlphaTo(ORIGION_ALPHA, TARGET_ALPHA, ANIM_DURATION);
        _targetRoomItem.SetPosition(SCREEN_CENTER_X, ORIGION_Y);
        _targetRoomItem.SetScale(ORIGION_SCALE);
        _targetRoomItem.SetAlpha(TARGET_ALPHA);
        yield return new WaitForSeconds(ANIM_DURATION);
        _targetRoomItem.AlphaTo(TARGET_ALPHA, ORIGION_ALPHA, ANIM_DURATION);
    }

    /// <summary>
    /// Simulates walking in: the source zooms past the viewer and fades, while the target grows
    /// into place.
    /// </summary>
    protected void PlayForwardAnimation(Room source, Room target)
    {
        SetSourceRoomEnabled(true);
        _sourceRoomItem.SetPosition(SCREEN_CENTER_X, ORIGION_Y);        
        _sourceRoomItem.AlphaTo(ORIGION_ALPHA, TARGET_ALPHA, ANIM_DURATION);
        _sourceRoomItem.ScaleTo(ORIGION_SCALE, TARGET_SCALE, ANIM_DURATION);
        _targetRoomItem.SetPosition(SCREEN_CENTER_X, ORIGION_Y);
        _targetRoomItem.AlphaTo(TARGET_ALPHA, ORIGION_ALPHA, ANIM_DURATION);
        _targetRoomItem.ScaleTo(CHANGE_SCALE, ORIGION_SCALE, ANIM_DURATION);
    }

    protected void PlayBackwardAnimation(Room source, Room target)
    {
        SetSourceRoomEnabled(true);
        _sourceRoomItem.SetPosition(SCREEN_CENTER_X, ORIGION_Y);
        _sourceRoomItem.AlphaTo(ORIGION_ALPHA, TARGET_ALPHA, ANIM_DURATION);
        _sourceRoomItem.ScaleTo(ORIGION_SCALE, CHANGE_SCALE, ANIM_DURATION);
        _targetRoomItem.SetPosition(SCREEN_CENTER_X, ORIGION_Y);
        _targetRoomItem.AlphaTo(TARGET_ALPHA, ORIGION_ALPHA, ANIM_DURATION);
        _targetRoomItem.ScaleTo(TARGET_SCALE, ORIGION_SCALE, ANIM_DURATION);
    }

    /// <summary>
    /// The source slides from the centre to +RoomXRange while the target enters from -RoomXRange.
    /// Both stay opaque at scale 1.
    /// </summary>
    protected void PlayLeftAnimation(Room source, Room target)
    {
        SetSourceRoomEnabled(true);
        _sourceRoomItem.MoveTo(SCREEN_CENTER_X, ORIGION_Y, _sourceRoomItem.RoomXRange, ORIGION_Y, ANIM_DURATION);
        _sourceRoomItem.SetAlpha(ORIGION_ALPHA);
        _sourceRoomItem.SetScale(ORIGION_SCALE);
        _targetRoomItem.MoveTo(-_targetRoomItem.RoomXRange, ORIGION_Y, SCREEN_CENTER_X, ORIGION_Y, ANIM_DURATION);
        _targetRoomItem.SetAlpha(ORIGION_ALPHA);
        _targetRoomItem.SetScale(ORIGION_SCALE);
    }

    /// <summary>
    /// Mirror of the left slide: the source leaves to -RoomXRange and the target enters from
    /// +RoomXRange.
    /// </summary>
    protected void PlayRightAnimation(Room source, Room target)
    {
        SetSourceRoomEnabled(true);
        _sourceRoomItem.MoveTo(SCREEN_CENTER_X, ORIGION_Y, -_sourceRoomItem.RoomXRange, ORIGION_Y, ANIM_DURATION);
        _sourceRoomItem.SetAlpha(ORIGION_ALPHA);
        _sourceRoomItem.SetScale(ORIGION_SCALE);
        _targetRoomItem.MoveTo(_targetRoomItem.RoomXRange, ORIGION_Y, SCREEN_CENTER_X, ORIGION_Y, ANIM_DURATION);
        _targetRoomItem.SetAlpha(ORIGION_ALPHA);
        _targetRoomItem.SetScale(ORIGION_SCALE);
    }

    /// <summary>
    /// The source slides up by one HEIGHT while the target rises from one HEIGHT below into the
    /// centre.
    /// </summary>
    protected void PlayDownAnimation(Room source, Room target)
    {
        SetSourceRoomEnabled(true);
        _sourceRoomItem.MoveTo(SCREEN_CENTER_X, ORIGION_Y, SCREEN_CENTER_X, ORIGION_Y + HEIGHT, ANIM_DURATION);
        _sourceRoomItem.SetAlpha(ORIGION_ALPHA);
        _sourceRoomItem.SetScale(ORIGION_SCALE);
        _targetRoomItem.MoveTo(SCREEN_CENTER_X, ORIGION_Y - HEIGHT, SCREEN_CENTER_X, ORIGION_Y, ANIM_DURATION);
        _targetRoomItem.SetAlpha(ORIGION_ALPHA);
        _targetRoomItem.SetScale(ORIGION_SCALE);
    }
}
