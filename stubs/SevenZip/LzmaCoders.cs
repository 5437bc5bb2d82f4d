/*
 * Stand-in for the LZMA SDK's SevenZip.Compression.LZMA Encoder and Decoder, which no NuGet package
 * serves: only the members ZipHelper calls, each handing the LZMA work to SharpCompress's LzmaStream.
 */
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        private readonly LzmaEncoderProperties _properties = new LzmaEncoderProperties();

        /// <summary>写入5字节的编码属性</summary>
        public void WriteCoderProperties(Stream outStream)
        {
            byte[] properties = new LzmaStream(_properties, false, new MemoryStream()).Properties;
            outStream.Write(properties, 0, properties.Length);
        }

        /// <summary>压缩inSize字节(-1为读到结尾)写入outStream</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            // progress is ignored here; the LZMA SDK's Encoder reports to it when it is not null.
            var lzma = new LzmaStream(_properties, false, outStream);
            byte[] buffer = new byte[4096];
            long left = inSize < 0 ? long.MaxValue : inSize;
            int read;
            while (left > 0 && (read = inStream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, left))) > 0)
            {
                lzma.Write(buffer, 0, read);
                left -= read;
            }
            lzma.Close();
        }
    }

    public class Decoder
    {
        private byte[] _properties;

        public void SetDecoderProperties(byte[] properties)
        {
            // Stored unchecked; the LZMA SDK's Decoder throws on fewer than five bytes.
            _properties = properties;
        }

        /// <summary>解压inSize字节的数据,写出outSize字节</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzma = new LzmaStream(_properties, inStream, inSize, outSize))
            {
                lzma.CopyTo(outStream);
            }
        }
    }
}
