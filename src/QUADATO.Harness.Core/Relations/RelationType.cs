namespace QUADATO.Harness.Core.Relations
{
    /// <summary>
    /// Kind of a master-slave relation between two objects.
    /// </summary>
    public enum RelationType
    {
        None,
        /// <summary>The slave follows the transformations of the master.</summary>
        Transform,
        /// <summary>The slave is linked to the master.</summary>
        Link
    }
}
