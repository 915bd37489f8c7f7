using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// A text with a switch and a second text, e.g. a table column: its name, whether it is shown and a tag.
    /// </summary>
    [SerializedClass("sbstriple")]
    [Serializable]
    public class StringBoolStringTriple
    {
        /// <summary>
        /// Creates an empty triple.
        /// </summary>
        public StringBoolStringTriple()
        {
        }

        /// <summary>The text.</summary>
        [Serialized("t")]
        public string Text { get; set; }

        /// <summary>The switch.</summary>
        [Serialized("v")]
        public bool Value { get; set; }

        /// <summary>The second text.</summary>
        [Serialized("tag")]
        public string Tag { get; set; }
    }
}
