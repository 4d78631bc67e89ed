/*
 * Collects single bytes through a BinaryWriter over a MemoryStream, and returns everything written
 * so far as a new array.
 */
using System.IO;

public class ByteArray
{
    private MemoryStream stream;

    private BinaryWriter writer;

    public ByteArray()
    {
        this.stream = new MemoryStream();
        this.writer = new BinaryWriter(stream);
    }

    public void writeByte(byte value)
    {
        this.writer.Write(value);
    }

    public byte[] GetAllBytes()
    {
        var bytes = new byte[this.stream.Length];
        // Read leaves Position at the end again, so later writes still append.
        this.stream.Position = 0;
        this.stream.Read(bytes, 0, bytes.Length);
        return bytes;
    }
}
