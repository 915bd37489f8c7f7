/*
 * Describes a flat ellipse as a center held in _origin plus minor and major offset vectors, with
 * the line width kept in the inherited _width field. Every setter in the abstract base raises a
 * property-change notification. The concrete variants expose the width as an integer for
 * window-fixed lines or as a float for zoomable lines. The zoomable variant can also be built
 * directly from an ElArcVals record.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    public abstract class EllipseFlatGeometry : FlatGeometry
    {
        [SerializedAttribute("minorR")] protected Vector3 _minorOffset;
        [SerializedAttribute("majorR")] protected Vector3 _majorOffset;

        public Vector3 MinorOffset
        {
            get => _minorOffset;
            set
            {
                _minorOffset = value;
                RaisePropertyChanged("minorOff");
            }
        }

        public Vector3 MajorOffset
        {
            get => _majorOffset;
            set
            {
                _majorOffset = value;
                RaisePropertyChanged("majorOff");
            }
        }

        public float Width
        {
            get => _width;
            set
            {
                _width = value;
                RaisePropertyChanged("Weight");
            }
        }

        public EllipseFlatGeometry()
        {
        }

        /// <summary>
        /// Writes _origin and _width directly instead of calling a parameterized base constructor.
        /// The offsets are stored as given, with no check that they are perpendicular or non-zero.
        /// </summary>
        public EllipseFlatGeometry(Point3 origin, Vector3 minorOffset, Vector3 majorOffset, float width)
        {
            _origin = origin;
            _minorOffset = minorOffset;
            _majorOffset = majorOffset;
            _width = width;
        }
    }

    [SerializedClass("g_flatellipsefixed")]
    [System.Serializable]
    public class EllipseFlatGeometryFixed : EllipseFlatGeometry, IWindowFixedLineGeometry
    {
        public int LineWidth
        {
            // Convert.ToInt32 rounds half to even, so a stored 2.5 reads as 2.
            get => System.Convert.ToInt32(_width);
            set
            {
                _width = System.Convert.ToSingle(value);
                RaisePropertyChanged("Weigth");
            }
        }
        
        public EllipseFlatGeometryFixed()
        {
        }

        /// <summary>
        /// Unlike the other fixed geometries, this constructor takes the width as a float.
        /// Converting a float to float leaves it unchanged, so a fractional width is stored and
        /// only rounded when read through LineWidth.
        /// </summary>
        public EllipseFlatGeometryFixed(Point3 center, Vector3 minorOffset, Vector3 majorOffset, float width) :
            base(center, minorOffset, majorOffset, System.Convert.ToSingle(width))
        {
        }
    }

    [SerializedClass("g_flatellipsezoomable")]
    [System.Serializable]
    public class EllipseFlatGeometryZoomable : EllipseFlatGeometry, IZoomableLineGeometry
    {
        public float LineWeight
        {
            get => _width;
            set
            {
                _width = value;
                RaisePropertyChanged("Weigth");
            }
        }
        
        public EllipseFlatGeometryZoomable()
        {
        }

        public EllipseFlatGeometryZoomable(Point3 center, Vector3 minorOffset, Vector3 majorOffset, float width) :
            base(center, minorOffset, majorOffset, width)
        {
        }
        
        /// <summary>
        /// Copies only Center, MinorOffset and MajorOffset from elArcVal, then chains to the offset
        /// constructor.
        /// </summary>
        public EllipseFlatGeometryZoomable(MathLib.DataHolders.ElArcVals elArcVal, float width) :
            this(elArcVal.Center, elArcVal.MinorOffset, elArcVal.MajorOffset, width)
        {
        }
    }
}
