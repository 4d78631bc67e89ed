/*
 * Presents a room's buff NPC and grants its buff. ProcessRoomEvent stores the room, enables the
 * item, builds the NPC prefab for the first id in room.AllBuff and shows its opening dialog.
 * Clicking the NPC sends a getDungeonBuff request. On success, it marks the buff added, shows the
 * property tip and the closing dialog. It then removes the first buff from the room and reports
 * the room event complete.
 */
using UnityEngine;
using System.Collections;
using System;

public class MazeRoomBuffItem : MonoBehaviour, IRoomEventProcessor
{
    [SerializeField]
    protected GameObject _rootTalk;

    [SerializeField]
    protected UILabel _labelTalk;

    [SerializeField]
    protected UILabel _labelEffectTip;

    protected GameObject _gameObjectNpc;
    protected DungeonBuffStaticInfo _dungeonBuffInfo;

    protected Room _currentRoom;
    /// <summary>
    /// Cleared by SetEnabled and set only after a successful request, so clicks after success send
    /// nothing.
    /// </summary>
    protected bool _buffAdded = false;

    public static int test_number = 0;




    public void SetEnabled(bool enabled)
    {
        this.gameObject.SetActive(enabled);
        // Hides the talk bubble left from a previous room until a dialog is shown.
        _rootTalk.gameObject.SetActive(false);
        _buffAdded = false;
    }

    public void SetBuffInfo(int buffId)
    {
        _dungeonBuffInfo = ConfigManager.inst.DB_DungeonBuff.GetData(buffId);
        // Destroys any previous NPC so only one NPC instance is parented under this item.
        if (_gameObjectNpc)
        {
            GameObject.DestroyObject(_gameObjectNpc);
            _gameObjectNpc = null;
        }

        if (_dungeonBuffInfo != null)
        {
            string imagePath = _dungeonBuffInfo.ImageFullPath ;
            UnityEngine.Object prefab = AssetManager.Instance.Load(imagePath);
            if (prefab)
            {
                _gameObjectNpc = UnityEngine.Object.Instantiate(prefab) as GameObject;
                _gameObjectNpc.transform.SetParent(this.transform);
                _gameObjectNpc.transform.localScale = Vector3.one;
                // Reparenting keeps world values, so scale and position are reset to sit the NPC
                // at this item's origin.
                _gameObjectNpc.transform.localPosition = Vector3.zero;

                UIButton tmpButton = _gameObjectNpc.GetComponent<UIButton>();
                if (tmpButton)
                {
                    // Clicks reach OnTalkBubbleClicked only through this button; a prefab without
                    // a UIButton cannot request the buff.
                    tmpButton.onClick.Add(new EventDelegate(this.OnTalkBubbleClicked));
                }

                // The loaded asset is released after instantiation; the instance created above
                // stays in the scene.
                AssetManager.Instance.UnLoadAsset(imagePath);
            }
            else
            {
                D.error(string.Format("can not find npc prefab: {0}", imagePath));
            }
        }
        else
        {
            D.error(string.Format("can not find buff template data , id = {0}", buffId));
        }
    }


    public void OnTalkBubbleClicked()
    {
        if (!_buffAdded)
        {
            RequestManager.inst.SendRequest("DragonKnight:getDungeonBuff", (Hashtable)null, (result, data) =>
            {

                if (result)
                {
                    _buffAdded = true;

                    // show auto tip 
                    PropertyDefinition pd = ConfigManager.inst.DB_Properties[_dungeonBuffInfo.Benefit];
                    if (pd != null)
                    {
                        DragonKnightSystem.Instance.Controller.RoomHud.PlayBuffTip(pd.ImagePath, pd.Name);
                    }

                    // Runs only on a successful result; a failed request leaves _buffAdded false,
                    // so the NPC can be clicked again.
                    PlayCompleteTalkAnimation();
                }
            }, true);



           
        }
    }

    protected void PlayStartTalkAnimation()
    {
        // An empty Dialog1 hides the bubble instead of showing an empty label.
        if (!string.IsNullOrEmpty(_dungeonBuffInfo.Dialog1))
        {
            _labelTalk.text = I2.Loc.ScriptLocalization.Get(_dungeonBuffInfo.Dialog1);
            _rootTalk.SetActive(true);
        }
        else
        {
            _rootTalk.SetActive(false);
        }
    }

    protected void OnStartTalkAnimationCompleted()
    {

    }

    protected void PlayCompleteTalkAnimation()
    {
        if (!string.IsNullOrEmpty(_dungeonBuffInfo.Dialog2))
        {
            _labelTalk.text = I2.Loc.ScriptLocalization.Get(_dungeonBuffInfo.Dialog2);
            _rootTalk.SetActive(true);
        }
        else
        {
            _rootTalk.SetActive(false);
        }

        // Completion follows straight after setting the text, with no wait for any animation.
        OnCompleteTalkAnimationCompleted();
    }

    protected void OnCompleteTalkAnimationCompleted()
    {
        // Drops index 0, the buff SetBuffInfo loaded, so the next buff in the room becomes first.
        _currentRoom.AllBuff.RemoveAt(0);
        DragonKnightSystem.Instance.RoomManager.CurrentRoomEventCompelted();
    }

    public bool IsSkipAble()
    {
        return true;
    }

    public void ProcessRoomEvent(Room room)
    {
        _currentRoom = room;
        // With no buffs, only an error is logged; the item is not enabled and no NPC is built.
        if (room.AllBuff.Count > 0)
        {
            SetEnabled(true);
            SetBuffInfo(room.AllBuff[0]);
            PlayStartTalkAnimation();
        }
        else
        {
            D.error("there is no buff in this room");
        }
    }



}
