using System;

namespace Framework.Data.Migrations
{
    /// <summary>
    /// Case-insensitive string helpers shared by the migration rules.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// RG_S_631_01
        /// </summary>
        public static bool EstEquivalent(this string originale, string comparee) 
            => string.Equals(originale,comparee, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Converts a string to an enum.
        /// </summary>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <param name="value">The string value to convert.</param>
        /// <param name="defaultValue">The value returned when the string cannot be converted.</param>
        /// <returns>Returns the enum value.</returns>
        /// <example>var value = YourString.ToEnum&lt;YourEnum&gt;(defaultValue);</example>
        public static T ToEnum<T>(this string value, T defaultValue) where T : struct
        {
            // Null, empty or blank input returns the default without trying to parse.
            if (string.IsNullOrWhiteSpace(value)) 
                return defaultValue;

            // Parsing ignores case, so "oracle" and "Oracle" give the same value.
            return !Enum.TryParse(value, true, out T result) ? defaultValue : result;
        }

    }
}
