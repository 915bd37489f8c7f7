using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Geometrics
{
    /// <summary>
    /// Defines the SceneNodeDataType of an additional scenenode data.
    /// </summary>
    [SerializedClass("datatype")]
    public enum SceneNodeDataType
    {
        /// <summary>
        /// Represents part information for a C3DPart.
        /// </summary>
        ApiPart,
        /// <summary>
        /// Represents Image 3D information.
        /// </summary>
        Image3D,
        /// <summary>
        /// Linking of keypoints.
        /// </summary>
        KeypoinLink,
        /// <summary>
        /// Linking of keypoints.
        /// </summary>
        PolyCylinder,
        /// <summary>
        /// The flat super pin.
        /// </summary>
        FlatSuperPin,
        /// <summary>
        /// The flat path.
        /// </summary>
        FlatPath,
        /// <summary>
        /// Represents a control point for a path.
        /// </summary>
        ControlPoint,
        /// <summary>
        /// The pin mapping data
        /// </summary>
        PinMappingData,
        /// <summary>
        /// Represents Material information.
        /// </summary>
        Material,
        /// <summary>
        /// Represents Material Studio information.
        /// </summary>
        MaterialStudio,
        /// <summary>
        /// Represents Clip point information.
        /// </summary>
        ClipPoint,
        /// <summary>
        /// Represents Vector Symbol information.
        /// </summary>
        VectorSymbol,
        /// <summary>
        /// Represents Matching Mounting Point information.
        /// </summary>
        MatchingMountingPoints
    }
}
