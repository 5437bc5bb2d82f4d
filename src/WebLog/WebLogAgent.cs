/*
 * Error log of the platform requests, written to the program's log.
 */
using IntelligentPlanning;

namespace WebLog
{
    public static class WebLogAgent
    {
        public static void Error(string pText)
        {
            LogFunction.WriteLog("[Error] " + pText);
        }
    }
}
