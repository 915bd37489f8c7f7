using System;

namespace QUADATO.Harness.Core.Attributes
{
    /// <summary>
    /// Marks a member that the property grid always loads, also when it is not editable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ForceLoadAttribute : Attribute
    {
    }
}
