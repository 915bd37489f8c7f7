using System;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Base
{
	/// <summary>
	/// Refers to a shared geometry by SharedGeometryId and resolves the geometry itself through a
	/// SceneNode.
	/// </summary>
	public interface IGeometryReference
	{
		/// <summary>
		/// Gets the shared geometry.
		/// </summary>
		/// <param name="n"><see cref="SceneNode"/>.</param>
		/// <returns><see cref="SharedGeometryBase"/>.</returns>
		SharedGeometryBase GetSharedGeometry(SceneNode n);

		/// <summary>
		/// Get or set geometry guid property.
		/// </summary>
		Guid SharedGeometryId { get; set; }
	}
}
