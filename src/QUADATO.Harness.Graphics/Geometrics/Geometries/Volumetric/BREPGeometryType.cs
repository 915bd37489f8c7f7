namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric
{
	/// <summary>
	/// Defines the type for specified B-Rep data.
	/// </summary>
	public enum BREPGeometryType
	{
		/// <summary>
		/// Default B-Rep.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// B-Rep representing Parasolid's PRC.
		/// </summary>
		PRC = 1,
		/// <summary>
		/// B-Rep representing STEP.
		/// </summary>
		STEP = 2,
		/// <summary>
		/// B-Rep representing multiple STEP elements in a group.
		/// </summary>
		STEPList = 3,
		/// <summary>
		/// B-Rep representing CASCADE's BREP.
		/// </summary>
		CascadeBREP = 4
	}
}
