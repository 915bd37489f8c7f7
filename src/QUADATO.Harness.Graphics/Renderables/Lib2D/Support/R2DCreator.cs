/*
 * Turns an imported vector symbol into one R2DGroup of styled, numbered 2D renderables. The
 * private Entities class sorts one sub-symbol's entities into per-kind lists and keeps that
 * sub-symbol's color, pattern and width. Groups wraps one Entities per child of the symbol. Its
 * CreateGroup converts each entity with ToRenderable, applies the owning sub-symbol's style and a
 * numbered name, and adds the result to a new group. Progress is reported after each entity
 * through an optional delegate whose out flag can abort the run, which disposes the partial group;
 * the symbol's transform is applied once to the finished group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D.Support
{
	/// <summary>
	/// Each public method builds a fresh Groups, so the naming counters are reseeded from the scene
	/// on every call.
	/// </summary>
	public class R2DCreator
	{
		#region LRS text constants

		/// <summary>
		/// Passed to LRS as both the lookup key and the fallback text for the progress caption.
		/// </summary>
		public static string LrsExploding
		{
			get
			{
				return "Exploding";
			}
		}

		#endregion LRS text constants

		/// <summary>
		/// Value is the fraction of entities processed; in CreateGroup, setting Cancallable to true
		/// stops the run and makes it return null.
		/// </summary>
		public delegate void ProgressUpdateDelegate(float Value, string Caption, out bool Cancallable, int ProgressId);

		/// <summary>
		/// Records which ImportedVectorSubSymbol subclass an Entities was built from; it is read
		/// only by ToDebugString.
		/// </summary>
		private enum SubSymbolType
		{
			Unset,
			SubSymbolDim,
			SubSymbolGraphics,
			SubSymbolText
		}

		/// <summary>
		/// Holds one sub-symbol's entities sorted by kind, plus the color, pattern and width that
		/// the renderables made from them receive.
		/// </summary>
		private class Entities
		{
			private string _OwnerName;

			private SubSymbolType _SubSymbolType;

			private List<EntLine> _Lines;

			private List<EntEllipticalArc> _Arcs;

			private List<EntText> _Texts;

			private List<EntPolyLine> _PolyLines;

			private List<EntLWPolyLine> _LWPolylines;

			private List<EntFill> _Fills;

			private List<EntDimLine> _DimLines;

			private List<EntLeader> _Leaders;

			private List<EntMarker> _Markers;

			private List<EntNurbsCurve> _Nurbs;

			private List<Obsolete_EntDonut> _Donuts;

			/// <summary>
			/// Unlike the other lists, PolyLines hands out the live list rather than a read-only
			/// wrapper.
			/// </summary>
			public List<EntPolyLine> PolyLines => _PolyLines;

			public IList<EntText> Texts => _Texts.AsReadOnly();

			public IList<EntEllipticalArc> Arcs => _Arcs.AsReadOnly();

			public IList<EntLine> Lines => _Lines.AsReadOnly();

			public IList<EntNurbsCurve> Nurbs => _Nurbs.AsReadOnly();

			public IList<EntMarker> Markers => _Markers.AsReadOnly();

			public IList<EntLeader> Leaders => _Leaders.AsReadOnly();

			public IList<EntDimLine> DimLines => _DimLines.AsReadOnly();

			public IList<EntFill> Fills => _Fills.AsReadOnly();

			public IList<EntLWPolyLine> LwPolylines => _LWPolylines.AsReadOnly();

			public IList<Obsolete_EntDonut> Donuts => _Donuts.AsReadOnly();

			/// <summary>
			/// Builds a new list on every read, so each access copies references to all entities of
			/// every kind.
			/// </summary>
			public IList<BaseEntity> AllEntities
			{
				get
				{
					List<BaseEntity> list = new List<BaseEntity>();
					list.AddRange(_Arcs);
					list.AddRange(_DimLines);
					list.AddRange(_Fills);
					list.AddRange(_Leaders);
					list.AddRange(_Lines);
					list.AddRange(_LWPolylines);
					list.AddRange(_Markers);
					list.AddRange(_Nurbs);
					list.AddRange(_PolyLines);
					list.AddRange(_Texts);
					list.AddRange(_Donuts);
					return list.AsReadOnly();
				}
			}

			public ImportedVectorSubSymbol SubSymbol
			{
				get;
			}

			public Matrix4 Transform
			{
				get;
			}

			public MathLib.Styling.LPattern Pattern
			{
				get;
			}

			public float Width
			{
				get;
			}

			public MathLib.Styling.FlexColor Color
			{
				get;
			}

			/// <summary>
			/// The lists must all exist before the loop, because every sub-entity is routed through
			/// Add, which writes into them.
			/// </summary>
			public Entities(ImportedVectorSubSymbol SubSymbol)
			{
				_OwnerName = SubSymbol.GetType().Name;
				Color = SubSymbol.Color;
				Pattern = SubSymbol.Pattern;
				Width = SubSymbol.Width;
				this.SubSymbol = SubSymbol;
				_SubSymbolType = GetSubsumbolType(this.SubSymbol);
				_Lines = new List<EntLine>();
				_Arcs = new List<EntEllipticalArc>();
				_Texts = new List<EntText>();
				_PolyLines = new List<EntPolyLine>();
				_LWPolylines = new List<EntLWPolyLine>();
				_Fills = new List<EntFill>();
				_DimLines = new List<EntDimLine>();
				_Leaders = new List<EntLeader>();
				_Markers = new List<EntMarker>();
				_Nurbs = new List<EntNurbsCurve>();
				_Donuts = new List<Obsolete_EntDonut>();
				foreach (BaseEntity subEntity in SubSymbol.SubEntities)
				{
					Add(subEntity);
				}
			}

			/// <summary>
			/// The checks run in this order and the first match wins, so an entity whose type
			/// passes several checks lands in only one list. An entity that matches none of them is
			/// dropped without notice.
			/// </summary>
			public void Add(BaseEntity Entity)
			{
				BaseEntity baseEntity = Entity;
				if (baseEntity is EntDimLine dimLine)
				{
					_DimLines.Add(dimLine);
				}
				else if (baseEntity is EntEllipticalArc arc)
				{
					_Arcs.Add(arc);
				}
				else if (baseEntity is EntFill fill)
				{
					_Fills.Add(fill);
				}
				else if (baseEntity is EntLWPolyLine lwPolyline)
				{
					_LWPolylines.Add(lwPolyline);
				}
				else if (baseEntity is EntLeader leader)
				{
					_Leaders.Add(leader);
				}
				else if (baseEntity is EntLine line)
				{
					_Lines.Add(line);
				}
				else if (baseEntity is EntMarker marker)
				{
					_Markers.Add(marker);
				}
				else if (baseEntity is EntNurbsCurve nurbs)
				{
					_Nurbs.Add(nurbs);
				}
				else if (baseEntity is EntPolyLine polyLine)
				{
					_PolyLines.Add(polyLine);
				}
				else if (baseEntity is EntText text)
				{
					_Texts.Add(text);
				}
				else if (baseEntity is Obsolete_EntDonut donut)
				{
					_Donuts.Add(donut);
				}
			}

			/// <summary>
			/// Writes one line per field, for example "Lines :: 3" when three lines were collected.
			/// </summary>
			internal string ToDebugString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("OwnerName = ").AppendLine(_OwnerName);
				stringBuilder.Append("SubSymbolType = ").AppendLine(_SubSymbolType.ToString());
				stringBuilder.Append("Lines :: ").AppendLine(_Lines.Count.ToString());
				stringBuilder.Append("Arcs :: ").AppendLine(_Arcs.Count.ToString());
				stringBuilder.Append("Texts :: ").AppendLine(_Texts.Count.ToString());
				stringBuilder.Append("Polylines :: ").AppendLine(_PolyLines.Count.ToString());
				stringBuilder.Append("LwPolylines :: ").AppendLine(_LWPolylines.Count.ToString());
				stringBuilder.Append("Fills :: ").AppendLine(_Fills.Count.ToString());
				stringBuilder.Append("DimLines :: ").AppendLine(_DimLines.Count.ToString());
				stringBuilder.Append("Leaders :: ").AppendLine(_Leaders.Count.ToString());
				stringBuilder.Append("Markers :: ").AppendLine(_Markers.Count.ToString());
				stringBuilder.Append("Nurbs :: ").AppendLine(_Nurbs.Count.ToString());
				stringBuilder.Append("Donuts :: ").AppendLine(_Donuts.Count.ToString());
				return stringBuilder.ToString();
			}

			/// <summary>
			/// The Dim subclass is tested first; a sub-symbol that is none of the three subclasses
			/// maps to Unset.
			/// </summary>
			private static SubSymbolType GetSubsumbolType(ImportedVectorSubSymbol SubSymbol)
			{
				if (!(SubSymbol is ImportedVectorSubSymbolDim))
				{
					if (SubSymbol is ImportedVectorSubSymbolGraphics)
					{
						return SubSymbolType.SubSymbolGraphics;
					}
					if (SubSymbol is ImportedVectorSubSymbolText)
					{
						return SubSymbolType.SubSymbolText;
					}
					return SubSymbolType.Unset;
				}
				return SubSymbolType.SubSymbolDim;
			}
		}

		/// <summary>
		/// Converts a whole imported symbol: one Entities per child, plus per-type counters and
		/// localized base names used to number the new renderables.
		/// </summary>
		private class Groups
		{
			private List<Entities> _Groups;

			private Matrix4 _Transform;

			private ProgressUpdateDelegate _ProgresUpdateDeleg;

			private string _FileName;

			/// <summary>
			/// In CreateGroup the counters are seeded with the scene's existing totals, and
			/// CreateName pre-increments them.
			/// </summary>
			private int _LinesCount;

			private int _TextsCount;

			private int _CirclesCount;

			private int _CircularArcsCount;

			private int _EllipticalArcsCount;

			private int _DimensionsCount;

			private int _PolylinesCount;

			private int _NurbssCount;

			private int _GroupsCount;

			/// <summary>
			/// Not seeded from the scene, so polygon numbering starts again at 1 on every
			/// CreateGroup call.
			/// </summary>
			private int _PolygonsCount;

			private string _LineName;

			private string _EllipticalArcName;

			private string _CircularArcName;

			private string _CircleName;

			private string _TextName;

			private string _DimensionName;

			private string _NurbsName;

			private string _PolylineName;

			private string _GroupName;

			private string _PolygonName;

			/// <summary>
			/// Recounted through AllEntities on each read; CreateGroup reads it once into a local
			/// and uses it as the progress denominator.
			/// </summary>
			public int EntitiesCount => _Groups.Sum((Entities gr) => gr.AllEntities.Count);

			/// <summary>
			/// Reads the localized base names; every other constructor chains here first.
			/// </summary>
			public Groups()
			{
				GetNames();
			}

			public Groups(R2DImportedSymbol Symbol)
				: this()
			{
				_Transform = Symbol.Transform.Matrix;
				_Groups = new List<Entities>();
				_FileName = string.Empty;
				foreach (IRenderable child in Symbol.Children)
				{
					// Each child must be an ImportedVectorSubSymbol, otherwise this cast throws.
					Entities item = new Entities((ImportedVectorSubSymbol)child);
					_Groups.Add(item);
				}
			}

			public Groups(R2DImportedSymbol Symbol, ProgressUpdateDelegate ProgressUpdateDeleg)
				: this(Symbol)
			{
				_ProgresUpdateDeleg = ProgressUpdateDeleg;
			}

			public Groups(R2DImportedSymbol Symbol, string FileName)
				: this(Symbol)
			{
				// Null and empty both become string.Empty; the name appears only in the donut log
				// message.
				_FileName = ((!string.IsNullOrEmpty(FileName)) ? FileName : string.Empty);
			}

			public R2DGroup CreateGroup(ControlSceneManager SceneManager)
			{
				// The caption comes from the Library section of LRS, with LrsExploding as both key
				// and fallback.
				string caption = QUADATO.Harness.Common.Singleton<QUADATO.Harness.Common.LrsSystem.LRS>.Instance["Library", LrsExploding, LrsExploding];
				// Seeding with the scene's current count makes new names continue after existing
				// ones: with 5 R2DLine objects already in the scene, the first imported line gets
				// number 6.
				_LinesCount = SceneManager.GetRenderableTypeCount(typeof(R2DLine));
				_TextsCount = SceneManager.GetRenderableTypeCount(typeof(R2DText));
				_CirclesCount = SceneManager.GetRenderableTypeCount(typeof(R2DCircle));
				_CircularArcsCount = SceneManager.GetRenderableTypeCount(typeof(R2DCircularArc));
				_EllipticalArcsCount = SceneManager.GetRenderableTypeCount(typeof(R2DEllipticalArc));
				_DimensionsCount = SceneManager.GetRenderableTypeCount(typeof(R2DDimension));
				_PolylinesCount = SceneManager.GetRenderableTypeCount(typeof(R2DPolyline));
				_NurbssCount = SceneManager.GetRenderableTypeCount(typeof(R2DNurbs));
				_GroupsCount = SceneManager.GetRenderableTypeCount(typeof(R2DGroup));
				R2DGroup rendergroup = new R2DGroup(SceneManager.GraphicControl);
				// Read once into a local because the property rebuilds every entity list on each
				// access.
				int EntitiesCount = this.EntitiesCount;
				int created = 0;
				// Within each group the kinds are converted in a fixed order (fills, lines, arcs,
				// texts, dimensions, leaders, light-weight polylines, NURBS, polylines), and
				// children are added to rendergroup in that order.
				foreach (Entities group in _Groups)
				{
					foreach (EntFill fill in group.Fills)
					{
						// A fill is kept only if it converts to an R2DGroup. Its polyline and
						// polygon children get the group's style and fresh names, and then the
						// fill group itself is numbered as a group.
						if (fill.ToRenderable() is R2DGroup fillGroup)
						{
							foreach (IRenderable child in fillGroup.Children)
							{
								if (child is R2DPolyline rendPol)
								{
									rendPol.Color = group.Color;
									rendPol.Pattern = group.Pattern;
									rendPol.Width = group.Width;
									rendPol.Name = CreateName(rendPol, rendPol.Name);
								}
								else if (child is R2DPolygon rendPol2)
								{
									rendPol2.Color = group.Color;
									rendPol2.Pattern = group.Pattern;
									rendPol2.Width = group.Width;
									rendPol2.Name = CreateName(rendPol2, rendPol2.Name);
								}
							}
							fillGroup.Name = CreateName(fillGroup, fillGroup.Name);
							rendergroup.Add(fillGroup);
						}
						// Counted even when the conversion did not give the expected type, so
						// progress still advances.
						created++;
						// A true result means cancel: the partly filled group is disposed and the
						// whole call returns null.
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntLine line in group.Lines)
					{
						if (line.ToRenderable() is R2DLine renderLine)
						{
							renderLine.Pattern = group.Pattern;
							renderLine.Width = group.Width;
							renderLine.Color = group.Color;
							renderLine.Name = CreateName(renderLine, renderLine.Name);
							rendergroup.Add(renderLine);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntEllipticalArc arc in group.Arcs)
					{
						// Arcs are accepted as any BaseTransform2DVHSyncRenderable. CreateName
						// then picks the counter by runtime type, so a circle, a circular arc or
						// an elliptical arc each continues its own numbering.
						if (arc.ToRenderable() is BaseTransform2DVHSyncRenderable renderArc)
						{
							renderArc.Pattern = group.Pattern;
							renderArc.Width = group.Width;
							renderArc.Color = group.Color;
							renderArc.Name = CreateName(renderArc, renderArc.Name);
							rendergroup.Add(renderArc);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntText text in group.Texts)
					{
						// Texts get color and width, but not the pattern.
						if (text.ToRenderable() is R2DText renderText)
						{
							renderText.Color = group.Color;
							renderText.Width = group.Width;
							// The font is set only when the owning sub-symbol is a text
							// sub-symbol; the alignment always comes from the entity itself.
							if (group.SubSymbol is ImportedVectorSubSymbolText imp)
							{
								renderText.FontUI = imp.Font;
							}
							renderText.Name = CreateName(renderText, renderText.Name);
							renderText.AlignmentUI = new MathLib.Styling.FlexAlignment(text.Alignment);
							rendergroup.Add(renderText);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntDimLine dim in group.DimLines)
					{
						if (dim.ToRenderable() is R2DDimension renderDim)
						{
							renderDim.Color = group.Color;
							renderDim.Pattern = group.Pattern;
							renderDim.Width = group.Width;
							renderDim.Name = CreateName(renderDim, renderDim.Name);
							rendergroup.Add(renderDim);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					// Donuts are neither converted nor counted as created. Each one only writes a
					// log line naming _FileName, which is empty unless the FileName constructor
					// was used.
					foreach (Obsolete_EntDonut donut in group.Donuts)
					{
						QUADATO.Harness.Common.Log.Write("EntDonut has been encountered in file '{0}'", _FileName);
					}
					foreach (EntLeader leader in group.Leaders)
					{
						if (leader.ToRenderable() is R2DGroup leaderGroup)
						{
							// Only the polyline children of a leader are restyled, and they
							// receive pattern and width but not color.
							foreach (IRenderable child2 in leaderGroup.Children)
							{
								if (child2 is R2DPolyline rendPol3)
								{
									rendPol3.Pattern = group.Pattern;
									rendPol3.Width = group.Width;
									rendPol3.Name = CreateName(rendPol3, rendPol3.Name);
								}
							}
							leaderGroup.Name = CreateName(leaderGroup, leaderGroup.Name);
							rendergroup.Add(leaderGroup);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntLWPolyLine lwPolyline in group.LwPolylines)
					{
						// An LW polyline may convert to a polyline, an elliptical arc or a group
						// holding those. Any other result is skipped but still counted for
						// progress.
						IRenderable renderable = lwPolyline.ToRenderable();
						R2DPolyline renderPolyline = renderable as R2DPolyline;
						R2DEllipticalArc renderEllipse = renderable as R2DEllipticalArc;
						R2DGroup polyGroup = renderable as R2DGroup;
						if (renderPolyline != null)
						{
							renderPolyline.Color = group.Color;
							renderPolyline.Width = group.Width;
							renderPolyline.Pattern = group.Pattern;
							renderPolyline.Name = CreateName(renderPolyline, renderPolyline.Name);
							rendergroup.Add(renderPolyline);
						}
						else if (renderEllipse != null)
						{
							renderEllipse.Color = group.Color;
							renderEllipse.Width = group.Width;
							renderEllipse.Pattern = group.Pattern;
							renderEllipse.Name = CreateName(renderEllipse, renderEllipse.Name);
							rendergroup.Add(renderEllipse);
						}
						else if (polyGroup != null)
						{
							foreach (IRenderable child3 in polyGroup.Children)
							{
								R2DPolyline rendPol4 = child3 as R2DPolyline;
								R2DEllipticalArc rendArc = child3 as R2DEllipticalArc;
								if (rendPol4 != null)
								{
									rendPol4.Color = group.Color;
									rendPol4.Pattern = group.Pattern;
									rendPol4.Width = group.Width;
									rendPol4.Name = CreateName(rendPol4, rendPol4.Name);
								}
								else if (rendArc != null)
								{
									rendArc.Color = group.Color;
									rendArc.Pattern = group.Pattern;
									rendArc.Width = group.Width;
									rendArc.Name = CreateName(rendArc, rendArc.Name);
								}
							}
							// The group is named through the R2DPolyline counter, so it shares its
							// numbering with polylines rather than with groups.
							polyGroup.Name = CreateName(typeof(R2DPolyline), polyGroup.Name);
							rendergroup.Add(polyGroup);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntNurbsCurve nurbs in group.Nurbs)
					{
						if (nurbs.ToRenderable() is R2DNurbs renderNurbs)
						{
							renderNurbs.Color = group.Color;
							renderNurbs.Width = group.Width;
							renderNurbs.Pattern = group.Pattern;
							renderNurbs.Name = CreateName(renderNurbs, renderNurbs.Name);
							rendergroup.Add(renderNurbs);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
					foreach (EntPolyLine polyLine in group.PolyLines)
					{
						if (polyLine.ToRenderable() is R2DPolyline renderPoly)
						{
							renderPoly.Color = group.Color;
							renderPoly.Width = group.Width;
							renderPoly.Pattern = group.Pattern;
							renderPoly.Name = CreateName(renderPoly, renderPoly.Name);
							rendergroup.Add(renderPoly);
						}
						created++;
						if (UpdateProgress(created, EntitiesCount, caption, 0))
						{
							Cancel(rendergroup);
							return null;
						}
					}
				}
				// Applied after all children are added, so the symbol's transform moves the whole
				// result at once.
				rendergroup.TransformBy(_Transform);
				return rendergroup;
			}

			private bool UpdateProgress(int EntitiesCreated, int EntitiesCount, string Message, int ProgressId)
			{
				if (_ProgresUpdateDeleg != null)
				{
					// Example: 3 of 12 entities done reports 0.25; the out flag is then returned
					// as the cancel request.
					_ProgresUpdateDeleg((float)EntitiesCreated / (float)EntitiesCount, Message, out bool Cancallable, ProgressId);
					return Cancallable;
				}
				// Without a delegate the run can never be cancelled.
				return false;
			}

			private void Cancel(R2DGroup NewGroup)
			{
				// Only disposes here; the caller returns null afterwards.
				if (NewGroup != null)
				{
					NewGroup.Dispose();
				}
			}

			private string CreateName(IRenderable Renderable, string DefaultName)
			{
				Type type = Renderable.GetType();
				return CreateName(type, DefaultName);
			}

			/// <summary>
			/// Matching is by exact type, so subclasses of the listed types fall back to
			/// DefaultName. A produced name joins the base name, the configured NameSeparator and
			/// the incremented counter, and every such call advances that counter.
			/// </summary>
			private string CreateName(Type RenderableType, string DefaultName)
			{
				string format = "{0}{1}{2}";
				if (RenderableType == typeof(R2DLine))
				{
					return string.Format(format, _LineName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_LinesCount);
				}
				if (RenderableType == typeof(R2DCircle))
				{
					return string.Format(format, _CircleName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_CirclesCount);
				}
				if (RenderableType == typeof(R2DGroup))
				{
					return string.Format(format, _GroupName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_GroupsCount);
				}
				if (RenderableType == typeof(R2DEllipticalArc))
				{
					return string.Format(format, _EllipticalArcName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_EllipticalArcsCount);
				}
				if (RenderableType == typeof(R2DCircularArc))
				{
					return string.Format(format, _CircularArcName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_CircularArcsCount);
				}
				if (RenderableType == typeof(R2DPolyline))
				{
					return string.Format(format, _PolylineName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_PolylinesCount);
				}
				if (RenderableType == typeof(R2DDimension))
				{
					return string.Format(format, _DimensionName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_DimensionsCount);
				}
				if (RenderableType == typeof(R2DText))
				{
					return string.Format(format, _TextName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_TextsCount);
				}
				if (RenderableType == typeof(R2DNurbs))
				{
					return string.Format(format, _NurbsName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_NurbssCount);
				}
				if (RenderableType == typeof(R2DPolygon))
				{
					return string.Format(format, _PolygonName, QUADATO.Harness.Core.Settings.Settings.Common.NameSeparator, ++_PolygonsCount);
				}
				// Types without a counter keep the name ToRenderable gave them.
				return DefaultName;
			}

			/// <summary>
			/// Names come from the static GetRenderableLrsName and are fixed when the Groups object
			/// is built.
			/// </summary>
			private void GetNames()
			{
				_DimensionName = ControlSceneManager.GetRenderableLrsName(typeof(R2DDimension));
				_EllipticalArcName = ControlSceneManager.GetRenderableLrsName(typeof(R2DEllipticalArc));
				_LineName = ControlSceneManager.GetRenderableLrsName(typeof(R2DLine));
				_GroupName = ControlSceneManager.GetRenderableLrsName(typeof(R2DGroup));
				_PolylineName = ControlSceneManager.GetRenderableLrsName(typeof(R2DPolyline));
				_CircularArcName = ControlSceneManager.GetRenderableLrsName(typeof(R2DCircularArc));
				_CircleName = ControlSceneManager.GetRenderableLrsName(typeof(R2DCircle));
				_NurbsName = ControlSceneManager.GetRenderableLrsName(typeof(R2DNurbs));
				_TextName = ControlSceneManager.GetRenderableLrsName(typeof(R2DText));
				_PolygonName = ControlSceneManager.GetRenderableLrsName(typeof(R2DPolygon));
			}
		}

		/// <summary>
		/// With no progress delegate this overload cannot be cancelled, so it never returns null
		/// through cancellation.
		/// </summary>
		public R2DGroup R2DGroupFromR2DImportedSymbol(R2DImportedSymbol VectorSymbol, ControlSceneManager SceneManager)
		{
			Groups groups = new Groups(VectorSymbol);
			return groups.CreateGroup(SceneManager);
		}

		/// <summary>
		/// Cancelling through UpdateDeleg makes this return null after the partial group is
		/// disposed.
		/// </summary>
		public R2DGroup R2DGroupFromR2DImportedSymbol(R2DImportedSymbol VectorSymbol, ControlSceneManager SceneManager, ProgressUpdateDelegate UpdateDeleg)
		{
			Groups groups = new Groups(VectorSymbol, UpdateDeleg);
			return groups.CreateGroup(SceneManager);
		}

		private static string ProcessName(string Name)
		{
			if (!string.IsNullOrEmpty(Name))
			{
				int colonIndex = Name.IndexOf(":");
				if (colonIndex > 0 && colonIndex < Name.Length)
				{
					Name = Name.Substring(0, colonIndex);
				}
				return Name;
			}
			return string.Empty;
		}
	}
}
