/*
 * Encodes values to a stream as MessagePack, always choosing the smallest form that holds the
 * value. Narrower integers widen to ulong or long, so one method per sign picks the size. Negative
 * longs take the signed forms and the rest take the unsigned ones. Array and map headers carry
 * only the item count. The caller must then write exactly that many values, or twice as many for a
 * map's keys and values.
 */
using System;
using System.IO;

namespace MsgPack
{
    /// <summary>
    /// Writes MessagePack values in their shortest form: numbers, booleans, nil, and the headers
    /// of arrays and maps whose items the caller writes next.
    /// </summary>
    public class MsgPackWriter
    {
        private readonly Stream _strm;

        public MsgPackWriter(Stream strm)
        {
            _strm = strm;
        }

        public void WriteNil()
        {
            _strm.WriteByte((byte)TypePrefixes.Nil);
        }

        public void Write(bool value)
        {
            _strm.WriteByte((byte)(value ? TypePrefixes.True : TypePrefixes.False));
        }

        public void Write(byte value)
        {
            Write((ulong)value);
        }

        public void Write(ushort value)
        {
            Write((ulong)value);
        }

        public void Write(uint value)
        {
            Write((ulong)value);
        }

        public void Write(ulong value)
        {
            // Values up to 0x7f are a single byte; larger ones take the smallest unsigned prefix,
            // e.g. 300 becomes UInt16 followed by 01 2c.
            if (value <= 0x7f)
                _strm.WriteByte((byte)value);
            else if (value <= byte.MaxValue)
                WriteWithPrefix(TypePrefixes.UInt8, value, 1);
            else if (value <= ushort.MaxValue)
                WriteWithPrefix(TypePrefixes.UInt16, value, 2);
            else if (value <= uint.MaxValue)
                WriteWithPrefix(TypePrefixes.UInt32, value, 4);
            else
                WriteWithPrefix(TypePrefixes.UInt64, value, 8);
        }

        public void Write(sbyte value)
        {
            Write((long)value);
        }

        public void Write(short value)
        {
            Write((long)value);
        }

        public void Write(int value)
        {
            Write((long)value);
        }

        public void Write(long value)
        {
            // Non-negative values go to the unsigned forms, so 200 is written as UInt8, not Int16.
            if (value >= 0)
            {
                Write((ulong)value);
                return;
            }
            // From -1 down to -32 the value is its own byte. Below that, the low bytes of the
            // two's complement follow the prefix, e.g. -200 becomes Int16 followed by ff 38.
            if (value >= -32)
                _strm.WriteByte((byte)(sbyte)value);
            else if (value >= sbyte.MinValue)
                WriteWithPrefix(TypePrefixes.Int8, (ulong)value, 1);
            else if (value >= short.MinValue)
                WriteWithPrefix(TypePrefixes.Int16, (ulong)value, 2);
            else if (value >= int.MinValue)
                WriteWithPrefix(TypePrefixes.Int32, (ulong)value, 4);
            else
                WriteWithPrefix(TypePrefixes.Int64, (ulong)value, 8);
        }

        public void Write(float value)
        {
            WriteFloatBytes(TypePrefixes.Float, BitConverter.GetBytes(value));
        }

        public void Write(double value)
        {
            WriteFloatBytes(TypePrefixes.Double, BitConverter.GetBytes(value));
        }

        public void WriteArrayHeader(int count)
        {
            WriteHeader(count, TypePrefixes.FixArray, TypePrefixes.Array16, TypePrefixes.Array32);
        }

        public void WriteMapHeader(int count)
        {
            WriteHeader(count, TypePrefixes.FixMap, TypePrefixes.Map16, TypePrefixes.Map32);
        }

        private void WriteHeader(int count, TypePrefixes fix, TypePrefixes prefix16, TypePrefixes prefix32)
        {
            // A negative count has no encoding, so it throws.
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            // Up to 15 items fit in the low four bits of the fix prefix byte.
            if (count <= 0x0f)
                _strm.WriteByte((byte)((byte)fix | count));
            else if (count <= ushort.MaxValue)
                WriteWithPrefix(prefix16, (ulong)count, 2);
            else
                WriteWithPrefix(prefix32, (ulong)count, 4);
        }

        private void WriteWithPrefix(TypePrefixes prefix, ulong value, int size)
        {
            _strm.WriteByte((byte)prefix);
            // Writes the most significant byte first.
            for (int i = size - 1; i >= 0; i--)
                _strm.WriteByte((byte)(value >> (8 * i)));
        }

        private void WriteFloatBytes(TypePrefixes prefix, byte[] bytes)
        {
            // BitConverter gives machine order; reversing on little-endian machines puts the bytes
            // big-endian as the format needs.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            _strm.WriteByte((byte)prefix);
            _strm.Write(bytes, 0, bytes.Length);
        }
    }
}
