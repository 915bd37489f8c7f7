using System;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Marks a class as persistent and gives the class tag under which its instances are written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false, AllowMultiple = false)]
    public class SerializedClassAttribute : Attribute
    {
        /// <summary>Creates the attribute without a tag (set <see cref="Id"/>).</summary>
        public SerializedClassAttribute()
        {
        }

        /// <summary>Creates the attribute with the class tag.</summary>
        public SerializedClassAttribute(string id)
        {
            Id = id;
        }

        /// <summary>The class tag written to the stream.</summary>
        public string Id { get; set; }
    }
}
