/*
 * Window-fixed variant of the linear dimension that exposes the inherited line width as an integer
 * LineWidth.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    [SerializedClass("g_dim_fix")]
    public class DimensionLinearFixed : DimensionLinearBase, IWindowFixedLineGeometry
    {
        public DimensionLinearFixed()
        {
        }

        public DimensionLinearFixed(Point3 dimStart, Point3 dimEnd, string text, Point3 textPos, DimOrientation alignment, int lineWeight) :
            base(dimStart, dimEnd, text, textPos, alignment, lineWeight)
        {
        }

        public int LineWidth
        {
            // The cast truncates toward zero, so a stored 2.9 reads as 2, unlike the
            // Convert.ToInt32 rounding in the other fixed geometries.
            get => (int) _width;
            set
            {
                _width = value;
                OnPropertyChanged("LineW");
            }
        }
    }
}
