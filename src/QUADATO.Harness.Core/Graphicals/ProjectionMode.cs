namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Camera projection mode.
    /// </summary>
    public enum ProjectionMode
    {
        Perspective,
        ORTHOGONAL,
        /// <summary>Same as <see cref="ORTHOGONAL"/>.</summary>
        orthographic = ORTHOGONAL,
        /// <summary>Parallel projection, same as <see cref="ORTHOGONAL"/>.</summary>
        PARALLEL = ORTHOGONAL
    }
}
