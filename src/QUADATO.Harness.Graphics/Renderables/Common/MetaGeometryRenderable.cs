using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Utils;


#pragma warning disable S3881, 0659
namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Meta Geometry for creating Visual Feedback.
    /// Do NOT put any normal renderables in here.
    /// Only add MetaGeometries.
    /// </summary>
    public class MetaGeometryRenderable : BaseTransformRenderable_New, IRenderableLink
    {


        #region IRenderableLink implementation
        #region private fields and properties
        /// <summary>
        /// Backs Link. The class adds metageometries as node geometries, never as child
        /// renderables.
        /// </summary>
        private IRenderable _myLink;
        #endregion

        #region Implementation of interface IRenderableLink
        public IRenderable Link
        {
            get
            {
                return _myLink;
            }
            set
            {
                _myLink = value;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Get the plane this MetaGeometry lives in.
        /// </summary>
        public Plane Plane { get; private set; }

        /// <summary>
        /// MetaGeometry Renderable
        /// </summary>
        /// <param name="view">Target View</param>
        /// <param name="plane">Plane on wich this MetaGeometry</param>
        public MetaGeometryRenderable(IGraphicsControl view, Plane plane) :
            base(view as IRenderableParams)
        {
            // The view is cast with "as", so a view that is not IRenderableParams passes null to
            // the base.
            Plane = plane;
        }

        /// <summary>
        /// Add a MetaGeometry
        /// </summary>
        /// <param name="mg">a Metageometry</param>
        public void AddMetageometry(IMetaGeometry mg)
        {
            // Silently does nothing while the node or its geometry list is missing.
            if (_SceneNode == null || _SceneNode.Geometries == null)
                return;

            _SceneNode.Geometries.Add(mg.ToGeometry());
        }

        /// <summary>
        /// Add multiple Metageometries
        /// </summary>
        /// <param name="mgs">A list of metageometries</param>
        public void AddMetageometries(IEnumerable<IMetaGeometry> mgs)
        {
            if (_SceneNode == null || _SceneNode.Geometries == null)
                return;

            // ToGeometry runs lazily inside AddRange, once per item, only after the node check has
            // passed.
            _SceneNode.Geometries.AddRange(mgs.Select(mg => mg.ToGeometry()));
        }
    }
}
