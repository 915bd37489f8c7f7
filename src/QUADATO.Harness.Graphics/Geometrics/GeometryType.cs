namespace QUADATO.Harness.Graphics.Geometrics
{
	/// <summary>
	/// Defines basic geometry type.
	/// </summary>
	public enum GeometryType
	{
		/// <summary>
		/// Sphere.
		/// </summary>
		Sphere,
		/// <summary>
		/// HemiSphere
		/// </summary>
		HemiSphere,
		/// <summary>
		/// Box.
		/// </summary>
		Box,
		/// <summary>
		/// Cone.
		/// </summary>
		Cone,
		/// <summary>
		/// Cylinder.
		/// </summary>
		Cylinder,
		/// <summary>
		/// Plane.
		/// </summary>
		Plane,
		/// <summary>
		/// Barrell.
		/// </summary>
		Barrel,
		/// <summary>
		/// Point.
		/// </summary>
		Point
	}
}
