/*
 * Supplies binary readers for a shell's geometries during loading, after registering itself with
 * the loading context for the next update. BREP geometries are pointed at their STEP or compressed
 * BRep source. The shell's stored mesh block is unpacked into separate vertex, index, normal and
 * texture-coordinate streams. Fetched blobs are kept in fields for reuse by later calls.
 */
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Security.Cryptography;


namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	class R3DShellSceneLoader : ISceneLoader, IDisposable
	{
		/// <summary>
		/// Set by R3DShell.AfterDeserialize; its STEP guid and BRep list locate the data.
		/// </summary>
		public R3DShell Renderable;
		byte[] _keptBinaryData3D;
		byte[] _keptBinaryDataSTEP;

		public SerializerLifetime AutoRegisterLifetime
		{
			get { return SerializerLifetime.NextUpdate; }
		}

		public void Activate(LoadingContext context)
		{
			context.RegisterSerializer(this, SerializerLifetime.NextUpdate);
		}

		public bool IsRegistered { get; set; }

		bool PrepareBREPGeometryReaders(BREPGeometry g)
		{
			MemoryStream s;
			switch (g.Type)
			{
				case BREPGeometryType.PRC:
				case BREPGeometryType.STEPList:
					// PRC and STEP-list geometries read the same blob, stored under the STEP guid
					// with a "_STEP" suffix, and false is returned if none is stored.
					if (_keptBinaryDataSTEP == null)
						_keptBinaryDataSTEP = R3DFileEntity.GetBinaryData(Renderable, 
							Renderable._STEPguid + "_STEP");
					if (_keptBinaryDataSTEP == null)
						return false;
					s = new MemoryStream(_keptBinaryDataSTEP);
					s.Position = 0;
					g.DataR = new BinaryReader(s);
					return true;
				case BREPGeometryType.CascadeBREP:
					// ExportListIndex picks the entry in the renderable's BRep list, matching the
					// index set in R3DShell.CreateGeometries.
					s = new MemoryStream(Zipper.Decompress64(Renderable.BRepList[g.ExportListIndex]));
					s.Position = 0;
					g.DataR = new BinaryReader(s);
					return true;
			}
			return false;
		}

		public bool PrepareSharedGeometryReaders(SharedGeometryBase sg)
		{
			if (sg is BREPGeometry)
			{
				return PrepareBREPGeometryReaders(sg as BREPGeometry);
			}
			ImportedShellGeometry g = sg as ImportedShellGeometry;
			if (g == null)
				return false;
			MemoryStream msV = new MemoryStream(),
				msI = new MemoryStream(),
				msN = new MemoryStream(),
				msT = new MemoryStream();
			BinaryWriter vb = new BinaryWriter(msV), ib = new BinaryWriter(msI), nb = new BinaryWriter(msN), tb = new BinaryWriter(msT);
			// The first fetch also loads the STEP blob, so a later BREP request finds it already
			// held.
			if (_keptBinaryData3D == null)
			{
				_keptBinaryData3D = R3DFileEntity.GetBinaryData(Renderable);
				_keptBinaryDataSTEP = R3DFileEntity.GetBinaryData(Renderable, Renderable._STEPguid + "_STEP");
			}

			if (_keptBinaryData3D == null)
				return false;
			using (BinaryReader r = new BinaryReader(new MemoryStream(_keptBinaryData3D)))
			{
				// The expected layout is an int that must be 1, followed by vertices, indices,
				// normals and texture coordinates in turn, each as an int count and then its data.
				// A zero vertex or index count marks the geometry as having no vertices.
				if (r.ReadInt32() != 1)
				{
					g.HasNoVertices = true;
					return false;
				}
				int l = r.ReadInt32();
				if (l == 0)
				{
					g.HasNoVertices = true;
					return false;
				}
				// Each output stream starts with its float count, so 8 vertices give a header of
				// 24 followed by 96 bytes. Indices carry their own count and take 4 bytes each.
				vb.Write(l * 3);
				if (l > 0)
					vb.Write(r.ReadBytes(3 * 4 * l));
				l = r.ReadInt32();
				if (l == 0)
				{
					g.HasNoVertices = true;
					return false;
				}
				ib.Write(l);
				if (l > 0)
					ib.Write(r.ReadBytes(4 * l));
				l = r.ReadInt32();
				// Normals and texture coordinates are optional; with a zero count their stream is
				// dropped and the matching reader is not set.
				if (l > 0)
				{
					nb.Write(l * 3);
					nb.Write(r.ReadBytes(3 * 4 * l));
				}
				else
				{
					nb.Dispose();
					msN = null;
				}
				l = r.ReadInt32();
				if (l > 0)
				{
					tb.Write(l*3);
					tb.Write(r.ReadBytes(3 * 4 * l));
				}
				else
				{
					tb.Dispose();
					msT = null;
				}
			}
			// Streams are rewound so readers start at the count header.
			msV.Position = 0;
			msI.Position = 0;
			if (msN != null)
				msN.Position = 0;
			if (msT != null)
				msT.Position = 0;
			g.VerticeR = new BinaryReader(msV);
			g.IndicesR = new BinaryReader(msI);
			if (msN != null)
				g.NormalsR = new BinaryReader(msN);
			if (msT != null)
				g.TexCoordsR = new BinaryReader(msT);
			return true;
		}

		public void Dispose()
		{
		}

		public bool IsNonInclude
		{
			get { return true; }
		}

		public ISceneNodeDeSerializer Serializer
		{
			get { return null; }
		}
	}
}
