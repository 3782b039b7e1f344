using System;
using System.Buffers.Binary;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace ValsaNor
{
    public class SevenZipManager
    {
        /// <summary>
        /// Unpacks an LZMA SDK stream (5 property bytes, the unpacked size as 8 little-endian bytes,
        /// then the data) into path, creating its folder. Throws if the data does not unpack, and
        /// then writes nothing.
        /// </summary>
        public static void DecompressFileLZMA(byte[] bytes, string path)
        {
            if (bytes == null || bytes.Length < 13)
                throw new InvalidDataException("LZMA data too short: " + path);
            byte[] properties = new byte[5];
            Array.Copy(bytes, properties, 5);
            long outSize = BinaryPrimitives.ReadInt64LittleEndian(bytes.AsSpan(5, 8));

            using (var input = new MemoryStream(bytes, 13, bytes.Length - 13))
            using (var lzma = new LzmaStream(properties, input, bytes.Length - 13, outSize))
            using (var output = new MemoryStream())
            {
                lzma.CopyTo(output);
                // A size of -1 means the stream ends with an end marker instead.
                if (outSize != -1 && output.Length != outSize)
                    throw new InvalidDataException("LZMA data ends early: " + path);
                DGFileUtil.CreateDirectoryWhenNotExists(path);
                File.WriteAllBytes(path, output.ToArray());
            }
        }
    }
}
