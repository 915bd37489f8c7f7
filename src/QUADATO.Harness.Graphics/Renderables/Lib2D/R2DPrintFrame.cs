/*
 * Builds a print-page frame. Page size × scale, minus the margins, gives the printable area; in
 * multipage mode that area is repeated over columns × rows. Every setter runs UpdateInternal,
 * which recomputes the corner points and pushes them into three owned children: a page-border
 * rectangle, a margin rectangle and an inner grid marking the page seams. Create adds the name as
 * a title and a single translating grip. GetCamera produces a view centered on one page's
 * printable area.
 */
using System;
using System.Drawing;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Structures;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	[Serializable]
	[SerializedClass("r2_printframe")]
	public class R2DPrintFrame : BaseTransform2DVHSyncRenderable
	{
		private SizeF _size;

		private MarginsF _margin;

		private float _scale;

		private bool _showMultipage;

		private int _multipageRows;

		private int _multipageColumns;

		/// <summary>
		/// The three children exist only when the named constructor made them, or after
		/// AfterFullLoad recovers them. Until then UpdateInternal skips them.
		/// </summary>
		private R2DRectangle _rectPageBorder;

		private R2DRectangle _rectMargin;

		private R2DInnerGrid _innerGrid;

		private float _innerWidth;

		private float _innerHeight;

		private float _outerWidth;

		private float _outerHeight;

		/// <summary>
		/// Corners of one page outline, counter-clockwise from bottom-left.
		/// </summary>
		private Point3 _p0;

		private Point3 _p1;

		private Point3 _p2;

		private Point3 _p3;

		/// <summary>
		/// Corners of the whole printable area, counter-clockwise, starting at the left/bottom
		/// margin.
		/// </summary>
		private Point3 _pm0;

		private Point3 _pm1;

		private Point3 _pm2;

		private Point3 _pm3;

		public float InnerWidth => _innerWidth;

		public float InnerHeight => _innerHeight;

		public R2DPrintFrame()
		{
			_ContentType = GRAPH_TYPE.ALL;
			Color = FlexColor.Gray25;
		}

		public R2DPrintFrame(string name)
			: this()
		{
			_rectPageBorder = new R2DRectangle();
			_rectMargin = new R2DRectangle();
			_innerGrid = new R2DInnerGrid();
			_rectPageBorder.Register();
			_rectMargin.Register();
			_innerGrid.Register();
			_rectPageBorder.Width = 0.00025f;
			_rectPageBorder.Color = FlexColor.Gray25;
			_rectPageBorder.TransferSelection = true;
			_rectMargin.Width = 0.00025f;
			_rectMargin.Color = FlexColor.Gray25;
			_rectMargin.TransferSelection = true;
			_innerGrid.Color = FlexColor.Gray25;
			_innerGrid.TransferSelection = true;
			// The order of these Add calls fixes the child indexes 0, 1 and 2 that AfterFullLoad
			// reads back.
			Add(_rectPageBorder);
			Add(_rectMargin);
			Add(_innerGrid);
		}

		public void MakeGripPointsUpToDate()
		{
			_TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
		}

		public override void AfterFullLoad()
		{
			base.AfterFullLoad();
			if (_children.Any())
			{
				// Children are matched by position, so this depends on the Add order in the named
				// constructor.
				_rectPageBorder = _children[0] as R2DRectangle;
				_rectMargin = _children[1] as R2DRectangle;
				_innerGrid = _children[2] as R2DInnerGrid;
			}
		}

		public void SetMargin(float all)
		{
			SetMargin(all, all, all, all);
		}

		public void SetMargin(float left, float right, float top, float bottom)
		{
			_margin.Left = left;
			_margin.Right = right;
			_margin.Top = top;
			_margin.Bottom = bottom;
			UpdateInternal();
		}

		public void SetSize(float width, float height)
		{
			_size.Width = width;
			_size.Height = height;
			UpdateInternal();
		}

		public void SetScale(float scale)
		{
			_scale = scale;
			UpdateInternal();
		}

		/// <summary>
		/// After the geometry changes, grips that are currently shown (their group has a parent)
		/// are shown again so they match the new frame.
		/// </summary>
		public void SetMultipage(bool show)
		{
			_showMultipage = show;
			UpdateInternal();
			if (_GripPoints != null && _GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
			{
				ShowGripPoints(_GripPoints.GripGroup.Parent);
			}
		}

		public void SetMultipage(int columns, int rows)
		{
			_multipageColumns = columns;
			_multipageRows = rows;
			UpdateInternal();
			if (_GripPoints != null && _GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
			{
				ShowGripPoints(_GripPoints.GripGroup.Parent);
			}
		}

		/// <summary>
		/// Example: size 0.21 × 0.297, scale 1, margins 0.01, multipage 2 × 2. One printable page
		/// is 0.19 × 0.277, so the inner area is 0.38 × 0.554 and the outer area is 0.40 × 0.574.
		/// The page outline starts at y = 0.554 − 0.277 = 0.277, so it marks the top-left page.
		/// With multipage off it starts at 0 and covers the whole frame.
		/// </summary>
		private void UpdateInternal()
		{
			float num = _size.Width * _scale;
			float num2 = _size.Height * _scale;
			float num3 = num - _margin.Left - _margin.Right;
			float num4 = num2 - _margin.Top - _margin.Bottom;
			if (_showMultipage)
			{
				_innerWidth = num3 * (float)_multipageColumns;
				_innerHeight = num4 * (float)_multipageRows;
			}
			else
			{
				_innerWidth = num3;
				_innerHeight = num4;
			}
			_outerWidth = _innerWidth + _margin.Left + _margin.Right;
			_outerHeight = _innerHeight + _margin.Top + _margin.Bottom;
			_p0 = new Point3(0f, _innerHeight - num4, 0f);
			_p1 = new Point3(_p0.X + num, _p0.Y, 0f);
			_p2 = new Point3(_p0.X + num, _p0.Y + num2, 0f);
			_p3 = new Point3(_p0.X, _p0.Y + num2, 0f);
			_pm0 = new Point3(_margin.Left, _margin.Bottom, 0f);
			_pm1 = new Point3(_pm0.X + _innerWidth, _pm0.Y, 0f);
			_pm2 = new Point3(_pm0.X + _innerWidth, _pm0.Y + _innerHeight, 0f);
			_pm3 = new Point3(_pm0.X, _pm0.Y + _innerHeight, 0f);
			if (_rectMargin != null)
			{
				_rectMargin.BeginEdit();
				_rectMargin.ApexPoint1 = _pm0;
				_rectMargin.ApexPoint2 = _pm1;
				_rectMargin.ApexPoint3 = _pm2;
				_rectMargin.ApexPoint4 = _pm3;
				_rectMargin.EndEdit();
			}
			if (_rectPageBorder != null)
			{
				_rectPageBorder.BeginEdit();
				_rectPageBorder.ApexPoint1 = _p0;
				_rectPageBorder.ApexPoint2 = _p1;
				_rectPageBorder.ApexPoint3 = _p2;
				_rectPageBorder.ApexPoint4 = _p3;
				_rectPageBorder.EndEdit();
			}
			if (_innerGrid != null)
			{
				_innerGrid.BeginEdit();
				// Enabled must be set before the counts. While the grid is disabled, its Create
				// resets the counts to 1.
				_innerGrid.SetEnabled(_showMultipage);
				_innerGrid.SetSize(_innerWidth, _innerHeight);
				_innerGrid.SetColumnsRows(_multipageColumns, _multipageRows);
				_innerGrid.Offset = new Vector3(_margin.Left, _margin.Bottom, 0f);
				_innerGrid.Pattern = LPattern.CENTER;
				_innerGrid.EndEdit();
			}
		}

		protected override void Create()
		{
			base.Create();
			// The title is centered horizontally and sits 0.001 above the top edge of the outer
			// area.
			GraphicsLibrary.Instance.InsertText(new Point3(_outerWidth / 2f, _outerHeight + 0.001f, 0f), Name, FlexFont.Default, requestCenterText: true, textFixSize: true);
			UpdateGripPoints();
		}

		protected override void UpdateParameters()
		{
			base.UpdateParameters();
			GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.TEXT, FlexColor.Gray25);
		}

		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			_KeyPoints.Add(Point3.Zero);
		}

		protected override void CreateGripPoints()
		{
			base.CreateGripPoints();
			_GripPoints.Add(Point3.Zero, Grip2DOption.Translating);
			UpdateGripPoints();
		}

		/// <summary>
		/// Only the translating grip at the local origin has an effect: the frame's translation
		/// moves to the dragged location.
		/// </summary>
		public override void ModifyPoint(R2DGripPoint gripPoint, Point3 location)
		{
			if (gripPoint.Options == Grip2DOption.Translating)
			{
				Translation = (Vector3)location;
			}
		}

		/// <summary>
		/// Pages are numbered row-major: row = idx / columns, column = idx % columns. Row 0 is at
		/// the lowest y. Example with 2 × 2 pages: idx 3 gives row 1, column 1. The camera is one
		/// page's printable size and centered at translation + (w, h) + (w/2, h/2) + (left, bottom
		/// margin). It looks down from z = 10 to z = 0 with +Y up.
		/// </summary>
		public CameraBase GetCamera(int idx)
		{
			if (idx > _multipageRows * _multipageColumns - 1 || idx < 0)
			{
				throw new ArgumentOutOfRangeException("Print frame index");
			}
			int num = idx / _multipageColumns;
			int num2 = idx % _multipageColumns;
			CameraBase cameraBase = new CameraBase();
			Vector3 translation = Transform.Translation;
			cameraBase.Width = _innerWidth / (float)_multipageColumns;
			cameraBase.Height = _innerHeight / (float)_multipageRows;
			cameraBase.Position = (cameraBase.Target = (Point3)(translation + new Vector3(cameraBase.Width * (float)num2, cameraBase.Height * (float)num, 0f) + new Vector3(cameraBase.Width, cameraBase.Height, 0f) * 0.5f + new Vector3(_margin.Left, _margin.Bottom, 0f)));
			cameraBase.Position.Z = 10f;
			cameraBase.Target.Z = 0f;
			cameraBase.Up = new Vector3(0f, 1f, 0f);
			return cameraBase;
		}

		public override void FlipPoints(FlipMethod flip, Point3 center)
		{
		}

		/// <summary>
		/// Example: 50 gives "1:50".
		/// </summary>
		public static string CreateScaleText(float scale)
		{
			return $"1:{scale}";
		}

		/// <summary>
		/// Example: page 3 of a 2 × 2 layout gives "3/4".
		/// </summary>
		public static string CreatePageNumberText(int pageNr, int rows, int columns)
		{
			return $"{pageNr}/{rows * columns}";
		}

		/// <summary>
		/// One-based, row-major: row 1, column 0 with 2 columns gives 3.
		/// </summary>
		public static int GetPageNumber(int row, int column, int columns)
		{
			return row * columns + column + 1;
		}
	}
}
