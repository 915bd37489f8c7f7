/*
 * Abstract base for 3D renderables whose translation, rotation and scale are edited through value
 * lists that read and write the scene node's own transform values. Every constructor sets +Z as
 * the default orientation. Key points for these renderables are created as R3DKeyPoint. Static
 * helpers convert between a rotation vector and a direction, measuring directions against the +Z
 * axis.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using System;
using System.ComponentModel;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using System.Windows.Forms;
using QUADATO.Harness.MathLib.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [Serializable]
    public abstract class R3DBaseTransformRenderable : BaseTransformRenderable_New
    {
        #region Values
        /// <summary>
        /// Persisted by the serializer under the short keys "tr", "rot" and "sc".
        /// </summary>
        [SerializedAttribute("tr")]
        protected ValueHolderList tr;
        [SerializedAttribute("rot")]
        protected ValueHolderList rot;
        [SerializedAttribute("sc")]
        protected ValueHolderList sc;
        #endregion

        #region ctors
        protected R3DBaseTransformRenderable()
        {
            // Each constructor sets +Z, the same reference axis that GetRotation measures
            // orientations against.
            DefaultOrientation = Vector3.UnitZ;
        }
        protected R3DBaseTransformRenderable(IRenderableParams param) : base(param)
        {
            DefaultOrientation = Vector3.UnitZ;
        }

        protected R3DBaseTransformRenderable(long refkey, IRenderableParams param) : base(refkey, param)
        {
            DefaultOrientation = Vector3.UnitZ;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Reads and writes the scene node's Translation_V3 instead of a field of this class, so
        /// the edited value and the node stay in step.
        /// </summary>
        [Editable(Name = "pgnTranslation", Description = "pgdTranslation", Category = "pgcPosition", UnitClass = UNIT_CLASS.LENGTH)]
        public virtual ValueHolderList Translation_VH
        {
            get { return _SceneNode.Translation_V3; }
            set
            {
                _SceneNode.Translation_V3 = value;
            }
        }

        /// <summary>
        /// Reads and writes the node's Orientation_V3 in angle units.
        /// </summary>
        [Editable(Name = "pgnRotation", Description = "pgdRotation", Category = "pgcPosition", UnitClass = UNIT_CLASS.ANGLE)]
        public virtual ValueHolderList Rotation_VH
        {
            get { return _SceneNode.Orientation_V3; }
            set
            {
                _SceneNode.Orientation_V3 = value;
            }
        }

        /// <summary>
        /// The getter exposes only the X component of the node's scale. The setter always applies
        /// one factor to all three axes: setting 2 gives a scale of (2, 2, 2) in the value's unit.
        /// </summary>
        public ValueHolder Scale_VH
        {
            get { return _SceneNode.Scale_V3.X; }
            set
            {
                float scale = (float)value.NumVal;
                _SceneNode.Scale_V3.SetFrom(scale, scale, scale, value.UNIT);
            }
        }
        #endregion
        /// <summary>
        /// Keeps the position, parent and index, and adds this renderable's params.
        /// </summary>
        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            return new R3DKeyPoint(position, parent, index, RenderableParams);
        }

        /// <summary>
        /// returns a Vector3 orientation out of rotation and the base direction
        /// </summary>
        /// <param name="rotation"></param>
        /// <param name="baseDirection"></param>
        /// <returns>Vector3 orientation</returns>
        public static Vector3 GetOrientation(Vector3 rotation, Vector3 baseDirection)
        {   
            // The rotation vector becomes a matrix, which is applied to the base direction. The
            // result is that direction after rotation.
            return Matrix4.FromRotation(rotation) * baseDirection;
        }

        /// <summary>
        /// returns a Vector3 rotation out of the orientation
        /// </summary>
        /// <param name="orientation"></param>
        /// <returns>Vector3 rotation</returns>
        public static Vector3 GetRotation(Vector3 orientation)
        {
            // A rotation that turns +Z onto its exact opposite is not unique, so a fixed half turn
            // about X is returned for that case.
            if(Math3D.VectorsOpposite(Vector3.UnitZ, orientation))
                return new Vector3((float)Math.PI, 0, 0);
            // Builds the matrix that turns +Z onto the orientation and returns its rotation
            // angles.
            return Matrix4.FromRotation(Vector3.UnitZ, orientation).Rotation;
        }
        public static Vector3 GetRotation(Vector3 orientation, float dorotace)
        {
            // In the product, the twist of dorotace about Z is applied first and the
            // +Z-to-orientation turn second, as in the matrix-times-vector use above. The rotation
            // of the combined matrix is returned.
            return (Matrix4.FromRotation(Vector3.UnitZ, orientation)*Matrix4.FromRotation(dorotace * Vector3.UnitZ)).Rotation;
        }
    }
}
