/*
 * A group renderable that hands most of its transform state and bounds to a GroupSupport helper
 * built over its children. At run time the rotation, scale and transform live in the helper.
 * BeforeSerialize copies them into the serialized fields _r, _s and _m, and AfterDeserialize
 * pushes them back into the helper. Colour, pattern and width are read from the children. Width
 * assignments, flips and key-point collection are passed on to children that are 2D sync or
 * transform renderables. Assignments to colour, the width holder and disabled actions are ignored
 * because those values are derived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_group")]
    public class R2DGroup : BaseTransform2DVHSyncRenderable, IRenderableGroup
    {
        /// <summary>
        /// These three fields are only a snapshot: BeforeSerialize writes them and AfterDeserialize
        /// reads them, while the helper holds the live values.
        /// </summary>
        [Serialized("r")]
        protected Vector3 _r;
        [Serialized("s")]
        protected Vector3 _s;
        [Serialized("m")]
        protected Matrix4 _m;

        [NonSerialized]
        private GroupSupport _grpsup;

        public R2DGroup()
        {
            OwnCalculateKeyPoints = true;
            // The helper wraps the same _children collection, so later changes to the children are
            // visible to it.
            _grpsup = new GroupSupport(this, _children);
        }

        public R2DGroup(IGraphicsControl owner)
        {
// ReSharper disable once VirtualMemberCallInContructor
            OwnCalculateKeyPoints = true;
            _grpsup = new GroupSupport(this, _children);
            // Owner is stored in the helper, which must already exist here; Register runs only
            // after the owner is set.
            Owner = owner;
            Register();
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // Restores the helper's rotation, scale and transform from the snapshot before the
            // base transform is reinitialised.
            _grpsup.SetUp(_r, _s, _m);
            _pTransform.Init();
        }

        public override void BeforeSerialize()
        {
            base.BeforeSerialize();
            // Copies the live helper state into the serialized fields; without this a save would
            // write whatever the fields last held.
            _r = _grpsup.Rotation;
            _s = _grpsup.Scale;
            _m = _grpsup.Transform;
        }

        [Editable(Name = "pgnColor", Description = "pgdColor", Category = "pgcAppearance")]
        public override RendColor ColorCMD => base.ColorCMD;
     
        public override FlexColor Color
        {
            // The colour is always taken from the helper, so any assigned value is discarded.
            get => _grpsup.Color;
            // ReSharper disable once ValueParameterNotUsed
            set {}
        }

        [Editable(Name = "pgnLinePattern", Description = "pgdLinePattern", Category = "pgcAppearance")]
        public override RendPattern PatternCMD => base.PatternCMD;

        public override LPattern Pattern
        {
            get { return GetPatternByChildren(); }
            set { base.Pattern = value; }
        }

        [Editable(Name = "pgnLineWidth", Description = "pgdLineWidth", Category = "pgcAppearance", UnitClass = UNIT_CLASS.LENGTH_SMALL)]
        public override RendWidth WidthCMD => base.WidthCMD;

        public override ValueHolder Width_VH
        {
            // The width holder is derived from the children, and assignments are ignored.
            get { return GetWidthByChildren(); }// ReSharper disable once ValueParameterNotUsed
            set {}
        }

        public override float Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                // Only children of type BaseTransform2DVHSyncRenderable get the new width; other
                // children keep theirs.
                foreach (var item in Children.OfType<BaseTransform2DVHSyncRenderable>())
                {
                    item.Width = value;
                }
            }
        }

        public override Point3 Origin => _grpsup.Origin;
        public override Box BoundingBox => _grpsup.BoundingBox;
        public override Sphere BoundingSphere => _grpsup.BoundingSphere;
        public override Vector3 Translation
        {
            get => _grpsup.Translation;
            set => _grpsup.Translation = value;
        }

        public override Vector3 Rotation
        {
            get => _grpsup.Rotation;
            set => _grpsup.Rotation = value;
        }

        public override Vector3 Scale
        {
            get => _grpsup.Scale;
            set => _grpsup.Scale = value;
        }

        public override RenderableActionType DisabledActions
        {
            // Disabled actions are computed by the helper, so assignments have no effect.
            get => _grpsup.GetDisabledActions();
            set {}
        }

        public override bool ShowProperty(string name)
        {
            // Hides the rotation property whenever the helper reports rotation as a disabled
            // action for this group.
            if (name == "Rotation_VH" && ((int)DisabledActions).TestFlag((int)RenderableActionType.ROTATION))
            {
                return false;
            }
            return base.ShowProperty(name);
        }

        public override void TransformBy(Matrix4 m)
        {
            // All transform operations go to the helper, which owns the group's translation,
            // rotation and scale.
            _grpsup.TransformBy(m);
        }

        public override void TranslateBy(Vector3 t)
        {
            _grpsup.TranslateBy(t);
        }

        public override void RotateBy(Vector3 r, Point3 c)
        {
            _grpsup.RotateBy(r, c);
        }

        public override void ScaleBy(Vector3 s, Point3 c)
        {
            _grpsup.ScaleBy(s, c);
        }

        protected override Matrix4 KeyPointsTransform => _grpsup.KeyPointsTransform;
        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            return _grpsup.PrepareKeyPoints(e);
        }

        public ITransformRenderable GetNearestRenderable()
        {
            return _grpsup.GetNearestRenderable();
        }

        protected override void Create()
        {
            IRenderable_Create();
        }
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // Only BaseTransform2DVHSyncRenderable children are flipped; children of other types
            // are left unchanged by this method.
            foreach (var current in Children)
            {
                if (current is BaseTransform2DVHSyncRenderable)
                {
                    ((BaseTransform2DVHSyncRenderable) current).FlipPoints(flip, center);
                }
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            // Circular and elliptical arcs add every key point except their centre, and other
            // transform renderables add all of theirs. For example, an arc with centre (0,0) and
            // end points (1,0) and (0,1) adds only those two end points.
            var ps = new Point3List();
            foreach (var current in Children)
            {
                if (current is R2DCircularArc cArc)
                {
                    ps.AddRange(cArc.KeyPoints.Where(kP => !kP.EqualsWithEps(cArc.Center)));
                }
                else if (current is R2DEllipticalArc eArc)
                {
                    ps.AddRange(eArc.KeyPoints.Where(kP => !kP.EqualsWithEps(eArc.Center)));
                }
                else if (current is ITransformRenderable)
                {
                    ps.AddRange(((ITransformRenderable) current).KeyPoints);
                }
            }
            // Only the extreme points of the combined set are appended after the key points the
            // base created.
            _KeyPoints.AddRange(FindExtremeKeyPoints(ps));
        }
        public IGraphicsControl Owner
        {
            // The owner is kept in the helper rather than in this class.
            get => _grpsup.Owner;
            set => _grpsup.Owner = value;
        }
    }
}
