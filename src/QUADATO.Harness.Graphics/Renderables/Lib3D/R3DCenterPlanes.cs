using System;
using System.Linq;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// The three planes through the origin (XY, YZ, XZ) shown as an environment object of the 3D control.
    /// </summary>
    public class R3DCenterPlanes : BaseRenderable_New
    {
        /// <summary>Edge length of the planes.</summary>
        private float _size;

        /// <summary>Creates the planes with the given edge length.</summary>
        public R3DCenterPlanes(float size, IRenderableParams param)
            : base(param)
        {
            _size = size;
            Style = Style.CenterPlanes;
            AddPlane(Vector3.Zero);
            // XY stays unrotated, -π/2 about Y turns it into YZ, and π/2 about X turns it into XZ.
            AddPlane(Vector3.UnitY * -MathUtils.HalfPI);
            AddPlane(Vector3.UnitX * MathUtils.HalfPI);
            TreeNodeVisible = false;
        }

        /// <summary>Edge length of the planes.</summary>
        public float Size
        {
            get { return _size; }
            set
            {
                _size = value;
                // Z scale stays 1 because a plane has no thickness. Only the plane sub-nodes are
                // rescaled.
                foreach (SceneNode n in _SceneNode.SubNodes.ToList())
                    n.Scale = new Vector3(_size, _size, 1f);
            }
        }

        /// <summary>Adds a plane node turned by the given rotation from the XY plane.</summary>
        private void AddPlane(Vector3 rotation)
        {
            SceneNode n = SceneNode.CreateNewNode(_SceneNode.LoadingContext);
            n.Geometries.Add(new PlaneGeometry());
            n.Orientation = rotation;
            // Reads _size, so the constructor must assign _size before adding planes.
            n.Scale = new Vector3(_size, _size, 1f);
            n.Style = Style.CenterPlanes;
            _SceneNode.Add(n);
            // Renderable is read only after the node has been added to the parent.
            n.Renderable.TransferSelection = true;
        }
    }
}
