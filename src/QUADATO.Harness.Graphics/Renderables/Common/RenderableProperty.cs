using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Library of known renderable properties</summary>
	public class RenderableProperty
	{
		///<summary>transformation translation vector</summary>
		public const string Translation = "Translation";

		///<summary>transformation rotation vector</summary>
		public const string Rotation = "Rotation";

		///<summary>transformation scale vector</summary>
		public const string Scale = "Scale";

		///<summary>Tesselation quality for curves and surfaces (like tube)</summary>
		public const string Quality = "Quality";

		///<summary>Geometry control points - used to create curve-based geometry like BSplines</summary>
		public const string ControlPoints = "ControlPoints";

		///<summary>Radius for rounders or tubes</summary>
		public const string Radius = "Radius";

		///<summary>Transformation - rotation by 3D quaternion</summary>
		public const string RotationBy = "RotationBy";

		///<summary>Transformation - rotation by 3D matrix</summary>
		public const string Transform = "Transform";

		///<summary>Transformation - rotation by 3D matrix</summary>
		public const string TransformBy = "TransformBy";

		///<summary>Transformation - rotation by 3D axis and angle, with axis centered at old position</summary>
		public const string RotationWithCenterProp = "RotationWithCenterProp";

		///<summary>Transformation - scale by 3D vector, with axis centered at old position</summary>
		public const string ScaleWithCenterProp = "ScaleWithCenterProp";

		///<summary>Text rotation</summary>
		public const string TextRotation = "TextRotation";

		///<summary>Pattern renderable property</summary>
		public const string Pattern = "Pattern";

		///<summary>Width renderable property</summary>
		public const string Width_VH = "Width_VH";

		///<summary>Material renderable property</summary>
		public const string Material = "Material";

		///<summary>Color renderable property</summary>
		public const string ColorCMD = "ColorCMD";

		///<summary>Gets or sets translation</summary>
		public const string Translation_VH = "Translation_VH";

		///<summary>Gets or sets rotation</summary>
		public const string Rotation_VH = "Rotation_VH";

		///<summary>Gets or sets scale</summary>
		public const string Scale_VH = "Scale_VH";

		///<summary>Gets or sets symbol size</summary>
		public const string Magnitude_VH = "Magnitude_VH";

		///<summary>Gets or sets radius</summary>
		public const string Radius_VH = "Radius_VH";

		///<summary>Whether renderable can be selected</summary>
		public const string Selectable = "Selectable";

		///<summary>Gets or sets highlightability (is exempt from highlight operation)</summary>
		public const string Highlightable = "Highlightable";

		///<summary>Gets or sets length</summary>
		public const string Length_VH = "Length_VH";

		///<summary>Gets or sets pin size</summary>
		public const string PinSize = "PinSize";

		///<summary>Gets or sets component level</summary>
		public const string Level = "Level";

		///<summary>Gets or sets plugdt</summary>
		public const string PlugDT = "PlugDT";

		///<summary>Gets or sets Composition Visibility</summary>
		public const string CompositionVisible = "CompositionVisible";

		///<summary>Gets or sets ZOrder - rendering priority</summary>
		public const string ZOrder = "ZOrder";
	}
}
