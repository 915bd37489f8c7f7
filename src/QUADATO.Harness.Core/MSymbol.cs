namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Marker symbols drawn for points.
    /// </summary>
    public enum MSymbol
    {
        block,
        CROSS,
        PlusCircle,
        StarSquare,
        StarTriangle,
        SYM_OCTAGON
    }
}
