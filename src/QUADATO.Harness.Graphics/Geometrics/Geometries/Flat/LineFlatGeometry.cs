/*
 * Describes a flat line segment by its start and end points and a line width kept in the inherited
 * _width field, with a vector derived from the two points. Every setter in the abstract base
 * raises a notification. The concrete variants expose the width either as an integer for
 * window-fixed lines, rounded through Convert.ToInt32, or as a float for zoomable ones.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    public abstract class LineFlatGeometry : FlatGeometry
    {
        [SerializedAttribute("start")] protected Point3 _start;
        [SerializedAttribute("end")] protected Point3 _end;

        public Point3 Start
        {
            get => _start;
            set
            {
                _start = value;
                RaisePropertyChanged("Start");
            }
        }

        public Point3 End
        {
            get => _end;
            set
            {
                _end = value;
                RaisePropertyChanged("End");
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

        public LineFlatGeometry()
        {
        }

        /// <summary>
        /// Passes only the width to the base. Start and end live in their own fields, so setting
        /// Start or End does not change the inherited origin.
        /// </summary>
        public LineFlatGeometry(Point3 start, Point3 end, float width) : base(true, width)
        {
            _start = start;
            _end = end;
        }

        /// <summary>
        /// Built from the current _start and _end on every read, so it follows later changes to
        /// Start and End.
        /// </summary>
        public Vector3 AsVector => new Vector3(_start, _end);
    }

    [SerializedClass("g_flatlinefixed")]
    [System.Serializable]
    public class LineFlatGeometryFixed : LineFlatGeometry, IWindowFixedLineGeometry
    {
        public int LineWidth
        {
            get => System.Convert.ToInt32(_width);
            set
            {
                _width = System.Convert.ToSingle(value);
                // Notifies under "Weigth", while Width notifies under "Weight", so a listener for
                // one name misses changes made through the other property.
                RaisePropertyChanged("Weigth");
            }
        }
        
        public LineFlatGeometryFixed()
        {
        }
        
        /// <summary>
        /// Line between two points with the width of one pixel.
        /// </summary>
        public LineFlatGeometryFixed(Point3 start, Point3 end) : this(start, end, 1)
        {
        }

        /// <summary>
        /// The integer width is widened to float, and LineWidth reads it back through
        /// Convert.ToInt32.
        /// </summary>
        public LineFlatGeometryFixed(Point3 start, Point3 end, int width) : 
            base(start, end, System.Convert.ToSingle(width))
        {
            
        }
    }

    [SerializedClass("g_flatlinezoom")]
    [System.Serializable]
    public class LineFlatGeometryZoomable : LineFlatGeometry, IZoomableLineGeometry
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
        
        public LineFlatGeometryZoomable()
        {
        }

        public LineFlatGeometryZoomable(Point3 pt1, Point3 pt2, float width) :
            base(pt1, pt2, width)
        {
        }
    }
}
