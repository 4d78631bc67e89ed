/*
 * Packs a 64-bit client ID with the server timestamp in bits 32 to 63, a process-wide counter in
 * bits 16 to 31 and the IdType in the low bits, and reads each field back.
 */
using UnityEngine;

public class ClientIdCreater
{
    public enum IdType
    {
        BUILDING,
        ITEM,
        EVENT,
        EFFECT,
        SKILL_EFFECT,
    }

    // 生成ID的次数，限定到65535.
    private static int _idCreateCount = 0;
    public static long CreateLongId(IdType inType)
    {
        long id = NetServerTime.inst.ServerTimestamp;
        id <<= 32;
        _idCreateCount++;
        // The counter runs 1, 2 … 65535, then 0, so it stays within 16 bits.
        if (_idCreateCount > 0xFFFF)
        {
            _idCreateCount = 0;
        }
        id += (_idCreateCount << 16) + (int)inType;

        return id;
    }
    // 获得次数
    public static long CheckIdCount(long id)
    {
        return 0xFFFF & (id >> 16);
    }
    // 获得类型
    public static IdType CheckIdType(long id)
    {
        return (IdType)(0xF & id);
    }

    // 获得时间戳
    public static int CheckIdTimeStamp(long id)
    {
        return (int)(id >> 32);
    }

}
