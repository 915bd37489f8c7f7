/*
 * Abstract base for a flat lightweight polyline that stores its vertices as a Point3ListList,
 * alongside an ArcValList and a line width. Each setter raises a property-change notification
 * under the property's own name.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
    public abstract class LWPolyLineFlatGeometry : FlatGeometry
    {
        [SerializedAttribute("ptsll")] protected Point3ListList _pointsListList;
        [SerializedAttribute("avl")] protected ArcValList _avlist;

        public float Width
        {
            get => _width;
            set
            {
                _width = value;
                RaisePropertyChanged("Width");
            }
        }

        public Point3ListList PointsListList
        {
            get => _pointsListList;
            set
            {
                _pointsListList = value;
                RaisePropertyChanged("PointsListList");
            }
        }

        public ArcValList AvList
        {
            get => _avlist;
            set
            {
                _avlist = value;
                RaisePropertyChanged("AvList");
            }
        }

        public LWPolyLineFlatGeometry()
        {
        }

        /// <summary>
        /// Only the two lists and the width are set here. _origin is not assigned, and neither list
        /// is checked for null.
        /// </summary>
        public LWPolyLineFlatGeometry(Point3ListList pointsListList, ArcValList avlist, float width)
        {
            _pointsListList = pointsListList;
            _avlist = avlist;
            _width = width;
        }
    }
}
