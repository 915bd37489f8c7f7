/*
 * Concrete plane stored under the serialized class name r3_plane and marked obsolete. Its private
 * constructor declares the same removed fields as the base, and its geometry is a PlaneGeometry.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable]
	[SerializedClass("r3_plane")]
	[Obsolete("jen pro pouziti ve starych coordinacnich systemech ")]
	public class R3DBasePlaneOld : R3DBasePlane
	{
		private R3DBasePlaneOld() : base()
		{
			this.AddRemovedField("nolod", typeof(int), null, null);
			this.AddRemovedField("redreatio", typeof(float), null, null);
			this.AddRemovedField("optimize", typeof(bool), null, null);
		}

		protected override Geometry CreatePlaneGeometry()
		{
			return new PlaneGeometry();
		}
	}
}
