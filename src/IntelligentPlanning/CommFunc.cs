/*
 * Shared state and files beside the program.
 */
using System;
using System.IO;

namespace IntelligentPlanning
{
    public static class CommFunc
    {
        /// <summary>下一期期号</summary>
        public static string NextExpect = "";

        /// <summary>写入程序目录下的文件</summary>
        public static void WriteAllText(string pPath, string pText)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pPath), pText);
        }
    }
}
