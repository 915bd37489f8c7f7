using System;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Marks a field or property as persistent and gives the key under which its value is written.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class SerializedAttribute : Attribute
    {
        /// <summary>Creates the attribute without a key (set <see cref="Id"/>).</summary>
        public SerializedAttribute()
        {
        }

        /// <summary>Creates the attribute with the member key.</summary>
        public SerializedAttribute(string id)
        {
            Id = id;
        }

        /// <summary>Creates the attribute with the member key and whether the member must be present when reading.</summary>
        public SerializedAttribute(string id, bool isRequired)
        {
            Id = id;
            IsRequired = isRequired;
        }

        /// <summary>The member key written to the stream.</summary>
        public string Id { get; set; }

        /// <summary>True when the member must be present in the stream when an object is read.</summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// True when the owner (an <c>ICustomSerializable</c>) is asked through <c>ShouldSerialize</c>
        /// whether the member is written.
        /// </summary>
        public bool ShouldAskForSer { get; set; }
    }
}
