/*
 * Draws a rectangular raster of _countX by _countY cells spanning _size from _offset, with
 * optional border lines and optional text labels in every cell. Each property setter stores its
 * value and calls _TryUpdate(Geometry) so the raster is rebuilt. Create first draws the lines
 * parallel to Y, then the lines parallel to X, then collects one label string and one position per
 * cell and hands them to TransformText. LabelDescriptor turns a cell's column and row indices into
 * its label text, using letters, numbers or both.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Raster
    /// </summary>
    [SerializedClass("r2_rastr")]
    [Serializable]
    public class R2DRaster : BaseTransform2DTextRenderable
    {
        /// <summary>
        /// Pocatek obvodoveho rameru.
        /// </summary>
        [Serialized("offset")]
        Vector3 _offset;
        /// <summary>
        /// Velikost komplet rasteru.
        /// </summary>
        [Serialized("size")]
        Vector3 _size;
        /// <summary>
        /// Zda se ma vykreslit i obvod.
        /// </summary>
        [Serialized("bordr")]
        bool _showBorder;
        /// <summary>
        /// Celkovy pocet policek
        /// </summary>
        [Serialized("cx")]
        int _countX;
        [Serialized("cy")]
        int _countY;
        /// <summary>
        /// Zda se ma vykreslit popisky.
        /// </summary>
        [Serialized("label")]
        bool _showLabel;
        /// <summary>
        /// Font popisku.
        /// </summary>
        [Serialized("lfont")]
        FlexFont _labelFont;
        /// <summary>
        /// Vertikalni zarovnani popisku.
        /// </summary>
        [Serialized("lali")]
        FlexLocation _labelLocation;
        /// <summary>
        /// Typ popisku.
        /// </summary>
        [Serialized("ltype")]
        LabelDescriptor _labelType;

        // ACCESORS -----------
        /// <summary>
        /// Pocatek obvodoveho rameru.
        /// </summary>
        public Vector3 Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Velikost komplet rasteru.
        /// </summary>
        public Vector3 Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Celkovy pocet policek
        /// </summary>
        public int CountX
        {
            get
            {
                return _countX;
            }
            set
            {
                _countX = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public int CountY
        {
            get
            {
                return _countY;
            }
            set
            {
                _countY = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Zda se ma vykreslit i obvod.
        /// </summary>
        public bool ShowBorder
        {
            get
            {
                return _showBorder;
            }
            set
            {
                _showBorder = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Zda se ma vykreslit popisky.
        /// </summary>
        public bool ShowLabel
        {
            get
            {
                return _showLabel;
            }
            set
            {
                _showLabel = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Typ popisku.
        /// </summary>
        public LabelDescriptor LabelType
        {
            get
            {
                return _labelType;
            }
            set
            {
                _labelType = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Zarovnani popisku.
        /// </summary>
        public FlexLocation LabelLocation
        {
            get
            {
                return _labelLocation;
            }
            set
            {
                _labelLocation = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Font popisku.
        /// </summary>
        public FlexFont LabelFont
        {
            get
            {
                return _labelFont;
            }
            set
            {
                _labelFont = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        // CONSTRUCTORS ------------
        /// <summary>
        /// Konstruktor
        /// </summary>
        public R2DRaster() : base()
        {
            _trot = 0;
            // The content type flags both lines and text, because Create can emit grid lines and
            // cell labels.
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="register">Registrovat v CUoWRepository</param>
        public R2DRaster(Point3 offset,
                         Vector3 size,
                         int countX,
                         int countY,
                         bool showBorder,
                         bool showLabel,
                         FlexFont labelFont,
                         LabelDescriptor labelType,
                         bool register) : base()
        {
            _trot = 0;
            // The offset point is stored as a vector; Create adds cell steps to it and casts the
            // results back to points.
            _offset = (Vector3)offset;
            _size = size;
            _countX = countX;
            _countY = countY;
            _showBorder = showBorder;
            _showLabel = showLabel;
            _labelFont = labelFont;
            _labelType = labelType;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            // Registration happens only on request, and only after every field above is set.
            if (register)
            {
                Register();
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public R2DRaster(Point3 offset,
                         Vector3 size,
                         int countX,
                         int countY,
                         bool showBorder,
                         bool showLabel,
                         FlexFont labelFont,
                         LabelDescriptor labelType,
                         float Width,
                         LPattern Pattern,
                         FlexColor Color,
                         bool register) : this(offset, size, countX, countY, showBorder, showLabel, labelFont, labelType, register)
        {
            // Line style is applied after the chained constructor, which may already have called
            // Register when register is true.
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }

        /// <summary>
        /// Vykresli grafiku.
        /// </summary>
        protected override void Create()
        {
            // Nothing is drawn when size or offset is invalid or either count is zero or negative.
            // This also keeps the divisions by _countX and _countY below from dividing by zero.
            if (_size.IsValid() && _offset.IsValid() && _countX > 0 && _countY > 0)
            {
                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.SOLID_CAP, LCap.SOLID_CAP);

                base.Create();

                // offs is the offset moved up by the full height, so each line parallel to Y runs
                // from offset + i·xOffs to the same X at the top edge. xOffs is one cell width:
                // for size.X 100 and countX 4, that is 25.
                var offs = _offset + new Vector3(0, _size.Y, 0);
                var xOffs = _size.X/_countX*new Vector3(1, 0, 0);
                // With a border, i runs from 0 to countX, giving countX + 1 lines including both
                // outer edges. Without one, i runs from 1 to countX − 1, giving only the inner
                // lines: for countX 4, that is 5 lines versus 3.
                for (var i = _showBorder ? 0 : 1; i <= (_showBorder ? _countX : _countX - 1); ++i)
                {
                    GraphicsLibrary.Instance.InsertLine((Point3)(_offset + i * xOffs), (Point3)(offs + i * xOffs));
                }
                var yOffs = _size.Y/_countY*new Vector3(0, 1, 0);
                // offs is reset to the offset moved right by the full width, so each line parallel
                // to X spans the whole raster at height i·yOffs. The loop bounds follow the same
                // border rule as above.
                offs = _offset + new Vector3(_size.X, 0, 0);
                for (var i = _showBorder ? 0 : 1; i <= (_showBorder ? _countY : _countY - 1); ++i)
                {
                    GraphicsLibrary.Instance.InsertLine((Point3)(_offset + i * yOffs), (Point3)(offs + i * yOffs));
                }

                if(_showLabel)
                {
                    var labels = new List<string>();
                    var locations = new List<Point3>();
                    // Cells are visited column by column (i outer, j inner), so labels and
                    // locations stay in the same order and TransformText can pair them by index.
                    for(var i = 0; i < _countX; i++)
                    {
                        for(var j = 0; j < _countY; j++)
                        {
                            labels.Add(_labelType.GetDescription(_countX, _countY, i, j));
                            // The text position comes from the cell's two opposite corners: (i, j)
                            // steps from the offset, and one cell further in both X and Y.
                            locations.Add(_labelLocation.GetTextPosition((Point3)(_offset + i*xOffs + j*yOffs),
                                                                 (Point3)(_offset + (i + 1)*xOffs + (j + 1)*yOffs), true));
                            GraphicsLibrary.Instance.SetTextAlignment(
                                _labelLocation.HLocation, _labelLocation.VLocation);
                        }
                    }
                    TransformText(labels, locations, _labelFont, _labelLocation.HLocation, _labelLocation.VLocation, false);
                }

                // The construction frame is a translation to the raster's offset corner.
                Construction.Init(Matrix4.FromTranslation(_offset));
            }
        }

        /// <summary>
        /// Presne zakaze udalosti ja se budou generovat. Muze se prepsat ve
        /// tride potomka pokud je potreba neco zakazat.
        /// </summary>
        protected override void SetDisabledActions()
        {
            // Rotation, scaling, grouping and both flips are disabled, and FlipPoints below does
            // nothing, in keeping with that.
            _disabledActions = RenderableActionType.Rotate |
                RenderableActionType.Scale |
                RenderableActionType.Group |
                RenderableActionType.FlipVertical |
                RenderableActionType.FlipHorizontal;
        }
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {

        }
    }

    /// <summary>
    /// Popisky bunek.
    /// </summary>
    [Serializable]
    [SerializedClass("labeldescriptor")]
    public class LabelDescriptor
    {
        /// <summary>
        /// Typ popisku.
        /// </summary>
        [Serialized("ltype")]
        public LABEL_TYPE LabelType;

        public LabelDescriptor() : base() { }

        public LabelDescriptor(LABEL_TYPE type) : base()
        {
            LabelType = type;
        }

        /// <summary>
        /// Typy popisku.
        /// </summary>
        public enum LABEL_TYPE
        {
            /// <summary>
            /// Letters and Numbers count cells row by row. BasicGrid and Chessboard join a column
            /// letter with a row number. The Reverse variants swap the roles of X and Y (see
            /// GetDescription).
            /// </summary>
            Letters = 0,
            Numbers = 1,
            BasicGrid = 2,
            Chessboard = 3,
            LettersReverse = 4,
            NumbersReverse = 5,
            BasicGridReverse = 6,
            ChessboardReverse = 7
        }

        /// <summary>
        /// Vrati popisek pro pismenkovy format.
        /// </summary>
        /// <param name="order">Poradi pismenka.</param>
        private string GetLetterCode(int order)
        {
            // This is a base-26 letter code with no zero digit: 1 gives A, 26 gives Z and 27 gives
            // AA. Tracing 28: (27 % 26) gives B and order becomes 1, then A is prepended, giving
            // AB. An order of 0 returns an empty string.
            var result = "";
            while (order != 0)
            {
                result = ((char)((order - 1) % 26 + 65)).ToString() + result;
                order = (order - 1) / 26;
            }
            return result;
        }

        /// <summary>
        /// Vrati popis podle type.
        /// </summary>
        /// <param name="dimX">Sirka matice.</param>
        /// <param name="dimY">Delka matice.</param>
        /// <param name="indexX">Index na ose X.</param>
        /// <param name="indexY">Index na ose Y.</param>
        public string GetDescription(int dimX, int dimY, int indexX, int indexY)
        {
            switch (LabelType)
            {
                case LABEL_TYPE.Letters:
                    // Rows are counted from the highest indexY down, left to right within a row.
                    // With dimX 3 and dimY 2, cell (0,1) is 1, giving A, and cell (2,0) is 6,
                    // giving F.
                    return GetLetterCode((dimY - indexY - 1) * dimX + indexX + 1);
                case LABEL_TYPE.Numbers:
                    return ((dimY - indexY - 1) * dimX + indexX + 1).ToString();
                case LABEL_TYPE.BasicGrid:
                    // The column letter is followed by a row number that counts down from dimY at
                    // indexY 0. With dimY 2, cell (1,0) gives B2.
                    return GetLetterCode(indexX + 1) + (dimY - indexY).ToString();
                case LABEL_TYPE.Chessboard:
                    // The row number counts up from indexY 0, so with dimY 2, cell (1,0) gives B1.
                    return GetLetterCode(indexX + 1) + (indexY + 1).ToString();
                case LABEL_TYPE.LettersReverse:
                    // Cells are counted column by column, each column starting from its highest
                    // indexY. With dimY 2, (0,1) is 1, (0,0) is 2 and (1,1) is 3.
                    return GetLetterCode(indexX * dimY + dimY - indexY);
                case LABEL_TYPE.NumbersReverse:
                    return (indexX * dimY + dimY - indexY).ToString();
                case LABEL_TYPE.BasicGridReverse:
                    // The letter comes from the row, counted from the highest indexY, and the
                    // number from the column. With dimY 2, cell (2,1) gives A3.
                    return GetLetterCode(dimY - indexY) + (indexX + 1).ToString();
                case LABEL_TYPE.ChessboardReverse:
                    // The letter comes from the row counted from indexY 0, and the number from the
                    // column, so cell (2,1) gives B3.
                    return GetLetterCode(indexY + 1) + (indexX + 1).ToString();
                default:
                    // Any value outside the enum gives an empty label.
                    return "";
            }
        }

        public LabelDescriptor Clone()
        {
            return new LabelDescriptor(LabelType);
        }
    }
}
