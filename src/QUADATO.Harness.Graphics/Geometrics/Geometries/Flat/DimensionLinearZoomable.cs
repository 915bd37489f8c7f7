/*
 * Zoomable variant of the linear dimension that exposes the inherited line width as a float
 * LineWeight.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    [SerializedClass("g_dim_zoom")]
    public class DimensionLinearZoomable : DimensionLinearBase, IZoomableLineGeometry
    {
        public DimensionLinearZoomable()
        {
        }
        
        public DimensionLinearZoomable(Point3 dimStart, Point3 dimEnd, string text, Point3 textPos, DimOrientation alignment, float lineWeight) :
            base(dimStart, dimEnd, text, textPos, alignment, lineWeight)
        {
        }

        public float LineWeight
        {
            get => _width;
            set
            {
                _width = value;
                // This notifies under "LineW", the same name LineWidth uses in the fixed variant.
                OnPropertyChanged("LineW");
            }
        }
    }
}
