/*
 * Runs the battle show. AttackShowPara carries the target city's level, name and alliance code
 * plus the attacking dragon and troop table. The manager is created lazily; Startup stores the
 * parameters, and PlayAttackShow loads the board prefab, schedules a popup close after the board's
 * battletime, and adds terrain and the target city asynchronously. Once the city is in place, the
 * board's troops start. Troop and dragon controllers read Param back while building their models.
 * Terminate clears the running flag, tears down the city, board and skip button, and raises
 * onAttackShowTerminate.
 */
using UnityEngine;
using System.Collections;
using UI;

public class AttackShowPara
{
    public int targetLevel;
    public string targetName;
    public int targetAllianceCode;

    public DB.DragonInfo dragon;
    /// <summary>
    /// Unit id mapped to count; readers call ToString on both key and value and parse the count as
    /// an int.
    /// </summary>
    public Hashtable troops;
}


/// <summary>
/// 战斗动画管理器
/// </summary>
public class AttackShowManager : MonoBehaviour
{

    private const string boardpath = "Prefab/AnniversaryAttackShow/AttackShowBaseboard";
    private const string terrainpath = "Prefab/AnniversaryAttackShow/AttackShowTerrain";  //地形
    private const string citypath = "Prefab/AnniversaryAttackShow/AttackShowCity";        //城市	

    private const string skippath = "Prefab/AnniversaryAttackShow/AttackShowSkip";//跳过

    #region Getter/Setter

    private static AttackShowManager _instance = null;
    /// <summary>
    /// 战斗动画管理器
    /// </summary>
    public static AttackShowManager Instance
    {
        get
        {
            // The first access builds a new GameObject named AttackShowManager, with a DontDestroy
            // component next to this one.
            if (_instance == null)
            {
                GameObject go = new GameObject();
                _instance = go.AddComponent<AttackShowManager>();
                go.AddComponent<DontDestroy>();
                go.name = "AttackShowManager";

                if (null == _instance)
                {
                    throw new System.ArgumentException("AttackShowManager hasn't been created yet.");
                }
            }
            return _instance;
        }
    }

    private bool isRunning = false;
    /// <summary>
    /// 战斗动画播放标志
    /// </summary>
    public bool IsRunning
    {
        get { return isRunning; }
    }

    private AttackShowPara _para = null;
    /// <summary>
    /// 战斗动画播放参数
    /// </summary>
    public AttackShowPara Param
    {
        get { return _para; }
    }
    #endregion

    Coroutine _attackShowCoroutine = null;

    public AttackShowController board;/*Board*/
    GameObject skipBtn;//跳过动画
    AttackShowTargetCity _attackShowTargetCity = null;//目标UI

    /// <summary>
    /// 关闭动画界面的事件
    /// </summary>
    public System.Action onAttackShowTerminate = null;

    /// <summary>
    /// 开始播放动画 — 但可能还未播放成功 可能失败
    /// </summary>
    public System.Action onAttackShowBegin = null;

    /// <summary>
    /// 向外开放的播放战斗动画的接口
    /// </summary>
    /// <param name="para"></param>
    public void Startup(AttackShowPara para)
    {
        // A null para is ignored, leaving the previous Param and running flag as they were.
        if (para == null) return;
        _para = para;

        // The flag is set before loading so the async callbacks can check it; a Terminate before
        // the board arrives makes the callback drop the load.
        isRunning = true;
        PlayAttackShow();
    }

    /// <summary>
    /// 结束接口 任意条件下的立即结束
    /// </summary>
    public void Terminate()
    {
        isRunning = false;

        // bgm_city2 starts on every termination, whatever stage the show reached.
        AudioManager.Instance.PlayBGM("bgm_city2");

        //释放资源 - 停止动画
        if (null != _attackShowTargetCity)
        {
            _attackShowTargetCity.Dispose();
        }

        if (null != board)
        {
            board.Dispose();
            GameObject.Destroy(board.gameObject);
        }

        if (null != skipBtn)
        {
            skipBtn.transform.parent = null;
            GameObject.Destroy(skipBtn);
        }

        if (onAttackShowTerminate != null)
        {
            onAttackShowTerminate();
        }
    }

    /*特效播放*/
    public void PlayAttackShow()
    {
        AssetManager.Instance.LoadAsync(boardpath, (Object obj, bool ret) =>
        {
            // If the load finished after Terminate, the asset is released and nothing is built.
            if (!isRunning)
            {
                AssetManager.Instance.UnLoadAsset(boardpath);
                return;
            }
            GameObject go = Instantiate(obj) as GameObject;

            // The prefab asset is released right after instantiation; the instance itself stays.
            AssetManager.Instance.UnLoadAsset(boardpath);
            #region Show
            board = go.GetComponent<AttackShowController>();

            // After battletime seconds (10 by default on the board) the top popup is closed; the
            // handle is kept for StopAttackShowCoroutine.
            _attackShowCoroutine = Utils.ExecuteInSecs(board.battletime, delegate
            {
                UIManager.inst.CloseTopPopup();
            });
            #endregion
            #region Terrain
            // Terrain is added only while the environment setting is on; it is parented under the
            // board, so destroying the board removes it too.
            if (!SettingManager.Instance.IsEnvironmentOff)
            {
                AssetManager.Instance.LoadAsync(terrainpath, (objterrain, retterrain) =>
                {
                    GameObject goterrain = Utils.DuplicateGOB(objterrain as GameObject, go.transform);

                    goterrain.transform.localScale = Vector3.one;

                    AssetManager.Instance.UnLoadAsset(terrainpath);
                });
            }
            #endregion
            #region Target
            // The city is always loaded, and troops start through PlayAction only after it
            // arrives, so no march begins before the target city is fed.
            AssetManager.Instance.LoadAsync(citypath, (objcity, retcity) =>
            {
                GameObject goterrain = Utils.DuplicateGOB(objcity as GameObject, go.transform);
                goterrain.transform.localScale = Vector3.one;

                _attackShowTargetCity = goterrain.GetComponentInChildren<AttackShowTargetCity>();
                _attackShowTargetCity.FeedData(_para);

                board.PlayAction(1);
                AssetManager.Instance.UnLoadAsset(citypath);
            });
            #endregion

            // Raised as soon as the board exists, while terrain and city may still be loading.
            if (onAttackShowBegin != null)
            {
                onAttackShowBegin();
            }
        });
    }
    /// <summary>
    /// 停止攻击动画协程
    /// </summary>
    public void StopAttackShowCoroutine()
    {
        // The handle is cleared, so a second call does nothing.
        if (_attackShowCoroutine != null)
        {
            Utils.StopCoroutine(_attackShowCoroutine);
            _attackShowCoroutine = null;
        }
    }
}
