/*
 * The app identity, from App.config.
 */
using System.Configuration;

namespace IntelligentPlanning
{
    public static class AppInfo
    {
        /// <summary>软件标识</summary>
        public static string Biaoshi = ConfigurationManager.AppSettings["Biaoshi"] ?? "";
    }
}
