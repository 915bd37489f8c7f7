using System;

namespace QUADATO.Harness.Common.Uvp
{
    /// <summary>
    /// Marks a member whose default value is kept in the user value profiles (UVP) of its
    /// class (see <see cref="UvcClassAttribute"/>), under the given key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class UvcPropertyAttribute : Attribute
    {
        /// <summary>
        /// Marks the member with its UVP key, e.g. "uvcColor".
        /// </summary>
        public UvcPropertyAttribute(string id)
        {
            ID = id;
        }

        /// <summary>
        /// The UVP key of the member.
        /// </summary>
        public string ID { get; private set; }
    }
}
