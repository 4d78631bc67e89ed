/*
 * Reads and writes one reference record of four 16-bit values (x, y, xRef, yRef) in that order, 8
 * bytes in all.
 */
using System.IO;

public struct BlockReference
{
    public short x;
    public short y;

    public short xRef;
    public short yRef;

    public void Read(BinaryReader reader)
    {
        x = reader.ReadInt16();
        y = reader.ReadInt16();

        xRef = reader.ReadInt16();
        yRef = reader.ReadInt16();
    }

    public void Write(BinaryWriter writer)
    {
        writer.Write(x);
        writer.Write(y);

        writer.Write(xRef);
        writer.Write(yRef);
    }
}
