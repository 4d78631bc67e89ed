/*
 * Reads and writes the fixed header of a block binary: four 32-bit integers in declared order, 16
 * bytes in all, in the same order for Read and Write.
 */
using System.IO;

using UnityEngine;

public struct BlockHeader
{
    public int terrainOffset;
    public int terrainCount;

    public int referenceOffset;
    public int referenceCount;

    public void Read(BinaryReader reader)
    {
        terrainOffset = reader.ReadInt32();
        terrainCount = reader.ReadInt32();

        referenceOffset = reader.ReadInt32();
        referenceCount = reader.ReadInt32();
    }

    public void Write(BinaryWriter writer)
    {
        writer.Write(terrainOffset);
        writer.Write(terrainCount);
        writer.Write(referenceOffset);
        writer.Write(referenceCount);
    }
}
