using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/*
	 * renderable for empty Containers
	 * used for ordering or grouping
	 */
	[Serializable]
	[SerializedClass("r3_container")]
	public class R3DContainer : R3DEmpty
	{
		/// <summary>
		/// protected, so containers are built only through subclasses such as R3DAssembly, or
		/// reflection
		/// </summary>
		protected R3DContainer() { }
	}
}
