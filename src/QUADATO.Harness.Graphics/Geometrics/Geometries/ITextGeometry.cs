/*
 * Contract for any geometry carrying a readable and writable text string.
 */
namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
	public interface ITextGeometry
	{
		string Text { get; set; }
	}
}
