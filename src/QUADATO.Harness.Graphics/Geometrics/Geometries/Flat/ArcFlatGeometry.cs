/*
 * Describes a flat arc as an origin, major and minor vectors, a radius and start and end angles in
 * turns, with the line width kept in the inherited _width field. The abstract base shows each
 * angle both raw and in radians through TwoPI. Its two concrete variants differ only in how they
 * expose the width: an integer LineWidth for the window-fixed variant and a float LineWeight for
 * the zoomable one. Both variants reach FlatGeometry through the protected constructor, which
 * passes on the origin and the width.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    /// <summary>
    /// Fields:
    /// _radius - radius of the arc
    /// _start - angle in Turns (count not in degrees or rad) when arc starts
    /// _end - angle in Turns
    /// </summary>
    public abstract class ArcFlatGeometry : FlatGeometry
    {
        [SerializedAttribute("rad")] protected float _radius;
        [SerializedAttribute("s")] protected float _start;
        [SerializedAttribute("e")] protected float _end;
        [SerializedAttribute("minor")] protected Vector3 _minor;
        [SerializedAttribute("major")] protected Vector3 _major;

        public float Radius
        {
            get => _radius;
            set => _radius = value;
        }

        public float StartAngle
        {
            get => _start;
            set => _start = value;
        }

        public float StartAngleRadians
        {
            // Converts turns to radians by multiplying by TwoPI, so a start of 0.25 turns reads
            // back as a quarter of TwoPI. The setter divides, so a round trip keeps the value up
            // to float rounding.
            get => StartAngle * MathUtils2D.TwoPI;
            set => StartAngle = value / MathUtils2D.TwoPI;
        }

        public float EndAngle
        {
            get => _end;
            set => _end = value;
        }

        public float EndAngleRadians
        {
            // Does the same turn-to-radian conversion as StartAngleRadians, applied to _end.
            get => EndAngle * MathUtils2D.TwoPI;
            set => EndAngle = value / MathUtils2D.TwoPI;
        }

        public Vector3 Major
        {
            get => _major;
            set => _major = value;
        }

        public Vector3 Minor
        {
            get => _minor;
            set => _minor = value;
        }

        public ArcFlatGeometry()
        {
        }

        /// <summary>
        /// Radius is not a parameter, so _radius stays at 0 until Radius is assigned. None of the
        /// properties of this base class raise change notifications.
        /// </summary>
        protected ArcFlatGeometry(Point3 origin, Vector3 major, Vector3 minor, float start, float end, float width) : base(true, origin, 0, width)
        {
            _major = major;
            _minor = minor;
            _start = start;
            _end = end;
        }
    }

    [SerializedClass("g_flatarcfixed")]
    [System.Serializable]
    public class ArcFlatGeometryFixed : ArcFlatGeometry, IWindowFixedLineGeometry
    {
        public int LineWidth
        {
            // Convert.ToInt32 rounds half to even, so a stored width of 2.5 reads as 2 and 3.5
            // reads as 4.
            get => System.Convert.ToInt32(_width);
            set
            {
                _width = System.Convert.ToSingle(value);
                RaisePropertyChanged("Weigth");
            }
        }

        public ArcFlatGeometryFixed()
        {
        }
        
        /// <summary>
        /// The integer width is widened to float before it reaches the base constructor, so
        /// LineWidth returns it unchanged.
        /// </summary>
        public ArcFlatGeometryFixed(Point3 center, Vector3 major, Vector3 minor, float start, float end, int width) :
            base(center, major, minor, start, end, System.Convert.ToSingle(width))
        {
        }
    }

    [SerializedClass("g_flatarczoomable")]
    [System.Serializable]
    public class ArcFlatGeometryZoomable : ArcFlatGeometry, IZoomableLineGeometry
    {
        public float LineWeight
        {
            // Returns the stored float as it is, with no rounding, unlike LineWidth in the fixed
            // variant.
            get => _width;
            set
            {
                _width = value;
                RaisePropertyChanged("Weigth");
            }
        }

        public ArcFlatGeometryZoomable()
        {
        }
        
        public ArcFlatGeometryZoomable(Point3 center, Vector3 major, Vector3 minor, float start, float end, float width) :
            base(center, major, minor, start, end, width)
        {
        }
    }
}
