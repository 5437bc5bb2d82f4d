/*
 * Compresses text with LZMA and carries the result as an uppercase hex string. Encoder writes the
 * coder properties, the input length as 8 bytes and then the compressed data, and hex-encodes all
 * of it. Decoder reads that same layout back. Both methods share one static encoder and one static
 * decoder, each used by one call at a time.
 */
using System;
using System.IO;

namespace Utility
{
    public class ZipHelper
    {
        private static SevenZip.Compression.LZMA.Encoder _encoder = new SevenZip.Compression.LZMA.Encoder();
        private static SevenZip.Compression.LZMA.Decoder _decoder = new SevenZip.Compression.LZMA.Decoder();
        
        /// <summary>
        /// 压缩（支持中文）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Encoder(string str)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(str);
            var inStream = new MemoryStream(bytes);

            using (MemoryStream outStream = new MemoryStream())
            {
                _encoder.WriteCoderProperties(outStream);
                // BitConverter writes the 8-byte length in the machine's byte order, which is
                // little-endian on Windows, and Decoder rebuilds it lowest byte first. With the 5
                // property bytes, the header is 13 bytes, or 26 hex characters.
                outStream.Write(BitConverter.GetBytes(inStream.Length), 0, 8); //写入长度

                lock (_encoder)
                {
                    _encoder.Code(inStream, outStream, inStream.Length, -1, null);
                }

                //压缩字符串
                str = byteToHexStr(outStream.ToArray());
            }
            return str;
        }

        //decodeData LZMA解压缩
        public static string Decoder(string str)
        {
            var bytes = hexStrToByteArray(str);
            MemoryStream inStream = new MemoryStream(bytes);
            MemoryStream outStream = new MemoryStream();
            
            byte[] properties = new byte[5];
            // The first 5 bytes must be the coder properties written by Encoder. Shorter input
            // throws before anything is decoded.
            if (inStream.Read(properties, 0, 5) != 5)
                throw (new Exception("input .lzma is too short"));
            lock (_decoder)
            {
                _decoder.SetDecoderProperties(properties);
                // 得到原数据的长度
                long outSize = 0;
                for (int i = 0; i < 8; i++)
                {
                    int v = inStream.ReadByte();
                    if (v < 0)
                        throw (new Exception("Can't Read 1"));
                    // Byte i is shifted left by 8*i, so bytes 03 00 00 00 00 00 00 00 give an output
                    // size of 3.
                    outSize |= ((long)v) << (8 * i);
                }

                // Everything after the 13-byte header is treated as compressed data.
                long compressedSize = inStream.Length - inStream.Position;

                // 解压缩
                _decoder.Code(inStream, outStream, compressedSize, outSize, null);
            }
            str = System.Text.Encoding.UTF8.GetString(outStream.ToArray());
            outStream.Close();
  
            return str;
        }
        
        private static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // X2 gives two uppercase hex digits per byte, so a byte of 10 becomes "0A" and
                    // the string is always twice the byte count.
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }


        /// <summary>
        /// 字符串转换16进制字节数组
        /// </summary>
        /// <returns></returns>
        private static byte[] hexStrToByteArray(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            // Spaces are removed before the even-length check, so "0A 0B" is accepted as two
            // bytes.
            if ((hexString.Length % 2) != 0)
                throw new ArgumentException("十六进制字符串长度不对");
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }
    }
}
