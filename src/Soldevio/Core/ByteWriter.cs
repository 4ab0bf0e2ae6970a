/*
 * Builds a byte message in memory, writing numbers most significant byte first, and keeps its own
 * count of bytes written in m_intLength. Every typed writer ends in the overridden WriteByte or
 * Write(byte[],int,int), and both of these add to that count. ToArray returns exactly the counted
 * bytes, then rewinds and zeroes the count, so the next message overwrites the stream from the
 * start. Byte arrays and strings get 2-byte length prefixes that match what ByteReader reads.
 */
using System.IO;
using System.Text;

namespace Soldevio.Core
{
    /// <summary>
    /// 内存流；
    /// </summary>
    public class ByteWriter : MemoryStream
    {
        /// <summary>
        /// Bytes written since the last ToArray or Dispose; this count, not the stream's Length,
        /// decides how much ToArray returns.
        /// </summary>
        private int m_intLength;

        //重置
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            m_intLength = 0;
        }

        public override void WriteByte(byte value)
        {
            base.WriteByte(value);
            m_intLength += 1;
        }
        /// <summary>
        /// 写入byte字节数组
        /// </summary>
        /// <param name="value"></param>
        public void WriteByteArr(byte[] value)
        {
            // A null array is sent as a bare zero prefix, which ReadByteArr turns into an empty
            // array.
            if (value == null)
            {
                this.WriteUShort(0);
            }
            else
            {
                ushort len = (ushort)value.Length;
                this.WriteUShort(len);
                this.Write(value, 0, len);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            m_intLength += count;
        }

        public override byte[] ToArray()
        {
            // Rewinding first is needed because Read starts at Position, which sits at the end
            // after writing.
            Seek(0, SeekOrigin.Begin);
            byte[] result = new byte[m_intLength];
            Read(result, 0, m_intLength);
            // After this second rewind, later writes overwrite old bytes instead of appending, and
            // zeroing the count keeps stale bytes out of the next result; for example, writing 6
            // bytes, calling ToArray, then writing 2 more returns only those 2.
            Seek(0, SeekOrigin.Begin);
            m_intLength = 0;  //置为0；
            return result;
        }

        public void WriteBoolean(bool value) { WriteByte(value ? (byte)1 : (byte)0); }
        public void WriteSByte(sbyte value) { WriteByte((byte)value); }

        public void WriteShort(short value)
        {
            // High byte first: 0x1234 is written as 0x12 then 0x34.
            WriteByte((byte)(value >> 8));
            WriteByte((byte)value);
        }

        public void WriteUShort(ushort value)
        {
            WriteByte((byte)(value >> 8));
            WriteByte((byte)value);
        }

        public void WriteInt(int value)
        {
            // Big-endian: 258 is written as 00 00 01 02.
            WriteByte((byte)(value >> 24));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 8));
            WriteByte((byte)value);
        }


        public void WriteUInt(uint value)
        {
            WriteByte((byte)(value >> 24));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 8));
            WriteByte((byte)value);
        }

        public void WriteLong(long value)
        {
            WriteByte((byte)(value >> 56));
            WriteByte((byte)(value >> 48));
            WriteByte((byte)(value >> 40));
            WriteByte((byte)(value >> 32));
            WriteByte((byte)(value >> 24));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 8));
            WriteByte((byte)value);
        }

        public void WriteULong(ulong value)
        {
            WriteByte((byte)(value >> 56));
            WriteByte((byte)(value >> 48));
            WriteByte((byte)(value >> 40));
            WriteByte((byte)(value >> 32));
            WriteByte((byte)(value >> 24));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 8));
            WriteByte((byte)value);
        }

        public void WriteString(string value)
        {
            // Null and empty both go out as prefix 0, so ReadString gives string.Empty for either.
            if (!string.IsNullOrEmpty(value))
            {
                byte[] buffer = Encoding.UTF8.GetBytes(value);
                // The prefix is the UTF-8 byte count, not the character count.
                this.WriteShort((short)buffer.Length);
                Write(buffer, 0, buffer.Length);
            }
            else
            {
                this.WriteShort(0);
            }
        }
    }
}
