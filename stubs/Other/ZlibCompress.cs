// Stand-in for the zlib library's decompression: inflates zlib data with the framework's DeflateStream.
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    public static class ZlibCompress
    {
        /// <summary>Inflates zlib data (a two-byte header, deflate data, a checksum that is not checked).</summary>
        public static byte[] DecompressBytes(byte[] data)
        {
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
            {
                MemoryStream output = new MemoryStream();
                inflate.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
