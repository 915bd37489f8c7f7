/*
 * Defines a serializable 2D connector symbol whose grip key points are taken from its child
 * renderables. The key points are built lazily and cached in _KeyPoints. CreateKeyPoints,
 * PrepareKeyPoints and PrepareKeyPointsOffsets each fill that cache when it is null or empty. They
 * do so by collecting the key point positions of every child that is not an R2DCSymbol and mapping
 * them into the symbol's own frame. Once filled, the cache is reused as it stands.
 */
using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Interfaces;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

using QUADATO.Harness.Graphics.Renderables.CableDrawing.Symbols;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Operators;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2R2Dcnsymb")]
    public class R2DCConnectorSymbol : BaseTransform2DFixedGripRenderable
    {
        public R2DCConnectorSymbol() : base()
        {
            Initialize();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the content flags are set before the colour
        /// is stored in _Color.
        /// </summary>
        public R2DCConnectorSymbol(FlexColor color) : this()
        {
            _Color = color;
        }

        /// <summary>
        /// Adds line, face and edge to the content flags with a bitwise OR, which keeps any flags
        /// already set, and turns on child Z ordering.
        /// </summary>
        void Initialize()
        {
            _ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;

            _childrenZOrder = true;
        }

        public override void AfterDeserialize()
        {            
            base.AfterDeserialize();
        }

        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            return new R2DKeyPoint(position, parent, index);
        }

        /// <summary>
        /// After the base creates its key points, this fills the cached list only if it is still
        /// null or empty.
        /// </summary>
        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            EnsureKeyPointsExist();
        }

        /// <summary>
        /// Rebuilds _KeyPoints from scratch and also returns it. Children that are R2DCSymbol are
        /// skipped. Each other child's key point positions are multiplied by the inverse of this
        /// symbol's transform matrix, which gives positions in the symbol's local frame. An
        /// FMouseEventArgs built with null is passed because no real mouse event exists here.
        /// </summary>
        List<Point3> ObtainKeyPoints()
        {
            _KeyPoints = new List<Point3>();

            foreach (IRenderable rend in this.ChildrenFlat().Where(rend => !(rend is R2DCSymbol)))
            {
                foreach (Point3 childKp in rend.GetKeyPointsPositions(new FMouseEventArgs(null)))
                {
                    _KeyPoints.Add(Transform.Matrix.Inverse() * childKp);
                }
            }

            return _KeyPoints;
        }

        private void EnsureKeyPointsExist()
        {
            if(_KeyPoints == null || _KeyPoints.Count <= 0)
            {
                _KeyPoints = ObtainKeyPoints();
            }
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();

            return _KeyPoints;
        }

        /// <summary>
        /// The offsets are just the indices of the cached key points, so three key points give 0,
        /// 1, 2.
        /// </summary>
        public override List<int> PrepareKeyPointsOffsets(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();

            List<int> keyPointsOffsets = new List<int>();
            for (int i = 0; i < _KeyPoints.Count; i++)
            {
                keyPointsOffsets.Add(i);
            }

            return keyPointsOffsets;
        }
    }
}
