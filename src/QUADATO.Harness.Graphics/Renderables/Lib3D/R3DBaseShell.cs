/*
 * Base for shell-type 3D renderables: the constructors mark content as lines, faces and text, and
 * the class holds serialized level-of-detail, reduction and optimize settings. It also holds raw
 * mesh arrays that are not serialized and are dropped once the renderable is attached.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using System.Linq;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[Serializable]
	public abstract class R3DBaseShell : R3DBaseTransformRenderable
	{
		[SerializedAttribute("nolod")]
		protected int _numOfLODLevels;
		[SerializedAttribute("redreatio")]
		protected float _reductionRatio;
		[SerializedAttribute("optimize")]
		protected bool _optimize;

		/// <summary>
		/// Raw mesh data: _faces is a flat list where each face is a vertex count followed by that
		/// many indices into _points.
		/// </summary>
		[NonSerialized]
		protected Point3[] _points;
		[NonSerialized]
		protected int[] _faces;
		[NonSerialized]
		protected Vector3[] _normals;
		[NonSerialized]
		protected TCoord[] _tcoords;
		[NonSerialized]
		protected bool _reverseFaces;

		protected R3DBaseShell()
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.TEXT;
		}

		protected R3DBaseShell(IRenderableParams param)
			: base(param)
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.TEXT;
		}

		protected virtual void CreateShell(float quality)
		{
		}

		public virtual bool ExportMeAsShell
		{
			get { return false; }
		}

		protected override void AfterCreate()
		{
			base.AfterCreate();
			// Once attached, the raw arrays are released, and R3DShell.Merge then ignores new
			// data, so mesh edits have to happen before attachment.
			if (Attached)
			{
				_points = null;
				_faces = null;
				_normals = null;
				_tcoords = null;
			}
		}

		/// <summary>
		/// Rebuilds _faces with each face's indices in reverse order while keeping the count first,
		/// so [3,0,1,2] becomes [3,2,1,0].
		/// </summary>
		void ReverseFaces()
		{
			var list = new List<int>();
			int fptr = 0;
			while (fptr<_faces.Length)
			{
				int vc = _faces[fptr];
				list.Add(vc);
				for (int i=vc; i>0; --i)
					list.Add(_faces[fptr+i]);
				fptr += vc+1;
			}
			_faces = list.ToArray();
		}
	}
}
