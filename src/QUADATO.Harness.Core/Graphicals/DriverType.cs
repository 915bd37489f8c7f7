namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Graphics driver a graphics control renders with.
    /// </summary>
    public enum DriverType
    {
        Default,
        OpenGL,
        DirectX,
        GDI
    }
}
