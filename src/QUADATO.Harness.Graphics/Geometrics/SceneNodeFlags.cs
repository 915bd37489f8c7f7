using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
	/// <summary>
	/// Enhanced flags for SceneNodes.
	/// </summary>
	[Flags]
	public enum SceneNodeFlags
	{
		/// <summary>
		/// Each member is one bit, so flags combine with | and test with &amp;. Values must stay
		/// distinct single bits. Bit 0x200 has no member.
		/// </summary>
		None = 0x0,
		/// <summary>
		/// The node name is not drawn in case of annotation (used for branches).
		/// </summary>
		Unnamed = 0x1,
		/// <summary>
		/// The node text is shown even where texts are hidden.
		/// </summary>
		ForceShowText = 0x2,
		/// <summary>
		/// The node transfersion content in case of multiple transfer extensions in part.
		/// </summary>
		TransferSelection = 0x4,
		/// <summary>
		/// The node in tree is not visible in tree, used for mounting points and other.
		/// </summary>
		TreeInvisible = 0x8,
		/// <summary>
		/// Breath function of serialization do not load this node.
		/// </summary>
		BreakSerialization = 0x10,
		/// <summary>
		/// The variant update: this node explosion is hidden.
		/// </summary>
		DisplacementNeg = 0x20,
		/// <summary>
		/// The variant update: this node explosion is visible.
		/// </summary>
		DisplacementPos = 0x40,
		/// <summary>
		/// This part is selectable or not.
		/// </summary>
		Selectable = 0x80,
		/// <summary>
		/// This part is selectable or not.
		/// </summary>
		Highlightable = 0x100,
		/// <summary>
		/// This node scale shloud not be transferred to slham cable draw.
		/// </summary>
		MaskedScale = 0x400,
		/// <summary>
		/// This node will never renders sketch.
		/// </summary>
		NoMetageometry = 0x800,
		/// <summary>
		/// This node geometry should be deleted if next search node is not royal.
		/// </summary>
		P8ImportedGeometry = 0x1000
	}
}
