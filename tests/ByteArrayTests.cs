/*
 * Checks that GetAllBytes returns every byte written so far without clearing the buffer, so later
 * writes append after them.
 */
using Xunit;

public class ByteArrayTests
{
    [Fact]
    public void GetAllBytesKeepsEarlierBytesAndLaterWritesAppend()
    {
        var buffer = new ByteArray();
        buffer.writeByte(1);
        buffer.writeByte(2);
        Assert.Equal(new byte[] { 1, 2 }, buffer.GetAllBytes());
        buffer.writeByte(3);
        Assert.Equal(new byte[] { 1, 2, 3 }, buffer.GetAllBytes());
    }
}
