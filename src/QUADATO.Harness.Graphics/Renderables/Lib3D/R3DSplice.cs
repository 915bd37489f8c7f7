/*
 * A splice is an R3DEndPoint with its own renderable type and the serialized class name
 * "r3_splice". Center and radius are passed straight to the base, and everything else is
 * inherited.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Interfaces;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable]
	[SerializedClass("r3_splice")]
	public class R3DSplice : R3DEndPoint
	{
		protected R3DSplice()
		{
		}

		public R3DSplice(Point3 center, float radius, IRenderableParams param)
			: base(center, radius, param)
		{
		}

		/// <summary>
		/// Along with the serialized class name, this type code is the only thing set apart from
		/// R3DEndPoint here.
		/// </summary>
		protected override QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE RenderableType
		{
            get
            {
                return QUADATO.Harness.Graphics.Geometrics.RENDERABLE_TYPE.r3_splice; 
            }
        }
		
	}
}
