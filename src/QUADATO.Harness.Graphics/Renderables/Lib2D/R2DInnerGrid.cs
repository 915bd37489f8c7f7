/*
 * Draws a light-blue grid of interior lines that divides a width × height area into columns and
 * rows, and places text inside its cells. The owner sets size, counts and enabled state; each
 * setter asks for a full rebuild. Create then draws the lines in local coordinates from the origin
 * and shifts them by Offset through the construction matrix.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	[Serializable]
	[SerializedClass("r2_innergrid")]
	public class R2DInnerGrid : BaseTransform2DVHSyncRenderable
	{
		private bool _enabled;

		private float _width;

		private float _height;

		private int _columns;

		private int _rows;

		/// <summary>
		/// Shift applied to the whole grid in Create. The owner sets it to the margin corner so the
		/// grid lines up with the printable area.
		/// </summary>
		public Vector3 Offset { get; set; }

		public R2DInnerGrid()
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
		}

		public void SetSize(float width, float height)
		{
			_width = width;
			_height = height;
			_TryUpdate(RenderableUpdateType.All);
		}

		public void SetColumnsRows(int columns, int rows)
		{
			_columns = columns;
			_rows = rows;
			_TryUpdate(RenderableUpdateType.All);
		}

		public void SetEnabled(bool enabled)
		{
			_enabled = enabled;
			_TryUpdate(RenderableUpdateType.All);
		}

		/// <summary>
		/// The cell origin is column × columnWidth and row × rowHeight, plus the offset inside the
		/// cell. For example, columnWidth 0.1, colNr 2 and a centered location give x = 0.2 + 0.05
		/// = 0.25.
		/// </summary>
		private Point3 CalculateTextPosition(string text, FlexLocation location, FlexFont font, int rowNr, int colNr, float columnWidth, float rowHeight)
		{
			Vector3 textSize = TextUtils.GetTextSize(text, font.GetFont());
			GetTextPosition(location, columnWidth, rowHeight, textSize, out var posX, out var posY);
			return new Point3((float)colNr * columnWidth + posX, (float)rowNr * rowHeight + posY, 0f);
		}

		/// <summary>
		/// Cell sizes come from the current counts. After a Create while disabled, these are 1 × 1,
		/// so the cell is the whole area.
		/// </summary>
		public Point3 CalculateTextPosition(string text, FlexLocation location, FlexFont font, int rowNr, int colNr)
		{
			var (columnWidth, rowHeight) = CalculateColumnWidthHeight();
			return CalculateTextPosition(text, location, font, rowNr, colNr, columnWidth, rowHeight);
		}

		private (float columnWidth, float rowHeight) CalculateColumnWidthHeight()
		{
			return (columnWidth: _width / (float)_columns, rowHeight: _height / (float)_rows);
		}

		/// <summary>
		/// When the grid is disabled, this overwrites the stored counts with 1. They hold only
		/// until the owner calls SetColumnsRows again.
		/// </summary>
		protected override void Create()
		{
			base.Create();
			if (!_enabled)
			{
				_columns = (_rows = 1);
			}
			var (width, height) = CalculateColumnWidthHeight();
			GraphicsLibrary.Instance.SetLinePattern(Pattern, LCap.LCAP_NONE, LCap.LCAP_NONE);
			if (_enabled)
			{
				GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.ALL, FlexColor.LightBlue);
				// Only interior boundaries are drawn, from index 1 to count − 1. Width 0.3 with 3
				// columns gives lines at x = 0.1 and 0.2; the outer edges are left to other
				// shapes.
				for (int i = 1; i < _columns; i++)
				{
					float num = (float)i * width;
					GraphicsLibrary.Instance.InsertLine(new Point3(num, 0f, 0f), new Point3(num, _height, 0f));
				}
				for (int j = 1; j < _rows; j++)
				{
					float num2 = (float)j * height;
					GraphicsLibrary.Instance.InsertLine(new Point3(0f, num2, 0f), new Point3(_width, num2, 0f));
				}
			}
			Construction.Matrix = Matrix4.FromTranslation(Offset);
		}

		/// <summary>
		/// Computes the text offset inside one cell, per axis. Center uses half the cell size.
		/// Right and Bottom subtract the text size from the cell size. Left and Top use the text
		/// size itself. A location outside these cases leaves the offset at 0.
		/// </summary>
		private void GetTextPosition(FlexLocation location, float columnWidth, float rowHeight, Vector3 textSize, out float posX, out float posY)
		{
			posY = (posX = 0f);
			switch (location.HLocation)
			{
			case TxtHLocation.Left:
				posX = textSize.X;
				break;
			case TxtHLocation.Center:
				posX = columnWidth * 0.5f;
				break;
			case TxtHLocation.Right:
				posX = columnWidth - textSize.X;
				break;
			}
			switch (location.VLocation)
			{
			case TxtVLocation.Top:
				posY = textSize.Y;
				break;
			case TxtVLocation.Center:
				posY = rowHeight * 0.5f;
				break;
			case TxtVLocation.Bottom:
				posY = rowHeight - textSize.Y;
				break;
			}
		}

		/// <summary>
		/// Empty override, so flipping has no effect on the grid.
		/// </summary>
		public override void FlipPoints(FlipMethod flip, Point3 center)
		{
		}
	}
}
