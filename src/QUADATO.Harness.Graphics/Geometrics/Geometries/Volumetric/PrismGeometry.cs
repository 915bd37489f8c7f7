/*
 * Holds a point list and a plane for a prism and computes nothing from them. Each setter raises
 * OnPropertyChanged with the property name, but the constructor assigns the fields directly, so
 * building an instance raises no notification.
 */
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
    public class PrismGeometry : Geometry
    {
        /// <summary>
        /// Unlike the other volumetric geometries here, these fields carry no SerializedAttribute.
        /// </summary>
        private Point3List _Points;
        private Plane _Plane;

        public PrismGeometry()
            : base()
        {
        }

        public PrismGeometry(Point3List points, Plane plane)
            : base()
        {
            _Points = points;
            _Plane = plane;
        }

        public Point3List Points
        {
            set
            {
                _Points = value;
                OnPropertyChanged("Points");
            }
            get
            {
                return _Points;
            }
        }

        public Plane Plane
        {
            set
            {
                _Plane = value;
                OnPropertyChanged("Plane");
            }
            get
            {
                return _Plane;
            }
        }

   }
}
