/*
 * Builds a list of consecutive integers written as strings.
 */
using System.Collections.Generic;

namespace Utility
{
    public class ListHelper
    {
        /// <summary>
        /// 生成序列表
        /// </summary>
        /// <param name="start">起始数字</param>
        /// <param name="end">结尾数字</param>
        /// <returns></returns>
        public static List<string> GenSequenceList(int start, int end)
        {
            List<string> listString = new List<string>();
            // Both ends are inclusive: (1, 3) gives "1", "2", "3", and a start larger than end
            // gives an empty list.
            for (int i = start; i <= end; i++)
            {
                listString.Add(i.ToString());
            }
            return listString;
        }
    }
}
