using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard {
	/// <summary>
	/// Graphical representation of r2_pinitem from NailBoard table
	/// <para>Consists of two vectors from is symmetrical point of X,Y axis through size-d circle</para>
	/// </summary>
	[Serializable]
	[SerializedClass("r2_pinitem")]
	public class R2DWireNode : BaseWorkStatic2DTextRenderable {

		#region Serialized fields

		[Serialized("centr")]
		private Point3 _center;
		[Serialized("text")]
		private string _noteText;
		[Serialized("itext")]
		private string _innerText;
		[Serialized("size")]
		private float _size;
		[Serialized("ntrat")]
		private float _noteRatio;
		[Serialized("innrat")]
		private float _innerRatio;
		[Serialized("ownser")]
		private bool _ownSer;

		#endregion

		#region Serialized fields with load condition

		/// <summary>
		/// Fields marked ShouldAskForSer are written only when ShouldSerialize allows it. The fan
		/// centre never is, so it has to be set again after loading, e.g. through FanCenter or
		/// PropageteFanProps.
		/// </summary>
		[Serialized("fcentr", ShouldAskForSer = true)]
		private Point3 _fanCenter;
		[Serialized("shownt", ShouldAskForSer = true)]
		private bool _showNote;
		[Serialized("showinn", ShouldAskForSer = true)]
		private bool _showInner;
		[Serialized("ntfont", ShouldAskForSer = true)]
		private FlexFont _noteFont;
		[Serialized("algntxt", ShouldAskForSer = true)]
		private   bool _alignText;
		[Serialized("valign")]
		protected VAlignEnum _valign;
		[Serialized("alignoffset")]
		protected float _valignOffset;
		[Serialized("wirewidth")]
		protected float _wirewidth;
		[Serialized("fScale")]
		private float _fScale;
		[Serialized("wtratio")]
		protected float _wtSymbolRatio;
		[Serialized("hrnsScale")]
		private float _harnessScale;

		#endregion


		#region Def/operator

		public float HarnessScale {
			// Non-positive scales fall back to 1.
			set { _harnessScale = value > 0f ? value : 1f; }
			get { return _harnessScale; }
		}

		/// <inheritdoc/>
		public override Point3List ControlPoints {
			get {
				// Appends centre and fan centre, and packs size, note ratio and inner ratio into
				// one point's X, Y and Z.
				Point3List tempPointList = base.ControlPoints;
				tempPointList.Add(_center);
				tempPointList.Add(_fanCenter);
				tempPointList.Add(new Point3(_size, _noteRatio, _innerRatio));
				return tempPointList;
			}
			set {
				// Any count other than six is ignored. Indices 3 to 5 are read as the three points
				// the getter appends.
				if (value == null || value.Count != 6) return;

				base.ControlPoints = value;
				_center       = value[3];
				_fanCenter    = value[4];
				_size         = value[5].X;
				_noteRatio    = value[5].Y;
				_innerRatio   = value[5].Z;
				_TryUpdate(RenderableUpdateType.Geometry);
				UpdateGripPoints();
			}
		}

		/// <summary>
		/// Center of symbol
		/// </summary>
		public Point3 Center {
			// Stored in local coordinates and exposed in world coordinates.
			set { _center = _pTransform.Matrix.Inverse() * value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _pTransform.Matrix * _center; }
		}

		public bool Default {
			// Default means the node follows the fan: PropageteFanProps overwrites its text
			// settings, and those fields are not serialized.
			set { _ownSer = !value; }
			get { return !_ownSer; }
		}

		/// <summary>
		/// Text for one of the ends
		/// </summary>
		public string NoteText {
			set { _noteText = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _noteText; }
		}

		/// <summary>
		/// Text for one of the ends
		/// </summary>
		public string InnerText {
			set { _innerText = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _innerText; }
		}

		/// <summary>
		/// Size (radius) of symbol's round part
		/// </summary>
		public float Size {
			set { _size = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _size; }
		}

		/// <summary>
		/// the center where the lines from wirenode come from
		/// </summary>
		public Point3 FanCenter {
			set { _fanCenter = _pTransform.Matrix.Inverse() * value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _pTransform.Matrix * _fanCenter; }
		}

		/// <summary>
		/// Draw NoteText
		/// </summary>
		public bool ShowNote {
			set { _showNote = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _showNote;  }
		}

		/// <summary>
		/// Draw InnerText
		/// </summary>
		public bool ShowInnerNote {
			set { _showInner = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _showInner; }
		}

		/// <summary>
		/// Font of NoteText and InnerText
		/// </summary>
		public FlexFont NoteFont {
			set { _noteFont = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _noteFont; }
		}

		/// <summary>
		/// If true align text to the line
		/// </summary>
		public bool AlignText {
			set { _alignText = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _alignText; }
		}

		/// <summary>
		/// How to align text
		/// </summary>
		public VAlignEnum VAlign {
			set { _valign = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _valign;  }
		}

		/// <summary>
		/// Offset from line
		/// </summary>
		public float VAlignOffset {
			set { _valignOffset = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _valignOffset; }
		}

		/// <summary>
		/// The top <see cref="NoteFont"/> lenght is multiply of <see cref="Lenght"/>
		/// </summary>
		public float NoteRatio {
			set { _noteRatio = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _noteRatio;  }
		}

		/// <summary>
		/// The middle <see cref="InnerText"/> lenght is multiply of <see cref="Lenght"/>
		/// </summary>
		public float InnerNoteRatio {
			set { _innerRatio = value; _TryUpdate(RenderableUpdateType.Geometry); }
			get { return _innerRatio;  }
		}

		/// <summary>
		/// Point distance
		/// </summary>
		public float Lenght {
			get {
				// Measured in local coordinates from the fan centre to the centre.
				Point3 point1 = _fanCenter; Point3 point2 = _center;
				return new Vector3(point1, point2).Length;
			}
		}

		/// <inheritdoc/>
		public bool HasWireTerminalSymbol {
			get { return GetWireTerminalSymbol() != null; }
		}

		private float WtSymbolRatio {
			get {
				// The ratio is estimated lazily because it may still be NaN after construction or
				// loading.
				EnsureWtSymbolRatio();
				return _wtSymbolRatio;
			}
		}

		#region private fields etc

		/// <summary>
		/// These strings must equal the field names exactly, since ShouldSerialize compares them
		/// against the serialized field name.
		/// </summary>
		private const string FAN_CENTER = "_fanCenter";
		private const string SHOW_NOTE = "_showNote";
		private const string SHOW_INNER = "_showInner";
		private const string NOTE_FONT = "_noteFont";
		private const string ALIGN_TEXT = "_alignText";

		#endregion

		#endregion

		public R2DWireNode() {
			_innerText    = "";
			// NaN makes Create derive the note ratio from the current geometry.
			_noteRatio    = float.NaN;
			_innerRatio   = 0.5f;
			_wtSymbolRatio = float.NaN;
			_alignText    = false;
			_ownSer       = false;
			_valign       = VAlignEnum.Center;
			_valignOffset = 0;
			_ContentType = GRAPH_TYPE.ALL;
			HarnessScale = 1f;
		}

		/// <inheritdoc cref="Renderable"/>
		/// <param name="center">Center of an Symbol</param>
		/// <param name="fanCenter">From where lines comes from</param>
		/// <param name="showNote">Draw NoteText</param>
		/// <param name="showInner">Draw InnerText</param>
		/// <param name="noteText">Text for one of the ends</param>
		/// <param name="innerText">Text for one of the ends</param>
		/// <param name="alignText">Align text on the line</param>
		/// <param name="noteFont">Text size/font</param>
		/// <param name="size">Size (radius) of symbol's round part</param>
		/// <param name="register">Register or not</param>
		/// <param name="valign">How to align text</param>
		/// <param name="valignOffset">Offset from line</param>
		/// <param name="wireWidth">width of wirenodes</param>
		public R2DWireNode(Point3 center, Point3 fanCenter, bool showNote, bool showInner, string noteText,
		string innerText, bool alignText, FlexFont noteFont, float size, bool register, VAlignEnum valign, 
		float valignOffset, float wireWidth) {
			HarnessScale = 1f;
			_center       = center;
			_fanCenter    = fanCenter;
			_showNote     = showNote;
			_showInner    = showInner;
			_alignText    = alignText;
			_noteText     = noteText;
			_innerText    = innerText;
			_noteFont     = noteFont;
			_size         = size;
			_noteRatio    = float.NaN;
			_innerRatio   = 0.5f;
			_wtSymbolRatio      = float.NaN;
			_TreeNodeVisible = false;
			_ownSer    = false;
			_valign       = valign;
			_valignOffset = valignOffset;
			_wirewidth   = wireWidth;
			_ContentType = GRAPH_TYPE.ALL;

			if (register == true)
				Register();
		}
		#region graphics display

		protected override void Create() {
			base.Create();

			// An identity X scale falls back to the scale accumulated through ScaleAroundCenter,
			// when one exists.
			float scale = _pTransform.Matrix.Scale.X;
			if (RealExtension.EqualsWithEps(scale, 1f) && _fScale > 0) {
				scale = _fScale;
			}

			// The symbol is an X made of two diagonal lines through the centre.
			float symbolSize = _size * scale;
			GraphicsLibrary.Instance.SetLineWidth(_Width);
			GraphicsLibrary.Instance.SetLinePattern(_Pattern);
			GraphicsLibrary.Instance.InsertLine(
				Math2D.GetRelativePoint(_center, new Vector3(-1f, 1f, 0f), symbolSize),
				Math2D.GetRelativePoint(_center, new Vector3(1f, -1f, 0f), symbolSize));
			GraphicsLibrary.Instance.InsertLine(
				Math2D.GetRelativePoint(_center, new Vector3(1f, 1f, 0f), symbolSize),
				Math2D.GetRelativePoint(_center, new Vector3(-1f, -1f, 0f), symbolSize));

			GraphicsLibrary.Instance.SetTextAlignment(TxtHLocation.eCenter, TxtVLocation.eBaseline);
			FlexFont noteFont = _noteFont;
			// Text grows with the harness scale; the stored font itself is left unchanged.
			if (!RealExtension.EqualsWithEps(_harnessScale, 1f))
				noteFont = noteFont.ChangeSize(noteFont.Size * _harnessScale);
			GraphicsLibrary.Instance.SetFont(noteFont, FlexSpacing.Default);

			if ((_showNote == true) || (_showInner == true)) {
				Vector3 vector = new Vector3(_fanCenter, _center);
				float length = vector.Length;
				// The default ratio places the note 4·size beyond the centre. Example: length 10,
				// size 1 gives 1.4, i.e. 14 from the fan centre. A near-zero length gives 2.
				if (float.IsNaN(_noteRatio) || float.IsInfinity(_noteRatio)) {
					_noteRatio = (length > 1e-5f)
						? (1f + (4f * _size / length))
						: 2f;
				}

				if (true == _alignText) {
					// The direction is flipped to point toward +X, so aligned text never runs
					// leftwards.
					_trot = Math2D.GetAngleFromXAxis(Point3.Zero, (Point3)((float)((_center.X > _fanCenter.X) ? 1 : -1) * vector));
				}
				else {
					_trot = 0f;
				}

				List<string> textList = new List<string>();
				List<Point3> insertionPoints = new List<Point3>();

				if (_showNote) {
					textList.Add(_noteText);
					float dist = length * _noteRatio;
					Point3 notePoint = Math2D.GetRelativePoint(_fanCenter, _center, dist);
					// A note closer than size to the centre is pushed out to size·harnessScale
					// beyond the centre.
					if (Math3D.Distance(_center, notePoint) < 1f * _size) {
						notePoint = Math2D.GetRelativePoint(_center, vector, 1f * _size * _harnessScale);
					}

					insertionPoints.Add(notePoint.IsValid() ? notePoint : _center);
				}

				if (_showInner) {
					textList.Add(_innerText);
					Point3 innerPoint = Math2D.GetRelativePoint(_fanCenter, _center, length * _innerRatio);

					float textHeigth = GraphicsLibrary.Instance.GetTextSize(this, _innerText, FlexSpacing.Default.Spacing, NoteFont.GetFont()).Y;
					float halfTH = textHeigth * 0.5f;
					// Top and Bottom shift the text perpendicular to the line by half the wire
					// width, half the text height and the offset. Center leaves it on the line.
					if (VAlign == VAlignEnum.Top) {
						var normal = Math2D.GetVectorFromAngle(_trot + (float)Math.PI * 0.5f);
						innerPoint = Math2D.GetRelativePoint(innerPoint, normal, _wirewidth * 0.5f * _harnessScale + halfTH + VAlignOffset * _harnessScale);
					}
					else if (VAlign == VAlignEnum.Bottom) {
						var normal = Math2D.GetVectorFromAngle(_trot - (float)Math.PI * 0.5f);
						innerPoint = Math2D.GetRelativePoint(innerPoint, normal, _wirewidth * 0.5f * _harnessScale + halfTH + VAlignOffset * _harnessScale);
					}

					insertionPoints.Add(innerPoint.IsValid() ? innerPoint : _fanCenter);
				}

				TransformText(textList, insertionPoints, noteFont, true);
			}
			TransformWireTerminalSymbol();

			// The construction frame is anchored at the centre.
			Construction.Init(Matrix4.FromTranslation((Vector3)_center));
		}
		#endregion

		protected override void CreateGripPoints() {
			base.CreateGripPoints();

			// grip point in the center
			_GripPoints.Add(Point3.Zero, Grip2DOption.eStretchWhole);

			// Grip points are stored relative to the centre, in this order: stretch, note, inner,
			// terminal symbol.
			Vector3 cVect = new Vector3(_fanCenter, _center);
			float length = cVect.Length;

			// point to resize text of NoteText
			if (_showNote)
				_GripPoints.Add(Math2D.GetRelativePoint(_fanCenter, _center, length * _noteRatio) - _center,
					Grip2DOption.eResizeCircle);

			// point to resize text of InnerText
			if (_showInner)
				_GripPoints.Add(Math2D.GetRelativePoint(_fanCenter, _center, length * _innerRatio) - _center,
					Grip2DOption.eResizeCenter);

			// grip to change the wtsymbol position, only if been defined
			if (HasWireTerminalSymbol) {
				Vector3 cl = new Vector3(_fanCenter, _center);
				float l = cl.Length;
				Point3 p = Math2D.GetRelativePoint(_fanCenter, cl, l * WtSymbolRatio) - _center;
				_GripPoints.Add(p, Grip2DOption.eRotateAboutOwnCenter);
			}

			UpdateGripPoints();
		}

		protected override void CreateKeyPoints() {
			base.CreateKeyPoints();
			// key point in the center
			_KeyPoints.Add(Point3.Zero);
		}

		/// <see cref="IRootSymbol"/>
		protected R2DWireTerminal WireTerminalSymbol {
			get { return this.ChildrenFlat<IRenderable>().FirstOrDefault(child => child is R2DWireTerminal) as R2DWireTerminal; }
		}

		/// <inheritdoc/>
		public override void RepositionPoints() {
			_center    = _pTransform.Matrix * _center;
			_fanCenter = _pTransform.Matrix * _fanCenter;
			base.RepositionPoints();
		}

		/// <summary>
		/// Fix points <see cref="_center"/> to the new position
		/// </summary>
		public void FixPoints() {
			Point3 oldPos = Center;
			RepositionPoints();

			R2DGripPoint rg = new R2DGripPoint(this, oldPos, Grip2DOption.eStretchWhole, 0);
			ModifyPoint(rg, oldPos);
		}

		/// <inheritdoc/>
		public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation) {
			// The stretch grip only turns the centre toward the cursor; its distance from the fan
			// centre is kept.
			if (RGrip.Options == Grip2DOption.eStretchWhole) {
				// grip point of center
				_center = Math2D.GetRelativePoint(_fanCenter, WLocation.X - _fanCenter.X, WLocation.Y - _fanCenter.Y,
					(_center - _fanCenter).ToVector3().Length);
			}

			if (RGrip.Options == Grip2DOption.eResizeCircle || RGrip.Options == Grip2DOption.eResizeCenter) {
				// grip point to resize text offsets
				Vector3 cVect = new Vector3(_fanCenter, _center);
				if (cVect.Length > 0f) {
					Point3 pProj = Math2D.GetCrossLinesPoint(_fanCenter, new Vector3(cVect.Y, -cVect.X, 0f),
						WLocation, cVect);
					Vector3 pVect = new Vector3(_fanCenter, pProj);
					// Signed position of the cursor's projection along the fan line, as a multiple
					// of the fan length. Example: length 10 and a projection 14 out gives 1.4.
					float dratio = MathUtils.Sgn(cVect.DotProduct(pVect)) * pVect.Length / cVect.Length;

					// The note ratio is clamped to at least 1, so the note stays at or beyond the
					// centre.
					if (RGrip.Options == Grip2DOption.eResizeCircle)
						 _noteRatio = (dratio >= 1f) ? dratio : 1f;
					// The inner ratio is clamped to [0, 1], so the inner text stays between the
					// fan centre and the centre.
					if (RGrip.Options == Grip2DOption.eResizeCenter) {
						_innerRatio = (dratio < 0)
							? 0
							: ((dratio > 1) ? 1f : dratio);
					}
				}
			}

			if (RGrip.Options == Grip2DOption.eRotateAboutOwnCenter) {
				// grip point to rotate wtsymbol around the wirenode center, we must keep  fan line and symbol not collineare!
				Vector2 fc_c_old = new Vector2(_fanCenter, _center);
				Vector2 wsymbol_ = new Vector2(_center, WLocation); // wsymbol will always be "after" center, without wirenode, so length == for symbol,  result<0 symbol is before wire!
				// A cursor behind the centre snaps to the centre, giving a ratio of exactly 1.
				if ((wsymbol_.DotProduct(fc_c_old)) < 0f)
					WLocation = _center;				// prevent wirenode and wt symbol in same visual position, from not allowed gui input
				// The ratio uses the straight distance to the fan centre, not the projection onto
				// the fan line.
				float r = Math2D.GetPointPointDistance(WLocation, _fanCenter); // new radius equals circular r
				_wtSymbolRatio = r / fc_c_old.Length;
			}

			base.ModifyPoint(RGrip, WLocation);
		}

		/// <inheritdoc />
		public override bool ShouldSerialize(string fieldName) {
			// The fan centre is never written. The four fan display fields are written only when
			// the node owns its settings.
			if (string.Equals(fieldName, FAN_CENTER))
				return false;
			if (string.Equals(fieldName, SHOW_NOTE) || string.Equals(fieldName, NOTE_FONT)
				|| string.Equals(fieldName, SHOW_INNER) || string.Equals(fieldName, ALIGN_TEXT))
				return _ownSer;
			return base.ShouldSerialize(fieldName);
		}

		/// <inheritdoc />
		public override void BeforeStructureSerialize() {
			// When a terminal symbol is attached, positions are fixed before serialization.
			if (Children.OfType<R2DWireTerminal>().Any()) {
				FixPoints();
			}
			base.BeforeStructureSerialize();
		}

		/// <inheritdoc cref="Renderable"/>
		public override ScaleAroundCenter ScaleAroundCenter {
			set {
				// 0 means no scaling has been accumulated yet. Successive X scales multiply, e.g.
				// 2 then 1.5 gives 3.
				if (_fScale == 0f) {
					_fScale = 1f;
				}

				_fScale *= value.Scale.X;
				base.ScaleAroundCenter = value;
			}
		}

		/// <inheritdoc/>
		public override void FlipPoints(FlipMethod flip, Point3 center) {
		}

		/// <summary>
		/// Propagate fan properies from fan line to symbol center for visual update
		/// </summary>
		public void PropageteFanProps(Point3 fanCenter, bool showNote, bool showInner, FlexFont noteFont, bool alignText,
										VAlignEnum vAlign, float vOffset) {
			// The fan centre is always taken. The display settings are taken only while the node
			// does not own them.
			_fanCenter = _pTransform.Matrix.Inverse() * fanCenter;
			if (_ownSer == false) {
				_showNote = showNote;
				_showInner = showInner;
				_noteFont = noteFont;
				_alignText = alignText;
				_valign = vAlign;
				_valignOffset = vOffset;
			}
			_TryUpdate(RenderableUpdateType.Geometry);
		}

		/// <summary>
		/// Propagate new pin possition
		/// </summary>
		public void PropagatePinPositions(Point3 center, float noteRatio, float innerNoteRatio) {
			_center     = _pTransform.Matrix.Inverse() * center;
			_noteRatio  = noteRatio;
			_innerRatio = innerNoteRatio;
			_TryUpdate(RenderableUpdateType.Geometry);
		}

		/// <inheritdoc/>
		public void SetWireTerminalSymbol(R2DWireTerminal wireTermSymbol) {
			SetWireTerminalSymbol(wireTermSymbol, Point3.Invalid, Point3.Invalid);
		}

		/// <inheritdoc/>
		public void SetWireTerminalSymbol(R2DWireTerminal wireTermSymbol, Point3 fanCenter, Point3 center) {
			// Any existing symbol is removed and disposed first, so passing null just removes it.
			RemoveWireTerminalSymbol();
			if (wireTermSymbol == null)
				return;

			Add(wireTermSymbol);
			if (fanCenter.IsValid() && center.IsValid())
				TransformWireTerminalSymbol(fanCenter, center);
			else
				TransformWireTerminalSymbol();
		}

		/// <inheritdoc/>
		public void RemoveWireTerminalSymbol() {
			var symbol = GetWireTerminalSymbol();
			if (symbol != null) {
				Remove((IRenderable)symbol);
				symbol.Dispose();
			}
		}

		protected void TransformWireTerminalSymbol() {
			TransformWireTerminalSymbol(_fanCenter, _center);
		}

		protected void TransformWireTerminalSymbol(Point3 fanCenter, Point3 center) {
			R2DWireTerminal wtSymbol = GetWireTerminalSymbol();
			if (wtSymbol == null)
				return;

			var vector = new Vector3(fanCenter, center);
			// The symbol sits at WtSymbolRatio times the fan length from the fan centre along the
			// fan line.
			Point3 pos = Math2D.GetRelativePoint(fanCenter, vector, vector.Length * WtSymbolRatio);
			float min = vector.ToVector2().GetMinimalAngleTo(Vector2.UnitX);
			float angle = (min < 0) ? -1 * min : (2 * (float)Math.PI - min);
			// The symbol's own InitialRotation is subtracted, and the result is turned by half a
			// turn.
			angle = (float)Math.PI - wtSymbol.InitialRotation + angle;
			var m = Matrix4.FromTranslation((Vector3)pos) * Matrix4.FromRotation(new Vector3(0f, 0f, angle));
			wtSymbol.Transform = new Matrix4Transform(m);
			wtSymbol.TranslateBy(new Vector3((Point3)wtSymbol.Transform.Translation, pos));
		}

		protected R2DWireTerminal GetWireTerminalSymbol() {
			// Searches for any R2DRootSymbol and casts it, so a root symbol of another type yields
			// null.
			return this.ChildrenFlat<IRenderable>().FirstOrDefault(child => child is R2DRootSymbol) as R2DWireTerminal;
		}

		/// <summary>
		/// If the relartive point is invalid we need to estimate it, to have the same distance as is
		/// <para>Distance is from fanCenter, and we only need x value of point</para>
		/// </summary>
		protected void EnsureWtSymbolRatio() {
			if (_wtSymbolRatio.IsValid()) 
				return;

			if (_noteRatio.IsValid() && _fanCenter.IsValid() && _center.IsValid()) {
				float fcLength = new Vector2(_fanCenter, _center).Length; // length from our center to is fan center

				// Example: note ratio 1.4 and fan length 10 give 4 beyond the centre, a radius of
				// 8, and a ratio of (8 + 10)/10 = 1.8.
				float lengthFcCenterOfSymbol = _noteRatio * fcLength - fcLength; // symbol starts at symbol.center - radius.
				float symbolRadius = 2 * lengthFcCenterOfSymbol;
				_wtSymbolRatio = (symbolRadius + fcLength) / fcLength;
				return;
			}
			// Used when the note ratio or either point is invalid, e.g. while the note ratio is
			// still NaN.
			_wtSymbolRatio = 1.5f;
		}
	}
}
