/*
 * Declares contracts and enumerations shared across several graphics namespaces. These cover
 * scene-node serialization and deserialization, 3D and 2D manipulator options, nailboard label
 * settings, the broad IRenderable contract with its update and action flag enums, 2D entity kinds
 * and grip editing, and texture sampling settings. Nothing here runs: implementers supply the
 * behaviour. ISceneNodeSerializer extends ISceneNodeDeSerializer, so any serializer must also read
 * back what it writes and be disposable. Most enums are plain sequential values, but
 * RenderableUpdateType and RenderableActionType are bit flags meant to be combined.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Serializers
{
    #region Interfaces
    /// <summary>
    /// Both members work on raw byte arrays. LoadSceneNodeHSF fills an existing SceneNode passed in
    /// and returns nothing, while GetImageFromData builds and returns a System.Drawing.Image.
    /// </summary>
    public interface ICompatibilitySerializer
    {
        void LoadSceneNodeHSF(Geometrics.SceneNode n, byte[] data);
        System.Drawing.Image GetImageFromData(byte[] data);
    }

    /// <summary>
    /// Extends IDisposable, so whoever creates a deserializer is responsible for disposing it.
    /// Lookups take a Guid, except custom settings, which use a string id.
    /// </summary>
    public interface ISceneNodeDeSerializer: IDisposable
    {
        /// <summary>
        /// With every optional argument left at its default, the call keeps the stored IDs
        /// (renumber false, no dictionary) and loads both geometries and styles. The renumber
        /// dictionary maps Guid to Guid.
        /// </summary>
        Geometrics.SceneNodeCollectionLight Deserialize(LoadingContext context, bool renumber = false, Dictionary<Guid, Guid> renumberDict = null, bool loadGeoms = true, bool loadStyles = true);
        Geometrics.Style DeserializeStyle(Guid id);
        Textures.Texture DeserializeTexture(Guid id);
        Textures.BitmapImage DeserializeImage(Guid id);
        Geometrics.Geometries.Base.SharedGeometryBase DeseralizeGeometry(Guid id);
        /// <summary>
        /// Returns bool, unlike its writer counterpart PrepareSharedGeometryWriters on
        /// ISceneNodeSerializer, which returns void.
        /// </summary>
        bool PrepareSharedGeometryReaders(Geometrics.Geometries.Base.SharedGeometryBase g);
        /// <summary>
        /// Reads the same Dictionary&lt;string, object&gt; shape that SerializeCustomData writes,
        /// under the same kind of string id.
        /// </summary>
        Dictionary<string, object> DeserializeCustomSettings(string id);
        Core.Common.ID_flag_TreeNode GetID_flag_TreeNode();
    }

    /// <summary>
    /// Because it inherits ISceneNodeDeSerializer, every serializer also exposes all the
    /// Deserialize lookups and Dispose.
    /// </summary>
    public interface ISceneNodeSerializer: ISceneNodeDeSerializer
    {

        ///@brief Sets a node to be serialized.
        bool Serialize(Geometrics.SceneNode root, bool forceSharedContent, bool changeGeomSaveState, bool disposeLoaders);
        /// <summary>
        /// The single-root overload above requires all three flags. This collection overload
        /// defaults changeGeomSaveState and disposeLoaders to true.
        /// </summary>
        bool Serialize(IEnumerable<Geometrics.SceneNode> rootNodes, bool forceSharedContent, bool changeGeomSaveState = true, bool disposeLoaders = true);

        /// <summary>
        /// By default, shared geometries are not serialized here and loaders are disposed
        /// afterwards.
        /// </summary>
        bool SerializeWithStyles(Geometrics.SceneNode root, bool serializeSharedGeoms = false, bool disposeLoaders = true);

        void SerializeSharedGeometries(IEnumerable<Geometrics.SceneNode> nodes, bool fullsave, bool changeSaveFlag, bool disposeLoaders);
        void PrepareSharedGeometryWriters(Geometrics.Geometries.Base.SharedGeometryBase g);
        void SerializeCustomData(Dictionary<string, object> data, string id);
        /// <summary>
        /// The argument lists the IDs to keep, not the ones to remove.
        /// </summary>
        void CleanUnusedSharedGeometries(IEnumerable<Guid> keepIDs);
        Geometrics.Geometries.Volumetric.ImportedShellGeometry CreateImportedShellGeometry();
        Geometrics.Geometries.Volumetric.BREPGeometry CreateBREPGeometry();
    }
    #endregion
}

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// Four values: the three axes plus a separate Scale direction.
    /// </summary>
    public enum ArrowDir
    {
        /// <summary> Step-parameter - x-axis </summary>
        X,
        /// <summary> Step-parameter - y-axis </summary>
        Y,
        /// <summary> Step-parameter - z-axis </summary>
        Z,
        /// <summary> Step-parameter - scale axis </summary>
        Scale
    }

    /// <summary>
    /// This is not a flags enum. None is 0 and the rest number on from 1 up to ScaleXYZ = 16. That
    /// is why combined options such as TranslateXY are separate members: TranslateX | TranslateY
    /// gives 1 | 2 = 3, which is TranslateZ.
    /// </summary>
    public enum Manipulator3DOptions
    {
        None = 0,
        TranslateX,
        TranslateY,
        TranslateZ,
        TranslateXY,
        TranslateXZ,
        TranslateYZ,
        RotateX,
        RotateY,
        RotateZ,
        ScaleX,
        ScaleY,
        ScaleZ,
        ScaleXY,
        ScaleXZ,
        ScaleYZ,
        ScaleXYZ
    }

    /// <summary>
    /// Values follow declaration order: XY = 0, YZ = 1, XZ = 2, Free = 3. So YZ comes before XZ
    /// numerically.
    /// </summary>
    public enum PlaneType
    {
        XY,
        YZ,
        XZ,
        Free,
    }

    public interface IR3DImportedGeometry
    {
        Vector3 ManipulatorOrigin { get; }
    }

    public interface IRSphere: Common.IRenderable
    {
        Point3 Center { get; }
        float Radius { get; set; }
    }
}

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Center is 0, so an uninitialised VAlignEnum field reads as Center, not NotSet. NotSet sits
    /// outside the sequence at 99.
    /// </summary>
    public enum VAlignEnum
    {
        Center,
        Top,
        Bottom,
        NotSet = 99,
    }

    /// <summary>
    /// A struct with public fields: assigning it copies every field. In a default instance,
    /// Default, ShowNote, ShowInnerNote, ShowUnits and AlignText are all false.
    /// </summary>
    public struct PinSupport
    {
        public bool Default;
        public bool ShowNote, ShowInnerNote;
        public FlexFont NoteFont;
        public bool ShowUnits;
        public bool AlignText;
    };

    /// <summary>
    /// Values are explicit, 0 to 3, so they stay fixed if members are reordered. None is the
    /// default value.
    /// </summary>
    public enum ShrinkLabelType
    {
        None = 0,
        Ratio = 1,
        Cut = 2,
        Length = 3,
    };

    /// <summary>
    /// Numbering starts at 1, so default(WireEndType) is 0, which is neither Start nor End.
    /// </summary>
    public enum WireEndType
    {
        Start = 1,
        End = 2
    }
}

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary> Interface to transform group of Subsymbols </summary>
    public interface IImportedVectorSubSymbol: ITransformRenderable
    {
        void Add(Lib2D.BaseEntity be);
    }

    /// <summary>
    /// Unlike the base interface, which can only Add, this one exposes the collected sub-entities
    /// as a List. It can also mirror their points about a given center.
    /// </summary>
    public interface IImportedVectorSubSymbol2D: IImportedVectorSubSymbol
    {
        List<Lib2D.BaseEntity> SubEntities { get; }
        void FlipPoints(FlipMethod flip, Point3 center);
    }

    public interface IImportedVectorTextRenderable: IImportedVectorSubSymbol
    {
        FlexFont Font { get; }
        float Direction { get; }
    }

    /// <summary>
    /// Through IRenderableLink it carries a Link to another renderable, plus a settable LinkIndex
    /// and a read-only Center.
    /// </summary>
    public interface IKeyPoint : IRenderableLink
    {
        Point3 Center { get; }
        int LinkIndex { get; set; }
    }

    public interface ILibControlPoint: IRenderable
    {
        Dictionary<string, bool> ParentPaths { get; }
        void NotifyParentLeadPath(LibCPAction act);
        float UpdateRadius();
        bool CanDetach();
    }

    public interface ILineGraphTypeRenderable: IRenderable
    {
        float Width { get; set; }
        ValueHolder Width_VH { get; set; }
        LPattern Pattern { get; set; }
    }

    public interface IRenderableGroup
    {
        IGraphicsControl Owner { get; set; }
    }

    ///<summary> Indicates that this entity has a reference to another <see cref="IRenderable"/>. </summary>
    public interface IRenderableLink: IRenderable
    {
        IRenderable Link { get; set; }
    }

    /// <summary>
    /// RotationAroundCenter and ScaleAroundCenter are set-only. Position and Construction can be
    /// read but not replaced through this interface.
    /// </summary>
    public interface ITransformRenderable: IRenderable, IRotatable, ITranslatable, IScalable, IWithAbsolutPositionedKeypoints
    {
        ConstructionTransform Construction { get; }
        PositionTransform Position { get; }
        RotationAroundCenter RotationAroundCenter { set; }
        ScaleAroundCenter ScaleAroundCenter { set; }
        Vector3 _rotation { get; set; }
        Point3 Origin { get; }
    }

    /// <summary>
    /// Takes a string-to-string dictionary, the same type that IRenderable.Clone(out vocab)
    /// produces.
    /// </summary>
    public interface IRenumberable
    {
        void Renumber(Dictionary<string, string> hash);
    }

    public interface ISegmentInfo
    {
        Point3 StartPoint { get; }
        Point3 EndPoint { get; }
        float Obesity { get; }
    }

    /// <summary>
    /// Combines selection, highlighting, tree structure, identity, naming, serialization, bounds,
    /// batch editing and keypoints into one contract. It then adds child management, lifecycle
    /// hooks, cloning, safety-data export, loading state and transforms.
    /// </summary>
    public interface IRenderable: ISelectableHl<IRenderable>, ISelectable<IRenderable>, ITreeEntityDescriptor<IRenderable>, ITreeEntity<IRenderable>,
        IIDentifiable, IParentOf<IRenderable>, IChildOf<IRenderable>, INameable, IFlexSerializable, ICustomSerializable,
        IBoundable, IBatchEditable, IWithKeypoints
    {
        bool Add(IRenderable node);
        void AddChildOnly(IRenderable what);
        void AddRange(IEnumerable<IRenderable> nodes);
        void AfterClone(IRenderable orig);
        void AfterDelete();
        void AfterDeleteUndo();
        void AfterEstablished();
        void AfterFullLoad();
        void AfterStructureSerialize();
        bool Attached { get; }
        void BeforeDelete();
        void BeforeDeleteUndo();
        void BeforeStructureSerialize();
        /// <summary>
        /// BeginFillSafetyData and EndFillSafetyData bracket the three FillSafetyData overloads
        /// below. Those return a new byte array, fill a caller buffer and report the length through
        /// out with a bool result, or write to a stream.
        /// </summary>
        int BeginFillSafetyData();
        List<string> BRepList { get; set; }
        MathLib.Geometries.Sphere BS { get; set; }
        void Clear_All();
        void ClearChildren();
        void ClearChildrenOnly();
        Core.Utils.FlexClipboard.Type ClipBoardObjectType { get; }
        StreamPosition ClipBoardTag { get; set; }
        IRenderable Clone();
        /// <summary>
        /// This overload also returns a string-to-string vocabulary. That is the same dictionary
        /// type IRenumberable.Renumber accepts.
        /// </summary>
        IRenderable Clone(out Dictionary<string, string> vocab);
        void Close();
        float Transparency { get; set; }
        FlexColor Color { get; set; }
        RendColor ColorCMD { get; }
        bool Contains(IRenderable node);
        GRAPH_TYPE ContentType { get; set; }
        void CreateNewID(bool force, bool deregister, string newid);
        void CreateNewIDOnly();
        GRAPH_TYPE CurrentContent { get; set; }
        event EventHandler DeHighlighted;
        void DeleteContent(bool open);
        bool DeleteEnabled { get; set; }
        event EventHandler DeSelected;
        void Destroy();
        bool Dirty { get; set; }
        event EventHandler DirtyChanged;
        /// <summary>
        /// Holds RenderableActionType bits. Its XML docs tie Translate, Rotate, Scale, Quality and
        /// Delete to the matching *Enabled properties.
        /// </summary>
        RenderableActionType DisabledActions { get; set; }
        void Dispose();
        void EndFillSafetyData();
        bool Exists(Predicate<IRenderable> match);
        byte[] FillSafetyData();
        bool FillSafetyData(byte[] buffer, out int len);
        void FillSafetyData(System.IO.Stream @where);
        List<IRenderable> FindAll(Predicate<IRenderable> match);
        void ForEach(Action<IRenderable> action);
        void ForEachExcl(Action<IRenderable> action);
        void ForEach_Ex(Predicate<IRenderable> action);
        string FullPath { get; }
        void GenerateName();
        bool GenerateSafetyData { get; }
        void GetAllRenderables(Dictionary<IRenderable, string> rndrs);
        long GS_ID { get; set; }
        bool HasBrep();
        event EventHandler Highlighted;
        int ChildAllCount { get; }
        bool IsEmpty();
        void LoadFromSafetyData(byte[] userdata);
        void LoadStepData(IFlexReader rdr);
        void LoadStepData(int fid, ILibraryProviderRead std);
        void MortifyRenderable(bool visible);
        void MoveRenderable(IRenderable ParentNew, IRenderable what);
        void OnChangedColor(FlexColor color, bool @set);
        bool OnChangingColor(FlexColor color, bool @set);
        void Open();
        string PartGUIDVer { get; set; }
        bool QualityEnabled { get; set; }
        void Register();
        void Remove(IRenderable node);
        void Remove(IEnumerable<IRenderable> children);
        int RenderPriority { get; set; }
        bool RotateEnabled { get; set; }
        bool ScaleEnabled { get; set; }
        SelectionType SelectableType { get; set; }
        int SelectionPriority { get; set; }
        void SetChildren(RenderableList list);
        string StepGUID { get; set; }
        StringList StepList { get; set; }
        RenderableSubEntity SubEntity { get; set; }
        object Tag { get; set; }
        void Tesselate();
        string ToString();
        bool TransferManeuvre { get; set; }
        bool TransferSelection { get; set; }
        bool TranslateEnabled { get; set; }
        bool TrueForAll(Predicate<IRenderable> match);
        void Update();
        /// <summary>
        /// Unlike the parameterless Update, this overload lets the caller choose whether to recurse
        /// up, recurse into children and mark the node dirty.
        /// </summary>
        void Update(bool recurse, bool recurseChildren, bool doDirty);
        event EventHandler Updated;
        bool VertexKeyPoints { get; set; }
        void WriteFlp(string filename, bool CleanSTEPInfo);

        bool IgnoreNode { get; set; }

        void SetID(string newID);

        /// <summary>
        /// Holds RenderableUpdateType flags, so several pending update kinds can be recorded at
        /// once.
        /// </summary>
        RenderableUpdateType _needUpdate { get; set; }

        ILibPool LibPool { get; set; }

        #region Load (File Reading)
        /// <summary>
        /// These members belong to file reading: a storage ID, the storage and reader the data
        /// comes from, and the GUID the node had on load.
        /// </summary>
        int LoadStorageID { get; set; }

        IStorageRead Storage { get; set; }
        Core.Serialization.Interfaces.IFlexReader ReaderStream { get; set; }

        string OriginalGUIDForLoad { get; set; }
        #endregion

        #region Data
        void SetParent(IRenderable parent);
        #endregion

        #region Transform
        void TransformBy(Matrix4 m);
        Matrix4Transform Transform { get; set; }
        Vector3 Translation { get; set; }
        #endregion

        bool UseForBoundingBox { get; }

        MathLib.Geometries.Box BoundingBoxLocal { get; }

        bool RaiseEventOnDataModified { get; set; }
    }

    #region Enums
    /// <summary> 
    /// The update type required to be performed on a <see cref="IRenderable"/>. 
    /// </summary> 
    [Flags]
    public enum RenderableUpdateType
    {
        ///<summary> No update required. </summary>
        None = 0x00,

        ///<summary> Update of geometry is required. </summary>
        Geometry = 0x01,

        ///<summary> Update of transform matrix is required. </summary>
        Matrix = 0x02,

        ///<summary> Update of properties is required. </summary>
        Properties = 0x04,

        ///<summary> Update of all geometrical properties is required, see <see cref="Geometry" />, <see cref="Matrix" />, <see cref="Properties" />. </summary>
        All = 0x07
    }

    /// <summary> 
    /// Specifies interactions that user might perform on <see cref="T:IRenderable"/>. 
    /// </summary> 
    [Flags]
    public enum RenderableActionType
    {
        ///<summary> No action possible. </summary>
        None = 0x00000000,

        ///<summary> Set by <see cref="IRenderable.TranslateEnabled"/>. </summary>
        Translate = 0x00000001,

        ///<summary> Set by <see cref="IRenderable.RotateEnabled"/>. </summary>
        Rotate = 0x000000002,

        ///<summary> Older name of <see cref="Rotate"/>. </summary>
        ROTATION = Rotate,

        ///<summary> Set by <see cref="IRenderable.ScaleEnabled"/>. </summary>
        Scale = 0x00000004,

        ///<summary> Combined <see cref="Translate"/> + <see cref="Rotate"/> + <see cref="Scale"/>. </summary>
        Transform = Translate | Rotate | Scale,

        ///<summary> Set by <see cref="IRenderable.QualityEnabled"/>. </summary>
        Quality = 0x00000008,

        ///<summary> Set by <see cref="IRenderable.DeleteEnabled"/>. </summary>
        Delete = 0x00000010,

        /// <summary>
        /// Values from here on continue the single-bit sequence, 0x20 up to 0x400. Each action can
        /// therefore be tested on its own with a mask or HasFlag.
        /// </summary>
        Visibility = 0x00000020,

        Group = 0x00000040,

        ShowGrips = 0x00000080,

        CutCopyPaste = 0x00000100,

        FlipVertical = 0x00000200,

        FlipHorizontal = 0x00000400,

        ///<summary> Combined <see cref="FlipVertical"/> + <see cref="FlipHorizontal"/>. </summary>
        Flip = FlipVertical | FlipHorizontal,

        ///<summary> All flags defined above. </summary>
        All = Translate | Rotate | Scale |
              Quality |
              Delete | Visibility | Group |
              ShowGrips | CutCopyPaste |
              FlipVertical | FlipHorizontal
    }
    #endregion

    /// <summary>
    /// Composite format strings with one {0} placeholder, used through string.Format. For example,
    /// string.Format(SHRINK_CUT_LENGTH, 12) yields "/ 12 /".
    /// </summary>
    public static class StringConstants
    {
        public const string PATH_SEGMENT_REAL_LENGTH = "[ {0} ]";
        public const string SHRINK_CUT_LENGTH = "/ {0} /";
        public const string SHRINK_FINAL_LENGTH = "- {0} -";
    }
}


namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    #region Enums
    /// <summary>
    /// Internal, so it is visible only inside this assembly. Unknown is 0 and is the default value.
    /// </summary>
    internal enum EllipticArcType
    {
        Unknown,

        Circle,
        Ellipse,
        CircularArc,
        EllipticalArc
    }

    /// <summary>
    /// Values are explicit starting at 1, so default(EntityType) is 0 and matches no member. No
    /// member has the value 9; the dimension types start at 10.
    /// </summary>
    public enum EntityType
    {
        Donut = 1,

        EllipticalArc = 2,

        Hatch = 3,

        Line = 4,

        MText = 5,

        NurbsCurve = 6,

        PolyLine = 7,

        Text = 8,

        DimLine = 10,
        DimDiam = 11,
        DimRad = 12,

        Marker = 13,
        Face = 14
    }
    #endregion

    #region Interfaces
    /// <summary>
    /// Pairs an Add and a Fill method for modify changes and for transform changes. All four use a
    /// dictionary of ChangedItem keyed by string.
    /// </summary>
    public interface IStorePositionInfo: Common.IRenderable
    {
        void AddToModifyUndoList(Dictionary<string, ChangedItem> changeItems);
        void FillModifyUndoList(Dictionary<string, ChangedItem> changeItems);

        void AddToTransformUndoList(Dictionary<string, ChangedItem> changeItems);
        void FillTransformUndoList(Dictionary<string, ChangedItem> changeItems);
    }

    /// <summary>
    /// Adds grip editing to IStorePositionInfo: grips are shown and cleared under a parent node,
    /// and a gripped point is moved to a world location.
    /// </summary>
    public interface IGrippable: IStorePositionInfo
    {
        /// <param name="RGrip"> gripped point </param>
        /// <param name="WLocation"> new point location </param>
        void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation);

        void ShowGripPoints(Common.IRenderable parentNode);

        void ClearGripPoints(Common.IRenderable parentNode);

        void RepositionPoints();
    }
    #endregion

    #region Misc
    /// <summary>
    /// Descending is 1 and Ascending is 2, so the numeric order does not follow the words' usual
    /// pairing. None is the default.
    /// </summary>
    public enum SortedOrder
    {
        None = 0,
        Descending = 1,
        Ascending = 2,
    }

    public enum TextBrackets
    {
        None,
        RealLength,
    }

    /// <summary>
    /// Sequential, not flags: None = 0, Rotate = 1, through ScaleW = 7. So values must not be
    /// combined with OR.
    /// </summary>
    public enum Manipulator2DOptions
    {
        None = 0,
        Rotate,
        TranslateX,
        TranslateY,
        TranslateW,
        ScaleX,
        ScaleY,
        ScaleW,
    };
    #endregion
}

namespace QUADATO.Harness.Graphics.Textures
{

    #region Interfaces
    /// <summary>
    /// The caller supplies the BitmapImageManager used to obtain the image.
    /// </summary>
    public interface ITextureData
    {
        string Name { get; }
        BitmapImage GetImage(BitmapImageManager bmpManager);
    }
    #endregion

    #region Enums
    /// <summary>
    /// Because each texture enum's first member is 0, default settings are UV mapping, Clamp wrap,
    /// no minification filter, Nearest magnification and no modulation.
    /// </summary>
    public enum TextureMapping
    {
        UV = 0,
        Environment = 1
    }

    public enum TextureWrap
    {
        Clamp = 0,
        Repeat = 1,
        MirrorRepeat = 2
    }

    /// <summary>
    /// None, Mipmap and Anisotropic are alternatives with values 0 to 2, not combinable bits.
    /// </summary>
    public enum TextureMinFilter
    {
        None = 0,
        Mipmap = 1,
        Anisotropic = 2,
    }

    public enum TextureMagFilter
    {
        Nearest = 0,
        Bilinear = 1
    }

    public enum TextureModulation
    {
        None = 0,
        Diffuse = 1
    }
    #endregion
}
