/*
 * Declares a serializable part renderable with its own persistence name, adding nothing to
 * R3DShell beyond a protected constructor.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/*
	 * renderable for shells / parts 
	 */
	[Serializable]
	[SerializedClass("r3_part")]
	public class R3DPart : R3DShell
	{
		protected R3DPart() { }
	}
}
