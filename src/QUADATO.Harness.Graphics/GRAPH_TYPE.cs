using System;

namespace QUADATO.Harness.Graphics
{
	/// <summary>
	/// Defines the 3D geometrics that should be processed when rendering the 3D scene.
	/// </summary>
	[Flags]
	public enum GRAPH_TYPE
	{
		/// <summary>
		/// 3D-BREP.
		/// </summary>
		DEFAULT = 0x0,
		/// <summary>
		/// Shares zero with DEFAULT, so either name means no wireframe bits are set, and HasFlag
		/// with this value is always true. ALL is -1, which sets every bit, including bits that
		/// have no name.
		/// </summary>
		NONE = 0x0,
		/// <summary>
		/// All wirelike 3D-wireframe geomatrics (e.g. cable path line, conductor line).
		/// </summary>
		LINE = 1,
		/// <summary>
		/// All surface 3D-wireframe geomatrics (e.g. part shells).
		/// </summary>
		FACE = 2,
		/// <summary>
		/// All edge 3D-wireframe geomatrics (e.g. primitives like spheres etc.).
		/// </summary>
		EDGE = 4,
		/// <summary>
		/// Not used.
		/// </summary>
		TEXT = 8,
		/// <summary>
		/// Not used.
		/// </summary>
		MARKER = 16,
		/// <summary>
		/// All 2D geometries on pathes (perimeter, MA1 strip)
		/// </summary>
		PERIMETER = 32,
		/// <summary>
		/// All 2D geometries on pathes (interior, MA2 strip)
		/// </summary>
		INTERIOR = 64,
		/// <summary>
		/// All 3D/2d-wireframe geomatrics.
		/// </summary>
		ALL = -1
	}
}
