/*
 * Shows a room's first chest and opens it on click. ProcessRoomEvent enables the item, and
 * SetChestInfo builds the chest prefab from config with its Animator disabled. The prefab goes to
 * the left anchor in exit rooms and the center anchor otherwise. A click plays a sound and enables
 * the Animator, then a coroutine waits _chestOpenAnimationTime seconds. Afterwards the chest is
 * rebuilt from the room and DungeonOpenChestPopup opens for the first chest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;

public class MazeRoomChestItem : MonoBehaviour, IRoomEventProcessor
{
    [SerializeField]
    protected float _chestOpenAnimationTime = 0.6f;

    [SerializeField]
    protected Transform _chestPositionLeft;

    [SerializeField]
    protected Transform _chestPositionCenter;

    protected GameObject _gameObjectChest;
    protected Room _currentRoom;

    /// <summary>
    /// Blocks further clicks while the open delay runs; cleared in SetChestInfo and on completion.
    /// </summary>
    bool _animationPlaying = false;



    public void SetEnabled(bool enabled)
    {
        this.gameObject.SetActive(enabled);
    }


    protected void SetChestInfo(Room room)
    {
        this._animationPlaying = false;

        _currentRoom = room;
        // Destroys the previous chest so only one instance exists across rebuilds.
        if (_gameObjectChest)
        {
            GameObject.Destroy(_gameObjectChest);
            _gameObjectChest = null;
        }

        // With an empty chest list nothing is built and _gameObjectChest stays null.
        if (_currentRoom.AllChest.Count <= 0)
        {
            return;
        }

        RoomChest chest = _currentRoom.AllChest[0];
        DungeonChestStaticInfo chestStaticInfo = ConfigManager.inst.DB_DungeonChest.GetData(chest.chestId);
        if (chestStaticInfo != null)
        {
            UnityEngine.Object obj = AssetManager.Instance.Load(chestStaticInfo.ImageFullPath);
            if (obj)
            {
                Transform parent = _currentRoom.IsExit ? _chestPositionLeft : _chestPositionCenter;

                _gameObjectChest = UnityEngine.Object.Instantiate(obj) as GameObject;
                _gameObjectChest.transform.SetParent(parent);
                _gameObjectChest.transform.localScale = Vector3.one;
                _gameObjectChest.transform.localPosition = Vector3.zero;

                UIButton tmpButton = _gameObjectChest.GetComponent<UIButton>();
                if (tmpButton)
                {
                    tmpButton.onClick.Add(new EventDelegate(this.OnClicked));
                }

                Animator ani = _gameObjectChest.GetComponent<Animator>();
                if (ani)
                {
                    // Disabling the Animator keeps the chest in its idle pose until
                    // PlayOpenAnimation re-enables it.
                    ani.enabled = false;
                }

                AssetManager.Instance.UnLoadAsset(chestStaticInfo.ImageFullPath);
            }
            else
            {
                D.error("can not find chest prefab : " + chestStaticInfo.ImageFullPath);
            }
        }
        else
        {
            D.error("can not find chest config : " + chest.chestId);
        }
    }
        

    public void OnClicked()
    {
        // Requires a chest still in the room, which also guarantees AllChest[0] exists when the
        // popup opens.
        if (!_animationPlaying && _currentRoom.AllChest.Count > 0)
        {
            PlayOpenAnimation();
        }
    }

    protected void PlayOpenAnimation()
    {
        _animationPlaying = true;

        Animator ani = _gameObjectChest.GetComponent<Animator>();
        if (ani)
        {
            ani.enabled = true;
        }

        // Unity stops coroutines when this GameObject is deactivated, so completion only runs if
        // the item stays active for the delay.
        StartCoroutine(DelayCallCoroutine(_chestOpenAnimationTime, OnPlayOpenAnimationCompleted));

        AudioManager.Instance.PlaySound("sfx_dragon_knight_open_chest", false);
    }

    protected IEnumerator DelayCallCoroutine(float delayTime, Action callback)
    {
        yield return new WaitForSeconds(delayTime);
        if (callback != null)
        {
            callback();
        }
    }


    protected void OnPlayOpenAnimationCompleted()
    {
        _animationPlaying = false;
        // Rebuilds the chest from the room, replacing the opened instance with a fresh closed one;
        // the chest list itself is not changed here.
        this.SetChestInfo(_currentRoom);

        DungeonOpenChestPopup.Parameter param = new DungeonOpenChestPopup.Parameter()
        {
            roomChest = _currentRoom.AllChest[0],
        };

        UIManager.inst.OpenPopup("DragonKnight/DungeonOpenChestPopup", param);
    }

    public bool IsSkipAble()
    {
        return true;
    }

    public void ProcessRoomEvent(Room room)
    {
        _currentRoom = room;
        if (room.AllChest.Count > 0)
        {
            SetEnabled(true);
            // SetChestInfo also assigns _currentRoom, matching the assignment above.
            SetChestInfo(room);
        }
        else
        {
            D.error("there is no buff in this room");
        }
    }



}
