using System.Collections.Generic;

namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// A list of strings.
    /// </summary>
    public class StringList : List<string>
    {
        /// <summary>Creates an empty list.</summary>
        public StringList()
        {
        }
    }
}
