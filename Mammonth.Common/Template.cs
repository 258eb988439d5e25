using System.IO;

namespace Mammonth.Common
{
    public static class Template
    {
        /// <summary>
        /// The file's text. Its path may be written with Windows backslashes, read as directory
        /// separators here too.
        /// </summary>
        public static string ReadJSON(string path)
        {
            return File.ReadAllText(path.Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
