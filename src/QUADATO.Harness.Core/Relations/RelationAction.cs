namespace QUADATO.Harness.Core.Relations
{
    /// <summary>
    /// Action of the master that a relation passes on to the slave.
    /// </summary>
    public enum RelationAction
    {
        Translate,
        Rotate,
        Scale,
        Delete
    }
}
