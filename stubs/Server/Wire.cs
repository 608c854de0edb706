// Stand-in for the game's gateway, hall and room servers: its own frame encoder and payload
// reader (it does not share the client's CSBuffer, so a fault in one shows against the other).
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Server
{
    /// <summary>
    /// Builds a payload (BinaryWriter is little-endian). Frame: int32 payload length, uint16 mid, uint16 sid, payload.
    /// </summary>
    public sealed class PayloadWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();
        private readonly BinaryWriter m_Writer;

        public PayloadWriter()
        {
            m_Writer = new BinaryWriter(m_Stream);
        }

        private PayloadWriter Put(Action<BinaryWriter> write)
        {
            write(m_Writer);
            return this;
        }

        public PayloadWriter Byte(byte value) => Put(w => w.Write(value));
        public PayloadWriter Bool(bool value) => Put(w => w.Write(value ? (byte)1 : (byte)0));
        public PayloadWriter UInt16(ushort value) => Put(w => w.Write(value));
        public PayloadWriter Int32(int value) => Put(w => w.Write(value));
        public PayloadWriter Int64(long value) => Put(w => w.Write(value));
        public PayloadWriter Raw(byte[] bytes) => Put(w => w.Write(bytes));

        /// <summary>A string as the client reads it: uint16 byte count, then the UTF-8 bytes.</summary>
        public PayloadWriter Text(string value)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(value ?? string.Empty);
            return UInt16((ushort)utf8.Length).Raw(utf8);
        }

        public byte[] ToArray()
        {
            m_Writer.Flush();
            return m_Stream.ToArray();
        }

        public static byte[] Frame(ushort mid, ushort sid, byte[] payload)
        {
            return new PayloadWriter().Int32(payload.Length).UInt16(mid).UInt16(sid).Raw(payload).ToArray();
        }
    }

    /// <summary>
    /// Reads a payload in order; reading past the end throws InvalidDataException.
    /// </summary>
    public sealed class PayloadReader
    {
        private readonly byte[] m_Data;
        private int m_Pos;

        public PayloadReader(byte[] data)
        {
            m_Data = data;
        }

        public byte Byte() => Take(1)[0];
        public ushort UInt16() => BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        public int Int32() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        public long Int64() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));

        /// <summary>A fixed-width field as the client writes it: UTF-8, zero-padded; trailing zeros dropped.</summary>
        public string Fixed(int width) => Encoding.UTF8.GetString(Take(width).TrimEnd((byte)0));

        private ReadOnlySpan<byte> Take(int count)
        {
            if (m_Pos + count > m_Data.Length)
            {
                throw new InvalidDataException($"payload too short: {count} bytes wanted at offset {m_Pos} of {m_Data.Length}");
            }
            m_Pos += count;
            return new ReadOnlySpan<byte>(m_Data, m_Pos - count, count);
        }
    }
}
