using System;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Text helpers.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Formats the text with the arguments, as <see cref="string.Format(string, object[])"/>.
        /// </summary>
        public static string FormatMe(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Tells whether the text equals <paramref name="other"/>, ignoring case.
        /// </summary>
        public static bool Match(this string text, string other)
        {
            return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tells whether the text is null or has no characters.
        /// </summary>
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Tells whether the text is null, empty or only white space.
        /// </summary>
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// Tells whether the text is null or has no characters.
        /// </summary>
        public static bool IsEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Tells whether the text has at least one character.
        /// </summary>
        public static bool IsNotNullOrEmpty(this string text)
        {
            return !string.IsNullOrEmpty(text);
        }
    }
}
