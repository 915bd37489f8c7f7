/*
 * Shows a 3D object whose mesh is not built in code but read as binary data once its scene node is
 * created. After deserialization the entity subscribes to the node's Created event, and the
 * handler passes the bytes found by GetBinaryData to the compatibility serializer. GetBinaryData
 * searches a part library, then a load storage, then a reader stream. Key points are shell
 * vertices of the node's first geometry, mapped by the node's NetMatrix.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using System.Collections.Generic;
    using Core.Attributes;
    using Graphics.Renderables.Common;
    using Geometrics;
    using MathLib;
    using MathLib.Lists;
    using Serializers;
    using Harness.Common.Persistence;
    using Harness.Common.IoC;
    using System.Linq;
    using Core.Library;
    using Core;

    /// <summary>
    /// Объект, позволяющий отображать геометрию сложной формы.
    /// </summary>
    [Serializable]
    [SerializedClass("r_f_entity")]
    public class R3DFileEntity : R3DBaseTransformRenderable
    {
        /// <inheritdoc />
        protected R3DFileEntity()
        {
            // Both constructors apply the same settings: Quality actions are disabled and the
            // VertexKeyPoints, DelayedKeyPoints and OwnCalculateKeyPoints flags are set.
            _disabledActions = RenderableActionType.Quality;
            VertexKeyPoints = true;
            DelayedKeyPoints = true;
            OwnCalculateKeyPoints = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="R3DFileEntity"/> class.
        /// </summary>
        /// <param name="refKey">Reference key - key of renderable in 3D-file.</param>
        /// <param name="param">Renderable object parameters.</param>
        public R3DFileEntity(long refKey, IRenderableParams param)
          : base(refKey, param)
        {
            // Register runs before these flags are set, so it sees the state the base constructor
            // left.
            Register();

            _disabledActions = RenderableActionType.Quality;
            VertexKeyPoints = true;
            DelayedKeyPoints = true;
            OwnCalculateKeyPoints = true;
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
                // Only Scale.X is read, so a non-uniform Scale shows its X factor here.
                return Scale.X;
            }

            set
            {
                // One value sets all three axes, e.g. 2 gives (2, 2, 2).
                Scale = new MathLib.Vector3(value, value, value);
            }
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
        protected override Matrix4 KeyPointsTransform
        {
            get
            {
                // Identity is returned here; GetKeyPointPosition already maps points by the node's
                // NetMatrix.
                return Matrix4.Identity;
            }
        }

        /// <summary>
        ///     Gets key point by its index.
        /// </summary>
        /// <param name="index">
        ///     Index of key point.
        /// </param>
        /// <returns>
        ///     Key point in global coordinate system.
        /// </returns>
        public override Point3 GetKeyPointPosition(int index)
            => GetKeyPointPosition(this.Node, index);

        /// <summary>
        /// Only the node's first geometry is used, and an imported geometry reference is replaced
        /// by its shared geometry before the shell vertices are requested. Point3.Invalid is
        /// returned when there is no geometry, no vertices or too few; e.g. with 8 vertices index 7
        /// is returned transformed, index 8 is invalid.
        /// </summary>
        internal static Point3 GetKeyPointPosition(SceneNode node, int index)
        {
            Point3List points = null;
            List<int> facets;
            var geometry = node.Geometries.FirstOrDefault();

            if(geometry is Geometrics.Geometries.Volumetric.ImportedGeometryReference)
            {
                geometry = ((Geometrics.Geometries.Volumetric.ImportedGeometryReference)geometry).SharedGeometry;
            }

            if(geometry != null)
            {
                SimpleIoCContainer.GetInstance<Interfaces.IGraphicsLibrary>().GetShellVertices(geometry, out points, out facets);
            }

            if(points != null && points.Count > index)
            {
                return node.NetMatrix * points[index];
            }

            return Point3.Invalid;
        }

        /// <summary>
        /// When no name is given, the chunk name is OriginalGUIDForLoad with "_S" appended. Only
        /// the first available source is tried, and null comes back if it lacks the chunk.
        /// </summary>
        internal static Byte[] GetBinaryData(BaseRenderable_New r, string name = null)
        {
            if(name == null)
            {
                name = r.OriginalGUIDForLoad + "_S";
            }

            Byte[] data = null;

            if(r.LibPool != null)
            {
                // reading from part library
                var guiDVer = Core.Common.GUIDVer.Parse(r.PartGUIDVer);
                var library = r.LibPool.LibraryProvider;
                // A missing StorageRead yields -1 through the null-coalescing, so the read below
                // is skipped.
                var storageId = library.StorageRead?.StorageOpenRead(guiDVer) ?? -1;

                if(storageId >= 0)
                {
                    data = library.StorageRead?.StorageGetDataBuffer(storageId, name);
                    library.StorageRead?.StorageClose(storageId, false);
                }
            }
            else if(r.LoadStorageID != -1)
            {
                // The renderable's own Storage is preferred; otherwise the global provider's
                // reader is used.
                data = (r.Storage ?? LibrarySystem.Provider.StorageRead)?.StorageGetDataBuffer(r.LoadStorageID, name);
            }
            else if(r.ReaderStream != null)
            {
                data = r.ReaderStream.ReadChunk(name);
            }

            return data;
        }

        /// <inheritdoc />
        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r_f_entity; }
        }

        /// <inheritdoc />
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            _SceneNode.Created += _SceneNode_Created;
            // Zeroed after base deserialization, overriding whatever the base set on the node.
            _SceneNode.Translation = Vector3.Zero;
            _SceneNode.Orientation = Vector3.Zero;
        }

        private void _SceneNode_Created(object sender, EventArgs e)
        {
            // The default chunk name is used; a null result is passed on unchanged.
            SimpleIoCContainer.GetInstance<ICompatibilitySerializer>().LoadSceneNodeHSF(_SceneNode, GetBinaryData(this));
        }
    }
}
