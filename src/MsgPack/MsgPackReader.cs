/*
 * Decodes a MessagePack byte stream as a sequence of headers that the caller walks. Each Read
 * takes one value's first byte and any fixed-size payload, then stores the result in Type and in
 * the matching Value or Length property. Multi-byte numbers are read big-endian into a shared
 * 8-byte buffer: ReadUnsigned assembles the integers, and the float cases reorder the bytes for
 * BitConverter. The items of an array or map are further values taken by later Read calls. The
 * bytes of a raw must be taken with ReadValueRaw before the next Read, or they would be parsed as
 * headers.
 */
using System;
using System.IO;

namespace MsgPack
{
    /// <summary>
    /// Reads MessagePack values one at a time: Read() takes the next header, then Type tells the
    /// kind, the Value* properties give a number, Length the size of a raw, array or map, and
    /// ReadValueRaw the raw bytes that follow.
    /// </summary>
    public class MsgPackReader
    {
        private readonly Stream _strm;
        private readonly byte[] _tmp = new byte[8];

        public MsgPackReader(Stream strm)
        {
            _strm = strm;
        }

        /// <summary>
        /// Properties that do not match the latest Type keep whatever an earlier Read left in them.
        /// </summary>
        public TypePrefixes Type { get; private set; }
        public uint Length { get; private set; }
        public int ValueSigned { get; private set; }
        public uint ValueUnsigned { get; private set; }
        public long ValueSigned64 { get; private set; }
        public ulong ValueUnsigned64 { get; private set; }
        public float ValueFloat { get; private set; }
        public double ValueDouble { get; private set; }

        /// <summary>
        /// Reads the next value's header; false at the end of the stream.
        /// </summary>
        public bool Read()
        {
            int first = _strm.ReadByte();
            // A negative result means the stream ended between values; an end inside a value
            // throws FormatException instead.
            if (first < 0)
                return false;
            byte b = (byte)first;

            // Fixed forms carry their value or size in the prefix byte itself, e.g. 0x05 is the
            // number 5.
            if (b <= 0x7f)
            {
                Type = TypePrefixes.PositiveFixNum;
                ValueSigned = b;
                return true;
            }
            if (b >= 0xe0)
            {
                Type = TypePrefixes.NegativeFixNum;
                // Casting through sbyte gives the sign: 0xff becomes -1.
                ValueSigned = (sbyte)b;
                return true;
            }
            if (b >= 0xa0 && b <= 0xbf)
            {
                Type = TypePrefixes.FixRaw;
                // The low five bits are the byte count, e.g. 0xa5 is a raw of 5 bytes.
                Length = (uint)(b & 0x1f);
                return true;
            }
            if (b >= 0x90 && b <= 0x9f)
            {
                Type = TypePrefixes.FixArray;
                Length = (uint)(b & 0x0f);
                return true;
            }
            if (b >= 0x80 && b <= 0x8f)
            {
                Type = TypePrefixes.FixMap;
                Length = (uint)(b & 0x0f);
                return true;
            }

            // Any other byte is taken as a full prefix; a byte that no case lists throws
            // FormatException.
            Type = (TypePrefixes)b;
            switch (Type)
            {
                case TypePrefixes.Nil:
                case TypePrefixes.True:
                case TypePrefixes.False:
                    return true;
                case TypePrefixes.Float:
                    ReadBigEndian(4);
                    ValueFloat = BitConverter.ToSingle(LittleEndian(4), 0);
                    return true;
                case TypePrefixes.Double:
                    ReadBigEndian(8);
                    ValueDouble = BitConverter.ToDouble(LittleEndian(8), 0);
                    return true;
                case TypePrefixes.UInt8:
                    ValueUnsigned = (uint)ReadUnsigned(1);
                    return true;
                case TypePrefixes.UInt16:
                    ValueUnsigned = (uint)ReadUnsigned(2);
                    return true;
                case TypePrefixes.UInt32:
                    ValueUnsigned = (uint)ReadUnsigned(4);
                    return true;
                case TypePrefixes.UInt64:
                    ValueUnsigned64 = ReadUnsigned(8);
                    return true;
                case TypePrefixes.Int8:
                    // The casts reinterpret the big-endian bits as signed: Int8 ff gives -1, and
                    // Int16 ff fe gives -2.
                    ValueSigned = (sbyte)ReadUnsigned(1);
                    return true;
                case TypePrefixes.Int16:
                    ValueSigned = (short)ReadUnsigned(2);
                    return true;
                case TypePrefixes.Int32:
                    ValueSigned = (int)ReadUnsigned(4);
                    return true;
                case TypePrefixes.Int64:
                    ValueSigned64 = (long)ReadUnsigned(8);
                    return true;
                case TypePrefixes.Raw16:
                case TypePrefixes.Array16:
                case TypePrefixes.Map16:
                    Length = (uint)ReadUnsigned(2);
                    return true;
                case TypePrefixes.Raw32:
                case TypePrefixes.Array32:
                case TypePrefixes.Map32:
                    Length = (uint)ReadUnsigned(4);
                    return true;
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Reads up to count bytes of the raw value whose header Read() took.
        /// </summary>
        public int ReadValueRaw(byte[] buf, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = _strm.Read(buf, offset + total, count - total);
                // Stops early at the end of the stream, so the result can be less than count.
                if (n <= 0)
                    break;
                total += n;
            }
            return total;
        }

        private ulong ReadUnsigned(int size)
        {
            ReadBigEndian(size);
            ulong value = 0;
            // Each byte shifts the earlier ones up by eight bits, e.g. bytes 01 02 give 0x0102.
            for (int i = 0; i < size; i++)
                value = (value << 8) | _tmp[i];
            return value;
        }

        private void ReadBigEndian(int size)
        {
            if (ReadValueRaw(_tmp, 0, size) != size)
                throw new FormatException();
        }

        private byte[] LittleEndian(int size)
        {
            byte[] bytes = new byte[size];
            Array.Copy(_tmp, bytes, size);
            // The buffer holds stream order with the most significant byte first. On a
            // little-endian machine it is reversed so BitConverter reads the number correctly.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }
    }
}
