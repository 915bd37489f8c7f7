namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Performance (constant frame rate) settings of a graphics control.
    /// </summary>
    public class CFR
    {
    }
}
