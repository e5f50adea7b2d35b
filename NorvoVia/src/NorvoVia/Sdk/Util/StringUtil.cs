/*
 * Static helpers that normalise strings and test objects for blank or placeholder-like text before
 * the values are used.
 */
using System;

namespace NorvoVia.Sdk.Util
{
    public class StringUtil
    {
        public static String doEmpty(String str)
        {
            return doEmpty(str, "");
        }

        public static String doEmpty(String str, String defaultValue)
        {
            // "null" is matched case-insensitively but untrimmed here, while blanks and the dashed
            // literal are matched after trimming.
            if (str == null || str.ToLower().Equals("null") || str.Trim().Equals("") || str.Trim().Equals("－请选择－"))
            {
                str = defaultValue;
            }
            else if (str.StartsWith("null"))
            {
                // Only a lowercase "null" prefix is removed, so "nullABC" returns "ABC".
                str = str.Substring(4);
            }
            return str.Trim();
        }

        /// <summary>
        /// Differs from the dashed literal in doEmpty, so each method recognises a different
        /// placeholder.
        /// </summary>
        private static String PLEASE_SELECT = "请选择...";

        public static bool notEmpty(object o)
        {
            return (o != null && !"".Equals(o.ToString().Trim()) && !"null".Equals(o.ToString().Trim().ToLower()) && !"undefined".Equals(o.ToString().Trim().ToLower()) && !PLEASE_SELECT.Equals(o.ToString().Trim()));
        }
        public static bool empty(object o)
        {
            // Exact negation of notEmpty, so the two always return opposite results.
            return (o == null || "".Equals(o.ToString().Trim()) || "null".Equals(o.ToString().Trim().ToLower()) || "undefined".Equals(o.ToString().Trim().ToLower()) || PLEASE_SELECT.Equals(o.ToString().Trim()));
        }
    }
}
