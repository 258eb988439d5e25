/*
 * Builds each entry from the local time, file path, method, user and message, separated by tabs,
 * and appends it to the system's log file. CreateDirectory does nothing when App_Data already
 * exists.
 */
using System;
using System.IO;

namespace Mammonth.Common
{
    public static class LogHelper
    {
        /// <summary>
        /// Appends one line to App_Data/&lt;system&gt;.log under the application's folder.
        /// </summary>
        public static void CreateLog(string message, string filePath, string method, string user, string system)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
            Directory.CreateDirectory(folder);
            // Line breaks in the message become spaces, so an entry stays on one line.
            string line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), filePath, method, user,
                (message ?? "").Replace("\r", " ").Replace("\n", " "));
            File.AppendAllText(Path.Combine(folder, system + ".log"), line + Environment.NewLine);
        }
    }
}
