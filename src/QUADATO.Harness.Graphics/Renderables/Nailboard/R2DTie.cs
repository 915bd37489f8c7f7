/*
 * Draws a control point that can switch into a "tie view" with its own size and color, kept next
 * to the ordinary control-point size and color. R2DBaseTie stores both pairs. Its Color and Size
 * properties read and write whichever pair the current TieView flag selects. R2DTie and R2DFlatTie
 * override CreateGraphics: in tie view they draw a small cross plus two concentric outlines in the
 * tie color, and otherwise they fall back to the base control-point graphics in the normal color.
 * Changing TieView requests a geometry update so the other shape gets drawn.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
	[Serializable]
	public abstract class R2DBaseTie : R2DControlPoint
	{
		[Serialized("col")]
		protected FlexColor _color;
		[Serialized("view")]
		protected bool _tieView;
		[Serialized("tiesize")]
		protected float _tieSize;
		[Serialized("tiecol")]
		protected FlexColor _tieColor;

		public bool TieView
		{
			get { return _tieView; }
			set
			{
				_tieView = value;
				_TryUpdate(RenderableUpdateType.Geometry);
			}
		}

		public override FlexColor Color
		{
			get { return _tieView ? _tieColor : _color; }
			set
			{
				// The base color is always updated, and the value is then kept in the field of the
				// active mode only, so the inactive mode keeps its own color.
				base.Color = value;
				if (_tieView)
					_tieColor = value;
				else
					_color = value;
			}
		}

		public override float Size
		{
			get { return _tieView ? _tieSize : _size; }
			set
			{
				// In tie view only _tieSize changes and the base size is left alone; outside tie
				// view the base setter handles the update.
				if (_tieView)
				{
					_tieSize = value;
					_TryUpdate(RenderableUpdateType.Geometry);
				}
				else
				{
					base.Size = value;
				}
			}
		}

		public R2DBaseTie()
		{
		}

		public R2DBaseTie(Point3 center, float size, bool tieView, float tieSize, FlexColor tieColor, bool register)
			: base(center, size, register)
		{
			// Captures the color the base constructor left in _Color as the normal-mode color.
			_color = _Color;
			_tieView = tieView;
			_tieSize = tieSize;
			_tieColor = tieColor;
		}
	}

	[Serializable]
	[SerializedClass("r2_tie")]
	public class R2DTie : R2DBaseTie
	{
		public R2DTie()
		{
		}

		public R2DTie(Point3 center, float size, bool tieView, float tieSize, FlexColor tieColor, bool register)
			: base(center, size, tieView, tieSize, tieColor, register)
		{
		}

		protected override void CreateGraphics()
		{
			if (_tieView)
			{
				// _Color is reassigned before drawing so the graphics take the color of the active
				// mode.
				_Color = _tieColor;
				// Cross arms reach 0.1 times the tie size each way, for example -1 to +1 for a tie
				// size of 10.
				GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_tieSize * 0.1f, 0, 0),
					_center + new Vector3(_tieSize * 0.1f, 0, 0));
				GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_tieSize * 0.1f, 0),
					_center + new Vector3(0, _tieSize * 0.1f, 0));
				// Two elliptical arcs share the center, with axis points at 0.8 and 1.0 times the
				// tie size.
				GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_tieSize * 0.8f, 0, 0), _center + new Vector3(0, _tieSize * 0.8f, 0), 0, 1);
				GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_tieSize, 0, 0), _center + new Vector3(0, _tieSize, 0), 0, 1);
			}
			else
			{
				_Color = _color;
				base.CreateGraphics();
			}
		}
	}

	[Serializable]
	[SerializedClass("r2_ftie")]
	public class R2DFlatTie : R2DBaseTie
	{
		public R2DFlatTie()
		{
		}

		public R2DFlatTie(Point3 center, float size, bool tieView, float tieSize, FlexColor tieColor, bool register)
			: base(center, size, tieView, tieSize, tieColor, register)
		{
		}

		protected override void CreateGraphics()
		{
			if (_tieView)
			{
				_Color = _tieColor;
				GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_tieSize * 0.1f, 0, 0),
					_center + new Vector3(_tieSize * 0.1f, 0, 0));
				GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_tieSize * 0.1f, 0),
					_center + new Vector3(0, _tieSize * 0.1f, 0));
				// Squares are given by half-width h, for example 10 and 8 for a tie size of 10;
				// each polyline repeats its first corner at the end to close the outline.
				float h = _tieSize;
				Point3[] points = new Point3[]
				{
					_center + new Vector3(h, h, 0),
					_center + new Vector3(h, -h, 0),
					_center + new Vector3(-h, -h, 0),
					_center + new Vector3(-h, h, 0),
					_center + new Vector3(h, h, 0)
				};
				h = _tieSize * 0.8f;
				Point3[] points2 = new Point3[]
				{
					_center + new Vector3(h, h, 0),
					_center + new Vector3(h, -h, 0),
					_center + new Vector3(-h, -h, 0),
					_center + new Vector3(-h, h, 0),
					_center + new Vector3(h, h, 0)
				};
				GraphicsLibrary.Instance.InsertPolyline(points2);
				GraphicsLibrary.Instance.InsertPolyline(points);
			}
			else
			{
				_Color = _color;
				base.CreateGraphics();
			}
		}
	}
}
