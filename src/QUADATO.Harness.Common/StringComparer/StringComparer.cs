/*
 * Natural text ordering that walks both strings with separate indices, because digit runs of
 * different lengths, such as "2" and "10", must be consumed as whole numbers.
 */
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.StringComparer
{
    /// <summary>
    /// Comparers of texts.
    /// </summary>
    public static class StringComparer
    {
        /// <summary>
        /// A comparer that sorts texts naturally: runs of digits compare by their numeric
        /// value ("X2" before "X10"), the other parts compare ignoring case.
        /// </summary>
        public static IComparer<string> TextNumberComparer_Default()
        {
            return new TextNumberComparer();
        }

        /// <summary>
        /// Natural order of texts with numbers.
        /// </summary>
        private class TextNumberComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                // Null sorts before any string, and two nulls are equal.
                if (x == null || y == null)
                {
                    return x == null ? (y == null ? 0 : -1) : 1;
                }
                int i = 0;
                int j = 0;
                while (i < x.Length && j < y.Length)
                {
                    if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                    {
                        int startX = i;
                        int startY = j;
                        while (i < x.Length && char.IsDigit(x[i])) i++;
                        while (j < y.Length && char.IsDigit(y[j])) j++;
                        // Digit runs are compared as text, not parsed, so numbers of any length
                        // cannot overflow. Leading zeros are trimmed, so "a007" and "a7" compare
                        // equal.
                        string numX = x.Substring(startX, i - startX).TrimStart('0');
                        string numY = y.Substring(startY, j - startY).TrimStart('0');
                        // After trimming, a shorter run is a smaller number: for "X2" against
                        // "X10", "2" has length 1 and "10" has length 2, so the result is
                        // negative.
                        int result = numX.Length != numY.Length
                            ? numX.Length.CompareTo(numY.Length)
                            : string.CompareOrdinal(numX, numY);
                        if (result != 0)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        // Other characters compare one by one after invariant uppercasing, which
                        // ignores case.
                        int result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                        if (result != 0)
                        {
                            return result;
                        }
                        i++;
                        j++;
                    }
                }
                // When one side runs out, the side with characters left sorts after, so "ab" comes
                // before "abc".
                return (x.Length - i).CompareTo(y.Length - j);
            }
        }
    }
}
