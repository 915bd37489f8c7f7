namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Kind of the lead line of an annotation.
    /// </summary>
    public enum AnnotationLeadLineType
    {
        /// <summary>The plain lead line of an annotation (the default).</summary>
        Line,
        /// <summary>No lead line.</summary>
        None,
        /// <summary>The lead line of an accessory annotation.</summary>
        Accessory
    }
}
