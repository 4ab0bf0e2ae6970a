/*
 * Decodes fixed-width values from a byte array at a given offset. The wider readers are built from
 * narrower ones, and the signed readers reinterpret the unsigned bits. Offsets are checked only by
 * the array itself, so reading too near the end throws IndexOutOfRangeException.
 */
namespace Soldevio.Core
{
    /// <summary>
    /// Reads values from a byte array at an index, big-endian (high byte first) as ByteWriter writes them.
    /// </summary>
    public static class ByteArrayHelper
    {
        public static bool toBool(byte[] data, uint index)
        {
            return data[index] != 0;
        }

        public static byte toByte(byte[] data, uint index)
        {
            return data[index];
        }

        public static sbyte toSByte(byte[] data, uint index)
        {
            return (sbyte)data[index];
        }

        public static short toShort(byte[] data, uint index)
        {
            // Bytes 0xFF, 0xFE read as 65534 unsigned, and the cast turns that into -2.
            return (short)toUShort(data, index);
        }

        public static ushort toUShort(byte[] data, uint index)
        {
            // Example: bytes 0x12, 0x34 give 0x1234, which is 4660.
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        public static int toInt(byte[] data, uint index)
        {
            return (int)toUInt(data, index);
        }

        public static uint toUInt(byte[] data, uint index)
        {
            return ((uint)data[index] << 24) | ((uint)data[index + 1] << 16) | ((uint)data[index + 2] << 8) | data[index + 3];
        }

        public static long toLong(byte[] data, uint index)
        {
            return (long)toULong(data, index);
        }

        public static ulong toULong(byte[] data, uint index)
        {
            // The four bytes at index form the high half and the next four the low half.
            return ((ulong)toUInt(data, index) << 32) | toUInt(data, index + 4);
        }
    }
}
