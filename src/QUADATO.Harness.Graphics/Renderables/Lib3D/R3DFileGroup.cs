namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using Core.Attributes;
    using Geometrics;

    /// <summary>
    /// Ссылка на часть графического файла.
    /// </summary>
    [Serializable]
    [Harness.Common.Persistence.SerializedClass("r_f_group")]
    public class R3DFileGroup : R3DEmpty, IR3DImportedGeometry
    {
        /// <summary>
        /// Unlike the public constructor, this one does not call Register.
        /// </summary>
        private R3DFileGroup()
            : base()
        {
            ScaleEnabled = true;
            DelayedKeyPoints = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R3DFileGroup"/> class.
        /// </summary>
        /// <param name="refKey">Reference key - key of renderable in 3D-file.</param>
        /// <param name="param">Renderable object parameters.</param>
        public R3DFileGroup(long refKey, IRenderableParams param)
          : base(refKey, param)
        {
            ScaleEnabled = true;
            DelayedKeyPoints = true;

            // Register comes after the flags are set, so the object is registered already
            // scale-enabled with delayed key points.
            Register();
        }

        /// <summary>
        /// Точка в глобальной СК, с которой отображается объект-манипулятор, позволяющий определить положение данной линии.
        /// </summary>
        public MathLib.Vector3 ManipulatorOrigin
        {
            get
            {
                // The manipulator sits at the bounding sphere center, not at the transform origin.
                return (MathLib.Vector3)BoundingSphere.center;
            }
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
                // One value scales all three axes, so 2 gives (2, 2, 2); the getter reads only X,
                // so a non-uniform Scale set elsewhere shows just its X part.
                Scale = new MathLib.Vector3(value, value, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the geometry of this object was imported from P8.
        /// </summary>
        /// <value><c>true</c> - object was imported; otherwise, <c>false</c>.</value>
        public Boolean ImportedFromP8
        {
            get { return _SceneNode.HasFlag(SceneNodeFlags.P8ImportedGeometry); }
            set
            {
                // The flag is set or cleared bitwise, leaving the other scene node flags
                // unchanged.
                if(value)
                {
                    _SceneNode.Flags |= SceneNodeFlags.P8ImportedGeometry;
                }
                else
                {
                    _SceneNode.Flags &= ~SceneNodeFlags.P8ImportedGeometry;
                }
            }
        }

        /// <inheritdoc />
        public override bool VertexKeyPoints
        {
            get
            {
                // Always reports true whatever was assigned; the setter still stores the value in
                // the base.
                return true;
            }
            set
            {
                base.VertexKeyPoints = value;
            }
        }

        /// <inheritdoc />
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r_f_group; }
        }
    }
}
