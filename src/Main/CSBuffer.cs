/*
 * Pooled byte buffer for one network message: a growing array that writers append to and readers
 * consume from a separate read position, plus the mid, sid and netid fields. New takes a buffer
 * from a shared stack and Dispose resets it and pushes it back, so a disposed buffer may be handed
 * to the next caller of New and must not be touched again. Writing and reading move independently:
 * SetPayload resets both before filling the array, and every read stops at the written length.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace Main
{
    /// <summary>
    /// 网络消息缓冲（对象池）。Payload values are little-endian; strings are UTF-8 in a fixed width.
    /// </summary>
    public class CSBuffer
    {
        /// <summary>
        /// New and Dispose both lock this stack, so buffers can be taken and returned on different
        /// threads.
        /// </summary>
        private static readonly Stack<CSBuffer> s_Pool = new Stack<CSBuffer>();

        /// <summary>
        /// Grows in Append and is never shrunk, so a pooled buffer keeps the largest size it ever
        /// reached.
        /// </summary>
        private byte[] m_Data = new byte[64];
        private int m_Length;
        private int m_ReadPosition;
        private bool m_InPool;

        public ushort mid;
        public ushort sid;
        public int netid;

        /// <summary>
        /// 负载字节数
        /// </summary>
        public int Length
        {
            get { return m_Length; }
        }

        public static CSBuffer New()
        {
            lock (s_Pool)
            {
                CSBuffer buffer = s_Pool.Count > 0 ? s_Pool.Pop() : new CSBuffer();
                buffer.m_InPool = false;
                return buffer;
            }
        }

        public void Dispose()
        {
            lock (s_Pool)
            {
                // A second Dispose of the same buffer returns here, so it can never sit in the
                // pool twice and be given to two callers.
                if (m_InPool)
                {
                    return;
                }
                m_InPool = true;
                m_Length = 0;
                m_ReadPosition = 0;
                mid = 0;
                sid = 0;
                netid = 0;
                s_Pool.Push(this);
            }
        }

        public void SetPayload(byte[] payload)
        {
            // Both positions are reset before appending, so the payload replaces any earlier
            // content and reading restarts at its first byte.
            m_Length = 0;
            m_ReadPosition = 0;
            payload.CopyTo(Append(payload.Length));
        }

        public void CopyPayloadTo(byte[] target, int offset)
        {
            // Copies only the written bytes, so target needs room for Length bytes starting at
            // offset.
            Array.Copy(m_Data, 0, target, offset, m_Length);
        }

        public void WriteByte(int value)
        {
            Append(1)[0] = (byte)value;
        }

        public void WriteUInt16(ushort value)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(Append(2), value);
        }

        public void WriteInt32(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Append(4), value);
        }

        /// <summary>
        /// Writes the UTF-8 bytes of value in exactly width bytes: zero-padded, or cut.
        /// </summary>
        public void WriteString(string value, int width)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Span<byte> field = Append(width);
            // Clearing first gives the zero padding, e.g. "ab" with width 4 becomes 61 62 00 00,
            // and ReadString(4) trims it back to "ab".
            field.Clear();
            bytes.AsSpan(0, Math.Min(bytes.Length, width)).CopyTo(field);
        }

        public byte ReadByte()
        {
            return Read(1)[0];
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public ushort ReadUInt16()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(Read(2));
        }

        public ushort ReadUshort()
        {
            return ReadUInt16();
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Read(4));
        }

        public int ReadInt()
        {
            return ReadInt32();
        }

        public long ReadInt64()
        {
            return BinaryPrimitives.ReadInt64LittleEndian(Read(8));
        }

        public long ReadLong()
        {
            return ReadInt64();
        }

        /// <summary>
        /// Reads length bytes of UTF-8; trailing zero bytes are dropped.
        /// </summary>
        public string ReadString(int length)
        {
            return Encoding.UTF8.GetString(Read(length)).TrimEnd('\0');
        }

        private Span<byte> Append(int count)
        {
            if (m_Length + count > m_Data.Length)
            {
                // Doubling keeps repeated appends cheap, and Math.Max covers a request larger than
                // that, e.g. 60 bytes used of 64 plus a request for 100 grows the array to 160.
                Array.Resize(ref m_Data, Math.Max(m_Data.Length * 2, m_Length + count));
            }
            m_Length += count;
            // The span views the array itself, so callers write straight into the buffer; it must
            // be filled before the next Append, since a resize moves the data to a new array.
            return m_Data.AsSpan(m_Length - count, count);
        }

        private ReadOnlySpan<byte> Read(int count)
        {
            // The limit is the written length, not the array size, because bytes past it can still
            // hold data from the buffer's earlier use in the pool.
            if (m_ReadPosition + count > m_Length)
            {
                throw new IndexOutOfRangeException("read past the end of the message");
            }
            m_ReadPosition += count;
            return m_Data.AsSpan(m_ReadPosition - count, count);
        }
    }
}
