namespace QUADATO.Harness.MathLib
{
    /// <summary>
    /// Hidden surface removal algorithm used by the renderer.
    /// </summary>
    public enum HSRA
    {
        /// <summary>Hardware depth buffer.</summary>
        ZBuffer,
        /// <summary>Painter's algorithm (draw back to front).</summary>
        Painters,
        /// <summary>Hidden lines are removed.</summary>
        HiddenLine,
        /// <summary>Draw in the order of priorities.</summary>
        Priority
    }
}
