/*
 * Text geometry that also reports a float direction for its text.
 */
namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
	public interface IAlignedTextGeometry : ITextGeometry
	{
		float TextDirection { get; }
	}
}
