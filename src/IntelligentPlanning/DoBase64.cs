/*
 * Base64 text decoding.
 */
using System;
using System.Text;

namespace IntelligentPlanning
{
    public static class DoBase64
    {
        /// <summary>base64转UTF-8文本</summary>
        public static string DoDecodeBase64String(string pText)
        {
            // Text that is not valid base64 throws FormatException; the decoded bytes are read as
            // UTF-8.
            return Encoding.UTF8.GetString(Convert.FromBase64String(pText));
        }
    }
}
