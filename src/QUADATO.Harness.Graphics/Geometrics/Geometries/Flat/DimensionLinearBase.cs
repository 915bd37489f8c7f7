/*
 * Holds a linear dimension: a start point stored in the inherited _origin, an end point, a text
 * string with its own anchor point, and an orientation. The line width is passed on to
 * FlatGeometry. The text-geometry interfaces are served from these fields. Setters notify through
 * OnPropertyChanged under short names that differ from the property names, such as "DimStart" for
 * DimensionStart.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    public abstract class DimensionLinearBase : FlatGeometry, IAlignedTextGeometry, ITextGeometry, IZoomableTextGeometry
    {
        public DimensionLinearBase()
        {
        }
        
        /// <summary>
        /// dimStart becomes the geometry's origin through the base constructor, so DimensionStart
        /// and the inherited origin are one value. The text and its position are stored as given,
        /// with no null check.
        /// </summary>
        public DimensionLinearBase(Point3 dimStart, Point3 dimEnd, string text, Point3 textPos, DimOrientation alignment, float lineWeight) :
            base(true, dimStart, 0, lineWeight)
        {
            _end = dimEnd;
            _textPos = textPos;
            _text = text;
            _dimAlignment = alignment;
        }
        
        [SerializedAttribute("orient")] protected DimOrientation _dimAlignment;
        [SerializedAttribute("ePt")] protected Point3 _end;
        [SerializedAttribute("txtPt")] protected Point3 _textPos;
        [SerializedAttribute("txt")] protected string _text;

        public Point3 DimensionStart
        {
            get => _origin;
            set
            {
                _origin = value;
                OnPropertyChanged("DimStart");
            }
        }

        public Point3 DimensionEnd
        {
            get => _end;
            set
            {
                _end = value;
                OnPropertyChanged("DimEnd");
            }
        }

        public Point3 TextPosition
        {
            get => _textPos;
            set
            {
                _textPos = value;
                OnPropertyChanged("TextPos");
            }
        }

        /// <summary>
        /// Has no setter here and reflects whatever the inherited _rotation holds.
        /// </summary>
        public float TextDirection => _rotation;

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public DimOrientation Alignment
        {
            get => _dimAlignment;
            set
            {
                _dimAlignment = value;
                OnPropertyChanged("Alignment");
            }
        }
    }
}
