/*
 * Draw numbers of the results feed.
 */
namespace Utility
{
    public static class V6Helper
    {
        /// <summary>推送的期号(如 20261218-0042)转为程序的期号(202612180042)</summary>
        public static string FormatExpect(string pPeriod)
        {
            return pPeriod.Replace("-", "");
        }
    }
}
