/*
 * Represents a variant of the assembly member that serializes its GenericPart itself, together
 * with an optional length value for parts that have a BOM unit. Every constructor disables
 * translate, rotate, scale and group actions, and the Visible override keeps the node hidden
 * whatever value is assigned. Setting Part stores it on the scene node and regenerates the name.
 * For a part with a BOM unit, the setter also turns on the length flag and creates a zero length
 * in the configured length unit if none exists yet. ShowProperty hides the composition and
 * selection settings and shows the length only for parts with a BOM unit.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core;
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.Core.Library;
    using QUADATO.Harness.Core.Props;
    using QUADATO.Harness.Core.Props.Collections;
    using QUADATO.Harness.Core.Settings;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.MathLib;

    [SerializedClass("r3d_asmng")]
    public class R3DAssemblyMemberNG : R3DBaseTransformRenderable, IAssemblyMember
    {

        [Serialized("len")] protected ValueHolder _len;
        /// <summary>
        /// This flag is overwritten from Part.HasBomUnit each time a non-null part is assigned.
        /// Between assignments it can be changed through HasLengthValue.
        /// </summary>
        [Serialized("hl")] protected bool _hasLen;

        [Serialized("part")] private GenericPart _p;

        bool _CompositionVisible;

        public event EventHandler CompositionVisibleChanged;

        [Editable(ReadOnly = true, Maximize = true, Name = "pgnCustProps", Description = "pgdCustProps", Category = "pgcCustProps", Editor = ("QUADATO.Harness.AppCore.Controls.PECustomPCtrl, QUADATO.Harness.AppCore"))]
        public override PropertyList Properties
        {
            get
            {
                PropertyList l = new PropertyList();
                l.AddRange(this.Part.Properties.Values.Where(p => p.IsUserDefined));
                return l;
            }
        }

        protected R3DAssemblyMemberNG()
        {
            DisabledActions |= RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Group;
        }

        public R3DAssemblyMemberNG(GenericPart p, bool reg, IRenderableParams param)
                : base(param)
        {
            DisabledActions |= RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Group;

            if (reg)
            {
                Register();
            }

            // The part is assigned last, after the action flags are set and after optional
            // registration, so its setter runs on a member that is already registered when reg is
            // true.
            this.Part = p;
        }

        public R3DAssemblyMemberNG(string id, bool reg, IRenderableParams param)
        {
            DisabledActions |= RenderableActionType.Translate | RenderableActionType.Rotate | RenderableActionType.Scale | RenderableActionType.Group;

            _ID = id;
            // This constructor sets no part. The node comes from the loading context, and the part
            // is expected to arrive through deserialization or the Part setter.
            CreateNode(param.LoadingContext);

            _SceneNode.Flags |= SceneNodeFlags.Selectable | SceneNodeFlags.Highlightable;

            if (reg)
            {
                Register();
            }
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // This puts the deserialized part back on the node, where the Part getter looks for
            // it.
            _SceneNode.SetData(_p, SceneNodeDataType.ApiPart);
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3d_asmng; }
        }

        public GenericPart Part
        {
            get { return _SceneNode.GetData<GenericPart>(SceneNodeDataType.ApiPart); }

            set
            {
                _p = value;
                _SceneNode.SetData(_p, SceneNodeDataType.ApiPart);
                GenerateName();

                // Assigning null clears the part but leaves _hasLen and _len as they were.
                if (_p != null)
                {
                    _hasLen = _p.HasBomUnit;

                    // An existing length is kept, so a length entered earlier survives a change of
                    // part. For example, with a BOM-unit part and _len null, _len becomes 0.0 in
                    // the length unit from Settings.GetUnits().
                    if (_hasLen && _len == null)
                    {
                        _len = new ValueHolder(0.0d, Settings.GetUnits().Length);
                    }
                }
            }
        }

        protected override string GetGeneratedName(string defaultName = null)
        {
            return base.GetGeneratedName(_p == null ? "" : _p.Name);
        }

        [Editable(Name = "pgnCompos", Description = "pgdCompos", Category = "pgcGeneral")]
        public bool CompositionVisible
        {
            get { return _CompositionVisible; }
            set
            {
                _CompositionVisible = value;
                // Unlike the other assembly member, this has no exception list, so every child
                // gets the new value.
                ForEach(B =>
                {
                    B.Visible = value;
                });

                if (CompositionVisibleChanged != null)
                {
                    CompositionVisibleChanged(this, EventArgs.Empty);
                }
            }
        }
        [Editable(Name = "pgnLength", Description = "pgdLength", Category = "pgcGeneral", UnitClass = QUADATO.Harness.Common.UNIT_CLASS.length)]
        public ValueHolder Length_VH
        {
            get { return _len; }
            set
            {
                _len = value;
                // Assigning a length marks the renderable dirty, even when the same holder is
                // assigned again.
                Dirty = true;
            }
        }

        public override Guid Material
        {
            get { return Guid.Empty; }
            set { }
        }

        public bool HasLengthValue
        {
            get
            {
                return _hasLen;
            }
            set
            {
                // This writes the flag directly, and the next non-null Part assignment replaces it
                // with the part's HasBomUnit.
                _hasLen = value;
            }
        }

        public override QUADATO.Harness.Graphics.Renderables.Common.RendColor ColorCMD
        {
            get { return base.ColorCMD; }
        }

        public override bool ShowProperty(string name)
        {
            if (name == "CompositionVisible")
            {
                return false;
            }
            if (name == "Selectable" || name == "Highlightable")
            {
                return false;
            }
            if (name == "Length_VH")
            {
                // Visibility of the length field follows the current part's HasBomUnit, not
                // _hasLen. A member with no part therefore never shows its length.
                return this.Part != null && this.Part.HasBomUnit;
            }
            return base.ShowProperty(name);
        }

        public override bool Visible
        {
            get
            {
                // Because the setter always passes false to the base, this getter returns false
                // after any assignment made through this property.
                return base.Visible;
            }
            set
            {
                // We do not want these members to be visible ever.
                base.Visible = false;
            }
        }
    }
}
