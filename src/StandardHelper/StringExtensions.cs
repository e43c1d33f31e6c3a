using System.Collections.Generic;

namespace StandardHelper
{
    public static class StringExtensions
    {
        /// <summary>
        /// Joins the values with ", "
        /// </summary>
        public static string ToStringable(this IEnumerable<string> values)
        {
            return string.Join(", ", values);
        }

        /// <summary>
        /// Joins the values with the separator
        /// </summary>
        public static string ToStringable(this IEnumerable<string> values, char separator)
        {
            return string.Join(separator, values);
        }

        /// <summary>
        /// Splits a list of codes separated by ',' or ';', dropping blanks
        /// </summary>
        public static string[] ToArrayable(this string value)
        {
            return value.Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
        }
    }
}
