namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Kind of the lead line of an annotation.
    /// </summary>
    public enum AnnotationLeadLineType
    {
        None,
        /// <summary>The lead line of an accessory annotation.</summary>
        Accessory
    }
}
