using System;

namespace QUADATO.Harness.Common.Uvp
{
    /// <summary>
    /// Names the class in the user value profiles (UVP): the key under which the default
    /// values of its <see cref="UvcPropertyAttribute"/> members are kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class UvcClassAttribute : Attribute
    {
        /// <summary>
        /// Marks the class with its UVP key, e.g. "r2_line".
        /// </summary>
        public UvcClassAttribute(string id)
        {
            ID = id;
        }

        /// <summary>
        /// The UVP key of the class.
        /// </summary>
        public string ID { get; private set; }
    }
}
