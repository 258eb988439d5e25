using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Mammonth.Common
{
    public static class DataValidator
    {
        /// <summary>
        /// True for a whole number written in digits.
        /// </summary>
        public static bool IsNumber(string text)
        {
            return text != null && Regex.IsMatch(text, "^[0-9]+$");
        }

        /// <summary>
        /// The text without the characters that could end a quoted SQL string or start a comment;
        /// "" for null.
        /// </summary>
        public static string GetSafeSqueryString(string text)
        {
            string safe = text ?? "";
            for (string last = null; last != safe; )
            {
                last = safe;
                safe = Regex.Replace(safe, @"'|--|/\*", "");
            }
            return safe;
        }

        /// <summary>
        /// The given keys, less the skipped ones, whose properties differ between the two models, as
        /// name -> new value. A key that names no property is passed over.
        /// </summary>
        public static Hashtable ComparisonDifferent<T>(T oldModel, T newModel, string[] keys, string[] skipKeys, bool ignoreCase = false)
        {
            Hashtable different = new Hashtable();
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | (ignoreCase ? BindingFlags.IgnoreCase : 0);
            foreach (string key in keys)
            {
                PropertyInfo property = typeof(T).GetProperty(key, flags);
                if (property == null || Array.IndexOf(skipKeys, key) >= 0)
                    continue;
                object now = property.GetValue(newModel, null);
                if (oldModel == null || !Equals(property.GetValue(oldModel, null), now))
                    different[property.Name] = now;
            }
            return different;
        }
    }
}
