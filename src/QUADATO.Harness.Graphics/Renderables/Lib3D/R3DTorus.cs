/*
 * Shows a torus whose shape lives in a TorusGeometry on the scene node and whose position is the
 * node's translation. CreateGeometries makes an empty geometry or SetUpGeometries takes it from
 * the node. The radius setters then write into it, keeping the minor radius between 1e-05 and the
 * major radius. The serialized names "inner", "outer", "rad" and "rad2" are registered as removed
 * fields, the last two mapped onto the radii. After deserialization the center comes from the
 * stored transforms when both exist.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;

    /// <summary>
    /// Тор.
    /// </summary>
    [Serializable]
    [Harness.Common.Persistence.SerializedClass("r3_torus")]
    public class R3DTorus : R3DOrientedShell
    {
        /// <summary>
        /// Координаты центра тора.
        /// </summary>
        [Harness.Common.Persistence.Serialized("centr")]
        protected MathLib.Point3 _center;

        /// <summary>
        /// Геометрия.
        /// </summary>
        private TorusGeometry _geometry;

        /// <summary>
        /// Initializes a new instance of the <see cref="R3DTorus"/> class.
        /// </summary>
        protected R3DTorus()
            : base()
        {
            InitializeRemovedFields();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R3DTorus"/> class.
        /// </summary>
        /// <param name="center">Координаты центра тора.</param>
        /// <param name="majorRadius">Внешний радиус.</param>
        /// <param name="minorRadius">Внутренний радиус.</param>
        /// <param name="orientation">Ориентация.</param>
        /// <param name="register"><b>true</b> - регистрировать примитив в файле графических данных.</param>
        /// <param name="param">Параметры графического примитива.</param>
        public R3DTorus(MathLib.Point3 center, float majorRadius, float minorRadius, MathLib.Vector3 orientation, bool register, IRenderableParams param)
            : base(orientation, register, param)
        {
            // _geometry must exist when the base constructor returns; radii are assigned directly,
            // so the clamping in MainRad_VH and SecRad_VH does not apply.
            _SceneNode.Translation = center.ToVector3();
            _geometry.MajorRadius = majorRadius;
            _geometry.MinorRadius = minorRadius;

            InitializeRemovedFields();
        }

        /// <summary>
        /// "inner" and "outer" are accepted and discarded; "rad" and "rad2" are read as
        /// ValueHolder, and their NumVal, narrowed to float, becomes the major and minor radius.
        /// </summary>
        private void InitializeRemovedFields()
        {
            this.AddRemovedField("inner", typeof(Core.Props.ValueHolder), null, null);
            this.AddRemovedField("outer", typeof(Core.Props.ValueHolder), null, null);
            this.AddRemovedField(
                "rad",
                typeof(Core.Props.ValueHolder),
                value => _geometry.MajorRadius = (float)((Core.Props.ValueHolder)value).NumVal);
            this.AddRemovedField(
                "rad2",
                typeof(Core.Props.ValueHolder),
                value => _geometry.MinorRadius = (float)((Core.Props.ValueHolder)value).NumVal);
        }

        /// <inheritdoc />
        public override void AfterDeserialize()
        {
            // With both parent and child transforms loaded, the center is the translation of their
            // product, replacing the stored "centr" value; otherwise the deserialized _center
            // stays.
            if(_pTransform != null && _cTransform != null)
            {
                _center = (MathLib.Point3)(_pTransform.Matrix * _cTransform.Matrix).Translation;
            }

            base.AfterDeserialize();

            // Set after base.AfterDeserialize so this center overrides any translation the base
            // assigned.
            _SceneNode.Translation = _center;
        }

        /// <inheritdoc />
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_torus; }
        }

        /// <inheritdoc />
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Created only once; later calls yield the same instance.
            if(_geometry == null)
            {
                _geometry = new TorusGeometry(0f, 0f);
            }

            yield return _geometry;
        }

        /// <inheritdoc />
        protected override void SetUpGeometries()
        {
            // Otherwise the node's first geometry of exactly TorusGeometry type is taken, or null
            // if there is none.
            if(_geometry != null)
            {
                // geometry has been already created and setup
                return;
            }

            // getting geometry
            _geometry = _SceneNode.Geometries.ExactType<TorusGeometry>().FirstOrDefault();
        }

        /// <summary>
        /// Получает или задает главный радиус тора.
        /// </summary>
        [Editable(Name = "pgnMainRadius", Description = "pgdMainRadius", Category = "pgcAdvanced", UnitClass = Harness.Common.UNIT_CLASS.LENGTH)]
        [ForceRefresh]
        public Core.Props.ValueHolder MainRad_VH
        {
            get
            {
                return _geometry.MajorRadiusV;
            }

            set
            {
                // The sign is dropped and the result raised to at least the minor radius, e.g. -3
                // with minor radius 5 becomes 5.
                float rad = (float)Math.Abs(value.NumVal);

                if(rad < _geometry.MinorRadius)
                {
                    rad = _geometry.MinorRadius;
                }

                _geometry.MajorRadius = rad;
            }
        }

        /// <summary>
        /// Получает или задает вспомогательный радиус тора.
        /// </summary>
        [Editable(Name = "pgnSecRadius", Description = "pgdSecRadius", Category = "pgcAdvanced", UnitClass = Harness.Common.UNIT_CLASS.LENGTH)]
        [ForceRefresh]
        public Core.Props.ValueHolder SecRad_VH
        {
            get
            {
                return _geometry.MinorRadiusV;
            }

            set
            {
                // The value is made positive and clamped to [1e-05, MajorRadius]; e.g. 0 becomes
                // 1e-05, and 12 with major radius 10 becomes 10. The upper bound is checked last,
                // so it wins when the major radius is below 1e-05.
                float rad = (float)Math.Abs(value.NumVal);

                if(rad < 1e-05f)
                {
                    rad = 1e-05f;
                }

                if(rad > _geometry.MajorRadius)
                {
                    rad = _geometry.MajorRadius;
                }

                _geometry.MinorRadius = rad;
            }
        }

        /// <inheritdoc />
        protected override void CreateShell(float quality)
        {
        }

        /// <inheritdoc />
        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            // The local origin is added after the base key points.
            _KeyPoints.Add(MathLib.Point3.Zero);
        }

        /// <summary>
        /// Изменяет параметры тора на заданные.
        /// </summary>
        /// <param name="center">Новый центр.</param>
        /// <param name="majorRadius">Новый внешний радиус.</param>
        /// <param name="minorRadius">Новый внутренний радиус.</param>
        public void ChangeParameters(MathLib.Point3 center, float majorRadius, float minorRadius)
        {
            _SceneNode.Translation = center.ToVector3();

            // The minor radius is set before and after the major one because each setter clamps
            // against the other's current value. From radii 10 and 2 to 20 and 15: the first call
            // gives 10, the major becomes 20, the last call gives 15. From 20 and 15 to 10 and 2,
            // the first call lets the major drop to 10 instead of being held at 15. Units come
            // from the current values.
            this.SecRad_VH = new Core.Props.ValueHolder(minorRadius, this.SecRad_VH.UNIT);
            this.MainRad_VH = new Core.Props.ValueHolder(majorRadius, this.MainRad_VH.UNIT);
            this.SecRad_VH = new Core.Props.ValueHolder(minorRadius, this.SecRad_VH.UNIT);
        }

        /// <summary>
        /// Gets diameter of this component.
        /// </summary>
        /// <returns>Crossing diameter.</returns>
        public float GetDiameter() => _geometry.GetDiameter();
    }
}
