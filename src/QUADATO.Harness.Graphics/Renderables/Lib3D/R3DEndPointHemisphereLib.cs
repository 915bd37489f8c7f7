/*
 * A library end point drawn as a single hemisphere. It keeps all of the parent's path tracking and
 * changes only the geometry, the stored type tag and how the initial rotation is supplied. Its
 * geometry list has exactly one entry.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	using QUADATO.Harness.Common;
	using QUADATO.Harness.Common.Persistence;
	using QUADATO.Harness.Core;
	using QUADATO.Harness.Graphics.Geometrics;
	using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
	using QUADATO.Harness.Graphics.Renderables.Common;
	using QUADATO.Harness.MathLib;
	using QUADATO.Harness.MathLib.Utils;
	using System;
	using System.Collections.Generic;

	[Serializable]
	[SerializedClass("r3_endpointhemispherelib")]
	public class R3DEndPointHemisphereLib : R3DEndPointLib
	{

		protected R3DEndPointHemisphereLib() { }

		public R3DEndPointHemisphereLib(Point3 center, float radius, IRenderableParams param, Vector3 rotation) : base(center, radius, param)
		{
			// The base constructor chain has already given the scene node a zero orientation, and
			// this assignment replaces it with the caller's rotation.
			Rotation = rotation;
		}

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            yield return new HemisphereGeometry();
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_endpointhemispherelib; }
        }
    }
}
