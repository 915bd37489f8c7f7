using System;

namespace QUADATO.Harness.Core.Attributes
{
    /// <summary>
    /// Marks a member whose change makes the property grid refresh all shown values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ForceRefreshAttribute : Attribute
    {
    }
}
