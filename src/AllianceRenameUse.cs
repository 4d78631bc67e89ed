/*
 * Item-use handler for alliance rename items; it forwards both constructors to ItemBaseUse and
 * overrides nothing.
 */
using UnityEngine;
using I2.Loc;

public class AllianceRenameUse : ItemBaseUse
{
    public AllianceRenameUse(int id, bool isShopItem = false)
        : base(id, isShopItem)
    {
    }

    public AllianceRenameUse(string id, bool isShopItem = false)
        : base(id, isShopItem)
    {
    }


}
