/*
 * Lays out the altar's reward slots evenly on a circle, turns them each frame and orders their
 * draw depth by height. Init reads the slot count from the item, takes slot objects from a pool
 * and places them, and UpdateUI later refills them with reward ids. Setting Status to Animating
 * starts a two-second tween that moves the radius toward endRadius and raises the angular speed
 * from 0.5 to 20. At the end of the tween the object is deactivated and the end handler is called.
 * The dialog assigns all three handler delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AltarSummonOrbitController : MonoBehaviour
{
    public enum OrbitStatus
    {
        None,
        Idle,
        Animating
    }
    
    public Transform _root;
    
    public Camera _camera;
    
    public AltarSummonItemComponent _template;
    
    public Action onItemClickHandler;
    
    public Action onAnimationStartHandler;
    
    public Action onAnimationEndHandler;
    
    /// <summary>
    /// Starts as None, so Update does nothing until SetupUI sets it to Idle.
    /// </summary>
    private OrbitStatus status;
    
    /// <summary>
    /// radius and angularSpeed are the live values the tween changes; Init restores them from the
    /// start copies.
    /// </summary>
    private float radius = 800f;
    
    private float startRaduis = 800f;
    
    private float endRadius;
    
    private float angularSpeed = 0.5f;
    
    private float startAngularSpeed = 0.5f;
    
    private float endAngularSpeed = 20f;
    
    private List<AltarSummonItemComponent> items = new List<AltarSummonItemComponent>();
    
    private List<float> angles = new List<float>();
    
    private GameObjectPool objectPool = new GameObjectPool();
    
    private int requiredSize;
    
    /// <summary>
    /// Static, so every instance shares one table; it is keyed by slot index and rebuilt in
    /// ResetItems and SetupUI.
    /// </summary>
    private static Dictionary<int, ItemDepthInfo> depthDict = new Dictionary<int, ItemDepthInfo>();
    
    private static List<ItemDepthInfo> depthList = new List<ItemDepthInfo>();
    public OrbitStatus Status
    {
        get
        {
            return this.status;
        }
        set
        {
            if (this.status == value)
            {
                // Assigning the current value returns early, so setting Animating twice does not
                // restart the tween.
                return;
            }
            
            this.status = value;
            
            if (this.status == OrbitStatus.Animating)
            {
                PlayAnimation();
            }
        }
    }
    
    private void Update()
    {
        
        if (this.status == OrbitStatus.None)
        {
            return;
        }
        
        //更新Depth
        UpdateDepth();
        //更新机会角度及位置
        for (int i = 0; i < requiredSize; i++)
        {
            // The angle advances by deltaTime times angularSpeed radians; at 0.5 rad/s a slot
            // circles once in about 12.6 s.
            angles[i] += Time.deltaTime * angularSpeed;
            AltarSummonItemComponent item = items[i];
            Vector3 pos = new Vector3();
            pos.x = radius * Mathf.Cos(angles[i]);
            pos.y = radius * Mathf.Sin(angles[i]);
            item.transform.localPosition = pos;
            
            // This depth was computed by UpdateDepth from the positions of the previous frame,
            // because UpdateDepth runs before the positions are moved.
            int depth = depthDict[item.id].depth;
            item.gameObject.GetComponent<UIPanel>().depth = depth;
        }
        
    }
    
    private void UpdateDepth()
    {
        depthList.Clear();
        for (int i = 0; i < requiredSize; i++)
        {
            // ItemDepthInfo is a class, so setting fields on this entry also changes the entry
            // stored in depthDict.
            var depthInfo = depthDict[items[i].id];
            depthInfo.height = items[i].transform.localPosition.y;
            depthList.Add(depthInfo);
        }
        
        // The sort puts the highest slot first. For example, heights 800, 0 and -800 get depths
        // 10, 11 and 12, so lower slots get larger depths and NGUI draws them over higher ones.
        depthList.Sort((x, y) =>
            {
                if (x.height < y.height)
                {
                    return 1;
                }
                else if (x.height > y.height)
                {
                    return -1;
                }
                return 0;
            });
        
        for (int i = 0; i < requiredSize; i++)
        {
            var depthInfo = depthList[i];
            depthInfo.depth = 10 + i;
        }
    }
    
    private void PlayAnimation()
    {
        // iTween calls OnAnimationUpdate by name each frame with the eased value from 0 to 1, and
        // OnAnimationComplete at the end, so those method names must not change.
        iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.easeInExpo,
                "onupdate", "OnAnimationUpdate", "oncomplete", "OnAnimationComplete", "time", 2.0f));
        if (onAnimationStartHandler != null)
        {
            onAnimationStartHandler();
        }
    }
    
    private void OnAnimationUpdate(float percent)
    {
        // Linear interpolation on the eased percent; at percent 0.5 the angular speed is 0.5 +
        // 19.5 × 0.5 = 10.25.
        radius = startRaduis + (endRadius - startRaduis) * percent;
        angularSpeed = startAngularSpeed + (endAngularSpeed - startAngularSpeed) * percent;
    }
    
    private void OnAnimationComplete()
    {
        // Deactivating the object also stops Update until Init activates it again.
        gameObject.SetActive(false);
        if (onAnimationEndHandler != null)
        {
            onAnimationEndHandler();
        }
    }
    
    #region ItemDepthInfo
    private class ItemDepthInfo
    {
        public int id;
        public float height;
        public int depth;
        
        public ItemDepthInfo(int id)
        {
            this.id = id;
            this.height = 0;
            this.depth = 0;
        }
    }
    #endregion
    
    /// <summary>
    /// 初始化界面
    /// </summary>
    public void Init(int itemId)
    {
        // requiredSize comes from the item's Param2; at 0 the layout loop never runs, so no
        // division by zero happens.
        requiredSize = AltarSummonHelper.GetRequiredSize(itemId);
        radius = startRaduis;
        angularSpeed = startAngularSpeed;
        // Reactivates the object, which OnAnimationComplete deactivated after an earlier summon.
        gameObject.SetActive(true);
        SetupUI();
    }
    
    private void SetupUI()
    {
        objectPool.Initialize(_template.gameObject, _root.gameObject);
        // Earlier slots go back to the pool and the lists are cleared, so indices restart at 0 and
        // depthDict.Add does not meet duplicate keys.
        ResetItems();
        for (int i = 0; i < requiredSize; i++)
        {
            GameObject go = objectPool.Allocate();
            go.transform.parent = _root;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            
            //计算每个物体的位置
            float angle = i * 2.0f * Mathf.PI / requiredSize;
            angles.Add(angle);
            Vector3 pos = new Vector3();
            pos.x = radius * Mathf.Cos(angle);
            pos.y = radius * Mathf.Sin(angle);
            go.transform.localPosition = pos;
            
            //初始化Item
            AltarSummonItemComponent itemComponent = go.GetComponent<AltarSummonItemComponent>();
            itemComponent.id = i;
            itemComponent.onItemClick = OnItemClick;
            // Empty data carries reward id 0, so slots start empty until a choice arrives.
            itemComponent.FeedData(new AltarSummonItemComponentData());
            items.Add(itemComponent);
            
            //记录depth
            var info = new ItemDepthInfo(i);
            depthDict.Add(i, info);
        }
        
        // Assigns the field directly, bypassing the setter, so no animation starts here.
        this.status = OrbitStatus.Idle;
    }
    
    public void UpdateUI(List<int> rewardIds)
    {
        // rewardIds must hold at least requiredSize entries, or the indexing throws.
        for (int i = 0; i < requiredSize; i++)
        {
            var comp = items[i];
            comp.FeedData(new AltarSummonItemComponentData() { rewardId = rewardIds[i] });
        }
    }
    
    private void ResetItems()
    {
        for (int i = 0, count = items.Count; i < count; i++)
        {
            AltarSummonItemComponent item = items[i];
            objectPool.Release(item.gameObject);
        }
        
        items.Clear();
        angles.Clear();
        depthDict.Clear();
    }
    
    private void OnItemClick()
    {
        if (onItemClickHandler != null)
        {
            onItemClickHandler();
        }
    }
}
