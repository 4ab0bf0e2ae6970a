/*
 * Reads values in order from a byte array by moving a single cursor, m_readIndex, past each value
 * it decodes. Each Read method passes the array and the current index to ByteArrayHelper. It then
 * moves the cursor by that value's fixed width of 1, 2, 4 or 8 bytes, so values must be read in
 * exactly the order and widths they were written. Byte arrays and strings start with a 2-byte
 * length prefix, which is read first. ReSet swaps in a new array and rewinds, so one reader can be
 * reused across buffers.
 */
using System;
using LitJson;
using LuaInterface;
namespace Soldevio.Core
{
    /// <summary>
    /// 字节流操作
    /// </summary>
    public class ByteReader
    {
        private byte[] m_data; //数据
        /// <summary>
        /// Offset of the next unread byte; only ReadBoolean checks it against the array length, so
        /// other reads can move it past the end.
        /// </summary>
        private uint m_readIndex; //阅读的位置

        public ByteReader(byte[] data)
        {
            ReSet(data);
        }

        public void ReSet(byte[] data)
        {
            // The caller's array itself is kept, not a copy, so later changes to that array are
            // seen by the reads that follow.
            m_data = data;
            m_readIndex = 0;
        }

        public void Close()
        {

        }

        /// <summary>
        /// 读取到那个位置了
        /// </summary>
        public uint intReadIndex
        {
            get { return m_readIndex; }
            set { m_readIndex = value; }
        }

        /// <summary>
        /// 字节长度
        /// </summary>
        [NoToLua]
        public int intByteLen
        {
            get { return m_data.Length; }
        }

        /// <summary>
        /// 是否已经到达尽头；
        /// </summary>
        public bool isReadEnd
        {
            // True once the cursor reaches or passes the length; for example, after one short and
            // one byte from a 3-byte array the index is 3 and this returns true.
            get { return m_readIndex >= m_data.Length; }
        }

        /// <summary>
        /// 读取一个字节数组 size  一个short类型  size+...  
        /// </summary>
        /// <returns></returns>
        public byte[] ReadByteArr()
        {
            // The prefix is unsigned, so lengths run from 0 to 65535; a zero prefix yields an
            // empty array and moves the cursor only 2 bytes.
            int len = ReadUShort();
            byte[] readByte = new byte[len];
            for (int i = 0; i < len; i++)
            {
                // Bytes are taken one at a time, so the cursor ends at start + 2 + len.
                readByte[i] = ReadByte();
            }
            return readByte;
        }

        //读取bool
        public bool ReadBoolean()
        {
            // At the end it returns false without moving the cursor, so a missing trailing flag
            // reads as false.
            if (isReadEnd) return false;
            bool result = ByteArrayHelper.toBool(m_data, m_readIndex);
            m_readIndex++;
            return result;
        }

        /// <summary>
        /// 读取一个byte类型数据
        /// </summary>
        /// <returns></returns>
        public byte ReadByte()
        {
            byte result = ByteArrayHelper.toByte(m_data, m_readIndex);
            m_readIndex++;
            return result;
        }

        public sbyte ReadSByte()
        {
            sbyte result = ByteArrayHelper.toSByte(m_data, m_readIndex);
            m_readIndex++;
            return result;
        }

        /// <summary>
        /// 读取一个short类型数据
        /// </summary>
        /// <returns></returns>
        public short ReadShort()
        {
            short result = ByteArrayHelper.toShort(m_data, m_readIndex);
            m_readIndex += 2;
            return result;
        }

        /// <summary>
        /// 读取无符号的 short类型数据
        /// </summary>
        /// <returns></returns>
        public ushort ReadUShort()
        {
            ushort result = ByteArrayHelper.toUShort(m_data, m_readIndex);
            m_readIndex += 2;
            return result;
        }

        /// <summary>
        /// 读取一个int类型数据
        /// </summary>
        /// <returns></returns>
        public int ReadInt()
        {
            int result = ByteArrayHelper.toInt(m_data, m_readIndex);
            m_readIndex += 4;
            return result;
        }

        public uint ReadUInt()
        {
            uint result = ByteArrayHelper.toUInt(m_data, m_readIndex);
            m_readIndex += 4;
            return result;
        }

        public long ReadLong()
        {
            long result = ByteArrayHelper.toLong(m_data, m_readIndex);
            m_readIndex += 8;
            return result;
        }

        public ulong ReadULong()
        {
            ulong result = ByteArrayHelper.toULong(m_data, m_readIndex);
            m_readIndex += 8;
            return result;
        }

        public string ReadString()
        {
            // The prefix is signed; a zero or negative length gives string.Empty after moving past
            // only the 2 prefix bytes.
            short len = ByteArrayHelper.toShort(m_data, m_readIndex);
            m_readIndex += 2;
            if (len > 0)
            {
                byte[] buffer = new byte[len];
                // Copies len raw bytes from the cursor and decodes them as UTF-8; len counts
                // bytes, not characters, so "é" is stored with prefix 2.
                Array.Copy(m_data, m_readIndex, buffer, 0, len);
                m_readIndex += (uint)len;
                return System.Text.Encoding.UTF8.GetString(buffer);
            }
            return string.Empty;
        }
    }
}
