namespace QUADATO.Harness.Core.Controls
{
    /// <summary>
    /// Reports the progress of a long operation, from 0 to 1.
    /// </summary>
    public delegate void ProgressHandler(object sender, float progress);
}
