/*
 * Draws one minimap cell. SetRoom shows nothing for a null or unsearched room. For a searched room
 * it shows the room, a path stub per existing neighbour, the exit marker and one content icon. The
 * icon is chosen by priority: boss, then monsters, chest, buff. OnClicked lets a player with an
 * active VIP and the teleport privilege ask the room HUD to move to a searched room other than the
 * current one.
 */
using UnityEngine;

using UI;
using I2.Loc;
using DB;

public class MinimapRoomItem : MonoBehaviour
{
    private const string SPRITE_NAME_MONSTER = "icon_dungeons_mini_map_monster";
    private const string SPRITE_NAME_BOSS = "icon_dungeons_mini_map_boss";
    private const string SPRITE_NAME_CHEST = "icon_dungeons_mini_map_chest";
    private const string SPRITE_NAME_BUFF = "icon_dungeons_mini_map_buff";

    [SerializeField]
    protected GameObject _tagRoom;

    [SerializeField]
    protected GameObject _tagLeftWay;

    [SerializeField]
    protected GameObject _tagRightWay;

    [SerializeField]
    protected GameObject _tagForwardWay;

    [SerializeField]
    protected GameObject _tagBackwardWay;

    [SerializeField]
    protected UISprite _tagRoomContent;

    [SerializeField]
    protected GameObject _tagExit;

    protected Room _room;


    




    public void SetRoom(Room room)
    {
        _room = room;
        if (_room != null && _room.IsSearched)
        {
            SetWayVisible(_room.LeftRoom != null, _room.RightRoom != null, _room.ForwardRoom != null, _room.BackwardRoom != null);

            _tagRoom.SetActive(true);
            _tagExit.SetActive(room.IsExit);

            _tagRoomContent.gameObject.SetActive(true);

            // Only one icon is shown, so a room with both a boss and monsters shows only the boss.
            if (_room.ContainsBoss())
            {
                _tagRoomContent.spriteName = SPRITE_NAME_BOSS;
            }
            else if (_room.ContainsMonsters())
            {
                _tagRoomContent.spriteName = SPRITE_NAME_MONSTER;
            }
            else if (_room.ContainsChest())
            {
                _tagRoomContent.spriteName = SPRITE_NAME_CHEST;
            }
            else if (_room.ContainsBuff())
            {
                _tagRoomContent.spriteName = SPRITE_NAME_BUFF;
            }
            else
            {
                // A searched room with none of the four contents shows no icon.
                _tagRoomContent.gameObject.SetActive(false);
            }
        }
        else
        {
            // An unsearched or null room hides everything, including paths to its neighbours.
            SetWayVisible(false, false, false, false);
            _tagRoom.SetActive(false);
            _tagRoomContent.gameObject.SetActive(false);

            _tagExit.SetActive(false);
        }
    }

    protected void SetWayVisible(bool left, bool right, bool forward, bool backward)
    {
        _tagLeftWay.SetActive(left);
        _tagRightWay.SetActive(right);
        _tagForwardWay.SetActive(forward);
        _tagBackwardWay.SetActive(backward);
    }

    public void OnClicked()
    {
        VIP_Level_Info currentLevelInfo = PlayerData.inst.hostPlayer.VIPLevelInfo;
        bool active = PlayerData.inst.hostPlayer.VIPActive;
        // This check comes first: without an active VIP and the teleport privilege, clicks do
        // nothing.
        if (!active || !currentLevelInfo.ContainsPrivilege("dk_dungeon_teleport"))
        {
            return;
        }


        if (_room != null && _room.IsSearched)
        {
            // Clicking the current room does nothing, as does clicking an unsearched one.
            if (_room == DragonKnightSystem.Instance.RoomManager.CurrentRoom)
            {
            }
            else
            {
                DragonKnightSystem.Instance.Controller.RoomHud.RequestMoveToCertainRoom(_room);
            }
        }
        else
        {
            
        }
    }



}
