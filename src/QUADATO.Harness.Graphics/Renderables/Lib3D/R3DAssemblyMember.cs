/*
 * Represents one assembly member whose GenericPart is stored as data on its scene node. It exposes
 * the part's user-defined properties, and its CompositionVisible switch shows or hides the child
 * renderables, except that children recorded as invisible are never shown again. Init runs from
 * both constructors and creates a GroupSupport_New object. Owner, key point preparation, the key
 * point transform and the nearest-renderable lookup all go through that object. After
 * deserialization the _p field is written back onto the node, because the Part getter reads only
 * from the node.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using System.Collections.Generic;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.Core.Library;
    using QUADATO.Harness.Core.Props.Collections;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.GraphicsControls;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.MathLib;
    using System.Linq;
    using QUADATO.Harness.Common;

    [SerializedClass("r3d_asm")]
    public class R3DAssemblyMember : R3DBaseTransformRenderable, IAssemblyMember, IRenderableGroup
    {
        bool _CompositionVisible;

        public event EventHandler CompositionVisibleChanged;

        private GenericPart _p;

        [Editable(ReadOnly = true, Maximize = true, Name = "pgnCustProps", Description = "pgdCustProps", Category = "pgcCustProps", Editor = ("QUADATO.Harness.AppCore.Controls.PECustomPCtrl, QUADATO.Harness.AppCore"))]
        public override PropertyList Properties
        {
            get
            {
                // A new list is built on each read, so adding or removing entries in the returned
                // list leaves Part.Properties unchanged.
                PropertyList l = new PropertyList();
                l.AddRange(this.Part.Properties.Values.Where(p => p.IsUserDefined));
                return l;
            }
        }

        [NonSerialized]
        private GroupSupport_New _grpsup;

        /// <summary>
        /// Keyed by renderable ID, this holds the children that stay hidden when CompositionVisible
        /// is switched on.
        /// </summary>
        System.Collections.Generic.Dictionary<String, QUADATO.Harness.Graphics.Renderables.Common.IRenderable> _invisible = new System.Collections.Generic.Dictionary<String, QUADATO.Harness.Graphics.Renderables.Common.IRenderable>();

        protected R3DAssemblyMember()
        {
            // Init runs in every constructor, so scaling is always disabled and the group support
            // object always exists.
            Init();
        }

        public R3DAssemblyMember(string id, bool reg, IRenderableParams param)
        {
            Init();
            _ID = id;
            // The node must exist before its flags are set on the next line and before Register
            // runs.
            CreateNode(param.LoadingContext);

            _SceneNode.Flags |= SceneNodeFlags.Selectable | SceneNodeFlags.Highlightable;

            if (reg)
            {
                Register();
            }
        }

        private void Init()
        {
            // Scaling is turned off, and OwnCalculateKeyPoints is set so that the key point
            // overrides below, which call into _grpsup, supply the key points.
            DisabledActions |= RenderableActionType.Scale;
            OwnCalculateKeyPoints = true;
            _grpsup = new GroupSupport_New();
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3d_asm; }
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // Part reads from the node, so without this line the node would not hold the part
            // after loading.
            _SceneNode.SetData(_p, SceneNodeDataType.ApiPart);
        }

        public void AddInvisible(IEnumerable<IRenderable> list)
        {
            foreach (IRenderable gr in list)
            {
                // Dictionary.Add throws on a duplicate ID, so a child listed twice, or one already
                // added by an earlier call, fails the call partway through.
                _invisible.Add(gr.ID, gr);
            }
        }

        protected override string GetGeneratedName(string defaultName = null)
        {
            // When there is no part, the base method gets an empty string instead of a part name.
            return base.GetGeneratedName(_p == null ? "" : _p.Name);
        }

        public GenericPart Part
        {
            get { return _SceneNode.GetData<GenericPart>(SceneNodeDataType.ApiPart); }

            set
            {
                // The part is stored in both the field and the node, and the name is then
                // regenerated so it follows the new part's name.
                _p = value;
                _SceneNode.SetData(_p, SceneNodeDataType.ApiPart);
                GenerateName();
            }
        }
        [Editable(Name = "pgnCompos", Description = "pgdCompos", Category = "pgcGeneral"), ForceLoad]
        public bool CompositionVisible
        {
            get { return _CompositionVisible; }
            set
            {
                _CompositionVisible = value;
                // When the value is true, each child not in _invisible is shown. When it is false,
                // every child is hidden. For example, with children X and Y and Y in _invisible,
                // true shows X and leaves Y as it was, and false hides both.
                ForEach(B =>
                {
                    if (value)
                    {
                        if (!_invisible.ContainsKey(B.ID))
                        {
                            B.Visible = value;
                        }
                    }
                    else
                    {
                        B.Visible = value;
                    }
                });

                // The event fires after the children are updated, and it fires even when the value
                // did not change.
                if (CompositionVisibleChanged != null)
                {
                    CompositionVisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public override bool ShowProperty(string name)
        {
            // The property carries an Editable attribute but is kept out of the property grid
            // here.
            if (name == "CompositionVisible")
            {
                return false;
            }
            else
            {
                return base.ShowProperty(name);
            }
        }

        public override Guid Material
        {
            // The material is always Guid.Empty, and assignments are ignored.
            get { return Guid.Empty; }
            set { }
        }

        public override QUADATO.Harness.Graphics.Renderables.Common.RendColor ColorCMD
        {
            get { return base.ColorCMD; }
        }

        public QUADATO.Harness.Graphics.GraphicsControls.IGraphicsControl Owner
        {
            get
            {
                return _grpsup.Owner;
            }
            set
            {
                _grpsup.Owner = value;
            }
        }

        protected override Matrix4 KeyPointsTransform
        {
            get { return _grpsup.KeyPointsTransform; }
        }

        public override List<Point3> PrepareKeyPoints(QUADATO.Harness.Graphics.Operators.FMouseEventArgs e)
        {
            // Key points come from the group support object, which is passed this member.
            return _grpsup.PrepareKeyPoints(e, this);
        }

        public QUADATO.Harness.Graphics.Renderables.Common.ITransformRenderable GetNearestRenderable()
        {
            return _grpsup.GetNearestRenderable(this);
        }
    }
}
