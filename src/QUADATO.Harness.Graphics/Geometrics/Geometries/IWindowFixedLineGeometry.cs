/*
 * Line geometries with an integer LineWidth, as opposed to the float LineWeight of
 * IZoomableLineGeometry.
 */
namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
	public interface IWindowFixedLineGeometry
	{
		int LineWidth { get; set; }
	}
}
