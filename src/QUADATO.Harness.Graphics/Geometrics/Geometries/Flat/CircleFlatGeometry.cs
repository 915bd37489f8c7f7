/*
 * Describes a flat circle as an origin, a normal vector and a radius, with the line width kept in
 * the inherited _width field. Every setter in the abstract base raises a property-change
 * notification. The two concrete variants add an integer LineWidth for window-fixed lines or a
 * float LineWeight for zoomable ones. Both read and write the same _width that Width exposes.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    public abstract class CircleFlatGeometry : FlatGeometry
    {
        [SerializedAttribute("rad")] protected float _radius;
        [SerializedAttribute("normal")] protected Vector3 _normal;

        public float Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                RaisePropertyChanged("Radius");
            }
        }

        public Vector3 Normal
        {
            get => _normal;
            set
            {
                _normal = value;
                RaisePropertyChanged("Normal");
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

        /// <summary>
        /// With no arguments, the normal defaults to the Z unit vector, so the circle lies in the
        /// XY plane until Normal is set.
        /// </summary>
        protected CircleFlatGeometry()
        {
            _normal = Vector3.UnitZ;
        }

        /// <summary>
        /// Writes _origin and _width directly instead of calling a parameterized base constructor.
        /// The normal is stored as given, with no normalization or zero check.
        /// </summary>
        protected CircleFlatGeometry(Point3 origin, Vector3 normal, float radius, float width)
        {
            _origin = origin;
            _radius = radius;
            _normal = normal;
            _width = width;
        }
    }

    [SerializedClass("g_flatcirclefixed")]
    [System.Serializable]
    public class CircleFlatGeometryFixed : CircleFlatGeometry, IWindowFixedLineGeometry
    {
        public int LineWidth
        {
            // Convert.ToInt32 rounds half to even, so a width of 1.5 written through Width reads
            // here as 2, and 0.5 reads as 0.
            get => System.Convert.ToInt32(_width);
            set
            {
                _width = System.Convert.ToSingle(value);
                // Notifies under "Weigth", while Width notifies under "Weight", so a listener for
                // one name misses changes made through the other property.
                RaisePropertyChanged("Weigth");
            }
        }

        public CircleFlatGeometryFixed()
        {
        }
        
        public CircleFlatGeometryFixed(Point3 center, Vector3 normal, float radius, int width) :
            base(center, normal, radius, System.Convert.ToSingle(width))
        {
        }
    }

    [SerializedClass("g_flatcirclezoomable")]
    [System.Serializable]
    public class CircleFlatGeometryZoomable : CircleFlatGeometry, IZoomableLineGeometry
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

        public CircleFlatGeometryZoomable()
        {
        }
        
        public CircleFlatGeometryZoomable(Point3 center, Vector3 normal, float radius, float width) :
            base(center, normal, radius, width)
        {
        }
    }
}
