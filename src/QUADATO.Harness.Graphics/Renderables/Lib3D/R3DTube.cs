namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.Core.Props;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.Extensions;

    /// <summary>
    /// Класс трубы.
    /// </summary>
    [Serializable]
    [Harness.Common.Persistence.SerializedClass("r3_tube")]
    public class R3DTube : R3DOrientedShell
    {
        /// <summary>
        /// Координаты центра трубы.
        /// </summary>
        [Harness.Common.Persistence.Serialized("centr")]
        private Point3 _center;

        /// <summary>
        /// Внешний радиус, значение со всеми размерностями.
        /// </summary>
        [Harness.Common.Persistence.Serialized("orVH")]
        private ValueHolder _oR_VH;

        /// <summary>
        /// Внутренний радиус, значение со всеми размерностями.
        /// </summary>
        [Harness.Common.Persistence.Serialized("irVH")]
        private ValueHolder _iR_VH;

        /// <summary>
        /// Высота, значение со всеми размерностями.
        /// </summary>
        [Harness.Common.Persistence.Serialized("hVH")]
        private ValueHolder _H_VH;

        /// <summary>
        /// Геометрия.
        /// </summary>
        private TubeGeometry _geometry;

        /// <inheritdoc />
        protected R3DTube()
            : base()
        {
        }

        /// <summary>
        /// Создает новую трубу по заданным параметрам.
        /// </summary>
        /// <param name="center">Координаты центра.</param>
        /// <param name="InnerRadius">Внутренний радиус.</param>
        /// <param name="OuterRadius">Внешний радиус.</param>
        /// <param name="height">Высота.</param>
        /// <param name="rotation">Вектор ориентации.</param>
        /// <param name="param">Базовый примитив.</param>
        public R3DTube(Point3 center, float InnerRadius, float OuterRadius, float height, Vector3 rotation, IRenderableParams param)
            : base(rotation, true, param)
        {
            // _geometry must already be set when this body runs, or these assignments throw. The
            // centre is stored only on the scene node; _center is filled during deserialization.
            _SceneNode.Translation = center.ToVector3();
            _geometry.OuterRadius = OuterRadius;
            _geometry.InnerRadius = InnerRadius;
            _geometry.Height = height;
        }

        /// <inheritdoc />
        public override void AfterDeserialize()
        {
            // The centre is rebuilt from the combined transforms before the base call, while both
            // are still in place. If either is missing, the serialized "centr" value is kept as it
            // is.
            if(_pTransform != null && _cTransform != null)
            {
                _center = (Point3)(_pTransform.Matrix * _cTransform.Matrix).Translation;
            }

            base.AfterDeserialize();

            // Applied after base.AfterDeserialize, so this translation is the one the node is left
            // with.
            _SceneNode.Translation = _center;
        }

        /// <inheritdoc />
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_tube; }
        }

        /// <inheritdoc />
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Built only once; later calls yield the same instance. The stored value holders are
            // used only when all three were read. Otherwise a zero-size tube is created and the
            // sizes are set afterwards. The constructor takes the inner radius first, then the
            // outer radius, then the height.
            if(_geometry == null)
            {
                if(_oR_VH != null && _iR_VH != null && _H_VH != null)
                {
                    _geometry = new TubeGeometry(_iR_VH, _oR_VH, _H_VH);
                }
                else
                {
                    _geometry = new TubeGeometry(0f, 0f, 0f);
                }
            }

            yield return _geometry;
        }

        /// <inheritdoc />
        protected override void SetUpGeometries()
        {
            // When _geometry was not produced by CreateGeometries, it is looked up on the scene
            // node instead. If no TubeGeometry is found there, it stays null and every size
            // property below throws.
            if(_geometry != null)
            {
                // geometry has been already created and setup
                return;
            }

            // getting geometry
            _geometry = _SceneNode.Geometries.ExactType<TubeGeometry>().FirstOrDefault();
        }

        /// <summary>
        /// Получает или задает внешний радиус со всеми размерностями.
        /// </summary>
        [Editable(Name = "pgnOuterRadius", Description = "pgdOuterRadius", Category = "pgcAdvanced", UnitClass = Harness.Common.UNIT_CLASS.LENGTH)]
        [ForceRefresh]
        public ValueHolder OuterRadius_VH
        {
            // All size properties forward to _geometry and keep no copy of their own, so they need
            // it to be non-null.
            get
            {
                return _geometry.OuterRadius_V;
            }

            set
            {
                _geometry.OuterRadius_V = value;
            }
        }

        /// <summary>
        /// Получает или задает внутренний радиус со всеми размерностями.
        /// </summary>
        [Editable(Name = "pgnInnerRadius", Description = "pgdInnerRadius", Category = "pgcAdvanced", UnitClass = Harness.Common.UNIT_CLASS.LENGTH)]
        [ForceRefresh]
        public ValueHolder InnerRadius_VH
        {
            get
            {
                return _geometry.InnerRadius_V;
            }

            set
            {
                _geometry.InnerRadius_V = value;
            }
        }

        /// <summary>
        /// Получает или задает высоту со всеми размерностями.
        /// </summary>
        [Editable(Name = "pgnHeight", Description = "pgdHeight", Category = "pgcAdvanced", UnitClass = Harness.Common.UNIT_CLASS.LENGTH)]
        public ValueHolder Height_VH
        {
            get
            {
                return _geometry.Height_V;
            }

            set
            {
                _geometry.Height_V = value;
            }
        }

        /// <summary>
        /// Gets or sets outer radius.
        /// </summary>
        public float OuterRadius
        {
            get
            {
                return _geometry.OuterRadius;
            }
            set
            {
                _geometry.OuterRadius = value;
            }
        }

        /// <summary>
        /// Gets or sets inner radius.
        /// </summary>
        public float InnerRadius
        {
            get
            {
                return _geometry.InnerRadius;
            }
            set
            {
                _geometry.InnerRadius = value;
            }
        }

        /// <summary>
        /// Gets or sets height.
        /// </summary>
        public float Height
        {
            get
            {
                return _geometry.Height;
            }
            set
            {
                _geometry.Height = value;
            }
        }

        /// <inheritdoc />
        protected override void CreateShell(float quality)
        {
        }

        /// <inheritdoc />
        protected override void CreateKeyPoints()
        {
            // Adds the base centre and the top centre at Height along Z. For Height 2 they are
            // (0,0,0) and (0,0,2).
            base.CreateKeyPoints();
            _KeyPoints.Add(new Point3(0, 0, 0));
            _KeyPoints.Add(new Point3(0, 0, _geometry.Height));
        }

        /// <summary>
        /// Sets inner and outer radii.
        /// </summary>
        /// <param name="r1">First radius.</param>
        /// <param name="r2">Second radius.</param>
        public bool SetRadii(float r1, float r2)
        {
            // Invalid input returns false and leaves both radii unchanged. Otherwise the smaller
            // value becomes the inner radius whatever the argument order: SetRadii(5, 3) gives
            // outer 5 and inner 3. Equal values set both radii to the same number.
            if(r1.IsValid() == false ||
                r2.IsValid() == false)
            {
                return false;
            }

            if(r1 < r2)
            {
                InnerRadius = r1;
                OuterRadius = r2;
            }
            else
            {
                OuterRadius = r1;
                InnerRadius = r2;
            }

            return true;
        }
    }
}
