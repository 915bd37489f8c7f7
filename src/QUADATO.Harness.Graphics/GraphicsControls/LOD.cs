/*
 * A level-of-detail flag and threshold. Its constructors are private, so other code uses default
 * (disabled, 0) or sets the fields directly.
 */
namespace QUADATO.Harness.Graphics.GraphicsControls
{
  public struct LOD
  {
    public bool enabled;
    public int threshold;

    private LOD(int threshold)
    {
      enabled = true;
      this.threshold = threshold;
    }

    private LOD(bool enabled, int threshold)
    {
      this.enabled = enabled;
      this.threshold = threshold;
    }
  }
}
