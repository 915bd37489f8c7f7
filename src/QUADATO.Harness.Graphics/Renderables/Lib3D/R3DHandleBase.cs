/*
 * Provides the shared behavior of handle-like markers: a box-shaped coordinate-system renderable
 * whose label is not forced to show and whose Material property is always listed. Subclasses
 * supply the name prefix, the box color and the default name. SetName chooses between a generated
 * name seeded with the prefix, for user-created items, and GetName for the rest. A static table
 * maps grid positions to fixed handle labels, except that the width position's label is read from
 * global settings. Deserialized instances go through AfterDeserialize, which restores the flag and
 * reapplies the color.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.MetaGeometries;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public abstract class R3DHandleBase : R3DCoordinateSystemBase
    {
        [Serialized("cbu")]
        protected bool _createdByUser;

        private readonly HandleType _handleType;

        /// <summary>
        /// Gets the prefix of this object's name.
        /// </summary>
        protected abstract string NamePrefix { get; }

        protected abstract FlexColor BoxColor { get; }
        protected abstract string GetName();

        public static readonly string MainHandleName = "G1";
        /// <summary>
        /// Fixed labels per grid position. A position missing from this table makes GetHandleName
        /// throw KeyNotFoundException, so TryGetHandleName checks membership first.
        /// </summary>
        private static readonly System.Collections.ObjectModel.ReadOnlyDictionary<HandleGridPosition, string> HandlesNamesForGridPositions = new System.Collections.ObjectModel.ReadOnlyDictionary<HandleGridPosition, string>(new Dictionary<HandleGridPosition, string>
        {
            {HandleGridPosition.TopLeft, "V1"},
            {HandleGridPosition.CenterLeft, "M1"},
            {HandleGridPosition.BottomLeft, "V2"},
            {HandleGridPosition.TopCenter, "M4"},
            {HandleGridPosition.Center, "C"},
            {HandleGridPosition.BottomCenter, "M2"},
            {HandleGridPosition.TopRight, "V4"},
            {HandleGridPosition.CenterRight, "M3"},
            {HandleGridPosition.BottomRight, "V3"},
            {HandleGridPosition.Width, "W"}});

        public static string GetHandleName(HandleGridPosition handleGridPosition)
        {
            // The Width entry in the table is not used for the result; the name configured in
            // global settings takes its place.
            if (HandleGridPosition.Width == handleGridPosition)
            {
                return Core.Settings.Settings.Global.WidthHandleName;
            }

            return HandlesNamesForGridPositions[handleGridPosition];
        }

        public static bool TryGetHandleName(HandleGridPosition handleGridPosition, out string handleName)
        {
            if (HandlesNamesForGridPositions.ContainsKey(handleGridPosition))
            {
                handleName = GetHandleName(handleGridPosition);
                return true;
            }

            // On failure the out parameter holds an empty string, not null.
            handleName = string.Empty;
            return false;
        }

        protected R3DHandleBase()
        {
            InitializeFields();
        }

        protected R3DHandleBase(
            Point3 centerPoint,
            IRenderableParams renderableParams,
            HandleType handleType,
            float size,
            FlexColor color,
            bool createdByUser,
            bool register)
             : base(size, centerPoint, renderableParams, register)
        {
            InitializeFields();

            // configure scene node
            _SceneNode.Flags &= ~SceneNodeFlags.ForceShowText;

            _handleType = handleType;
            _createdByUser = createdByUser;
            Color = color;
            SetName(createdByUser);

            // GenerateChildrenGeometry returns no renderables, so nothing is added. The call
            // matters for its side effect of installing the meta geometry on the scene node.
            AddRange(GenerateChildrenGeometry());
        }

        protected R3DHandleBase(
            Point3 centerPoint,
            IRenderableParams renderableParams,
            HandleType handleType,
            float size,
            FlexColor color,
            bool createdByUser)
           : this(centerPoint, renderableParams, handleType,
               size, color, createdByUser, false)
        {
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            _SceneNode.Flags &= ~SceneNodeFlags.ForceShowText;
            // Assigning the color to itself runs the Color setter again for the value loaded from
            // storage.
            Color = Color;
        }

        protected override IEnumerable<IRenderable> GenerateChildrenGeometry()
        {
            // Attaches a coordinate-system meta geometry on the XY plane. Its custom plane passes
            // through the node's translation and takes its normal from the camera vector.
            _SceneNode.MetaGeometry = new CustomPlaneMetaGeometryData()
            {
                Geometries =
                {
                    {
                        Plane.PlaneXY, new List<IMetaGeometry>
                        {
                            new MetaCoordSystem(),
                        }
                    },
                },
                GetCustomPlaneFunc = (trans, pt, cam) => new Plane(trans.Translation.ToPoint3(), cam.AsVector()),
            };

            return System.Linq.Enumerable.Empty<IRenderable>();
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            yield return new BoxCenteredGeometry();
        }

        public bool CreatedByUser
        {
            get { return _createdByUser; }
            set { _createdByUser = value; }
        }

        public override bool ShowProperty(string name)
        {
            if (name == "Material")
                return true;

            return base.ShowProperty(name);
        }

        private void InitializeFields()
        {
            _createdByUser = false;
        }

        /// <summary>
        /// NamePrefix and GetName are virtual and are called here from the base constructor, so
        /// derived overrides run before the derived constructor has set its own fields. R3DHandle
        /// and R3DMountingPoint assign Name again once their fields are set.
        /// </summary>
        private void SetName(bool createdByUser)
        {
            if (createdByUser)
            {
                var prefix = NamePrefix;
                if (prefix.IsEmpty()) prefix = null;
                RenderableNameGenerator.Instance.OnNameNeeded(this, ref prefix);
                Name = prefix;
            }
            else
            {
                Name = GetName();
            }
        }
    }
}
