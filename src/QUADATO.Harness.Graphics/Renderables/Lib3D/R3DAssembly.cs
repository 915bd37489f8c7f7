/*
 * Declares a serializable assembly renderable with its own persistence name, adding nothing to
 * R3DContainer beyond a protected constructor.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/// <summary>
	///  renderable for assemblies 
	/// </summary>
	[Serializable]
	[SerializedClass("r3_assembly")]
	public class R3DAssembly : R3DContainer
	{
		protected R3DAssembly() { }
	}
}
