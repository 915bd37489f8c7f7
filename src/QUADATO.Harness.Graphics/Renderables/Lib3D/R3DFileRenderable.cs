/*
 * Shows imported geometry of arbitrary shape, keeping only its transform and the name of the
 * imported file as its own state. The safety-data hooks write nothing, and loading safety data
 * only schedules matrix and property updates. Key points use an identity transform, and scaling
 * takes one uniform factor.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using Core.Attributes;
    using Geometrics;
    using MathLib;
    using Harness.Common.Persistence;
    using Renderables.Common;
    using MathLib.Styling;
    using System.IO;

    /// <summary>
    /// Объект, позволяющий отрисовывать геометрию произвольной формы.
    /// </summary>
    [Serializable]
    [SerializedClass("r_f_rend")]
    public class R3DFileRenderable : R3DBaseTransformRenderable, IR3DImportedGeometry
    {
        /// <inheritdoc />
        protected R3DFileRenderable()
        {
            // Same key-point settings as R3DFileEntity; unlike it, the color starts as
            // FlexColor.Invalid and scaling is enabled.
            _disabledActions = RenderableActionType.Quality;
            _Color = FlexColor.Invalid;
            VertexKeyPoints = true;
            DelayedKeyPoints = true;
            OwnCalculateKeyPoints = true;
            ScaleEnabled = true;
        }

        /// <summary>
        /// Равномерный масштаб объекта.
        /// </summary>
        [Editable(Name = "pgnScale", Description = "pgdScale", Category = "pgcPosition", UnitClass = Harness.Common.UNIT_CLASS.RELATION)]
        [ForceRefresh]
        public float PG_Scale
        {
            get
            {
                return Scale.X;
            }

            set
            {
                // One value sets all three axes; the getter reads X only.
                Scale = new MathLib.Vector3(value, value, value);
            }
        }

        /// <summary>
        /// Имя импортированного файла.
        /// </summary>
        [Serialized("importedfile")]
        public string ImportedFile { private get; set; }

        /// <inheritdoc />
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r_f_rend; }
        }

        /// <inheritdoc />
        public override Boolean GenerateSafetyData
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc />
        public override byte[] FillSafetyData()
        {
            return null;
        }

        /// <inheritdoc />
        public override void FillSafetyData(Stream where)
        {
        }

        /// <inheritdoc />
        public override void LoadFromSafetyData(byte[] userdata)
        {
            // The userdata bytes are ignored; pending update flags are replaced with Matrix and
            // Properties only.
            _needUpdate = RenderableUpdateType.Matrix | RenderableUpdateType.Properties;
        }

        /// <summary>
        /// Точка в глобальной СК, с которой отображается объект-манипулятор, позволяющий определить положение данной линии.
        /// </summary>
        public Vector3 ManipulatorOrigin
        {
            get
            {
                // The bounding sphere center is cast to a vector to place the manipulator.
                return (Vector3)BoundingSphere.center;
            }
        }

        /// <inheritdoc />
        protected override Matrix4 KeyPointsTransform
        {
            get
            {
                return Matrix4.Identity;
            }
        }
    }
}
