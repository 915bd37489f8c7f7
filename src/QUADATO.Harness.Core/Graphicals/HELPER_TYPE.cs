namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Helper shown by a 2D graphics control while drawing.
    /// </summary>
    public enum HELPER_TYPE
    {
        None
    }
}
