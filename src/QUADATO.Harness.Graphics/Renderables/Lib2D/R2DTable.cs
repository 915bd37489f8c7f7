/*
 * Draws a 2D table as a parent renderable that owns six child renderables: border lines, inner
 * grid lines, header text, body cell text, caption and note. The parent holds the cell text in a
 * string grid indexed [column, row], an optional grid of per-row data objects, two corner points
 * and a list of cumulative column edges. Whenever a child needs these values, the parent builds a
 * fresh TableConfiguration from its fields. Grip drags, property edits and refresh calls change
 * the parent's fields, then push corners, widths or configuration into the children through
 * setters that request geometry updates. The grids are flattened into lists with their dimensions
 * before serialization and rebuilt afterwards, and the non-serialized child fields are found again
 * among Children once the object is established.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Core.Props.Collections;


namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// The child fields and both grids are NonSerialized. AfterDeserialize rebuilds the grids from
    /// the flattened lists, and AfterEstablished finds the children again by type among Children.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_table")]
    public class R2DTable : R2DRoot
    {
        #region Members

        /// <summary>
        /// Fraction of a column span or row height kept between the text anchor and the near edge
        /// for LEFT/RIGHT or TOP/BOTTOM placement; MIDDLE uses 0.5 instead. With 0.08, a
        /// RIGHT-aligned anchor sits at 92% of its column's span.
        /// </summary>
        private const float TEXT_PADDING = 0.08f;
        /// <summary>
        /// Default caption offset above the top edge. The constructors give the note the same
        /// magnitude negated, which places it below the bottom edge.
        /// </summary>
        private const float CAPTION_DISTANCE = 0.005f;
        /// <summary>
        /// Slack factor for fitted sizes: measured text widths and the computed total row height
        /// are multiplied by it, so 1.1 adds 10%. Create divides by it when auto-sizing fonts, so
        /// the font matches a row height that was padded this way.
        /// </summary>
        private const float FIT_PADDING = 1.1f;
        protected const float CUSTOM_COL_WIDTH = 0.08f;

        [NonSerialized]
        private R2DTableBorder _tbborder;
        [NonSerialized]
        private R2DTableInnerLines _tbinner;
        [NonSerialized]
        private R2DTableHeader _tbheader;
        [NonSerialized]
        private R2DTableInnerText _tbcontent;
        [NonSerialized]
        private R2DTableCaption _tbcaption;
        [NonSerialized]
        private R2DTableNote _tbnote;

        /// <summary>
        /// Cell text indexed [column, row]. Row 0 is the header slot, or the last row when
        /// HeaderOnBtm is set; ColumnsCount and RowsCount read its two dimensions.
        /// </summary>
        [NonSerialized]
        protected string[,] _table;
        /// <summary>
        /// Optional data indexed [dataRow, item], row-major, unlike _table. The body-text child
        /// hands each data row to GetCustomContentRenderable. DisposeOldPatternData disposes its
        /// disposable items before it is replaced.
        /// </summary>
        [NonSerialized]
        protected object[,] _tableData;

        /// <summary>
        /// Flattened copy of _table, written column after column by BeforeSerialize with null cells
        /// stored as empty strings, and read back in the same order by AfterDeserialize.
        /// </summary>
        [SerializedAttribute("table")]
        protected List<string> _strings;
        [SerializedAttribute("tabledata")]
        protected List<object> _stringsData; 
        /// <summary>
        /// Holds the first dimension of _table (columns), and _rows holds the second; together they
        /// give the shape AfterDeserialize allocates before refilling it from _strings.
        /// </summary>
        [SerializedAttribute("rowsnr")]
        protected int _cols;
        [SerializedAttribute("colsnr")]
        protected int _rows;
        /// <summary>
        /// Shape of _tableData: _colsData is its second dimension and _rowsData its first, matching
        /// the [row, item] layout used when the data grid is rebuilt.
        /// </summary>
        [SerializedAttribute("rowsdata")]
        protected int _colsData;
        [SerializedAttribute("colsdata")]
        protected int _rowsData;

        [SerializedAttribute("caption")]
        protected string _tcaption;
        [SerializedAttribute("note")]
        protected string _tnote;

        /// <summary>
        /// Caption offset from the top edge in local units, divided by scale when set from a grip.
        /// HeaderPositionModification clamps it to zero or above.
        /// </summary>
        [SerializedAttribute("capdist")]
        protected float _tcaptionDist;
        /// <summary>
        /// Note offset from the bottom edge in local units. NotePositionModification clamps it to
        /// zero or below, so the note stays at or under the bottom edge.
        /// </summary>
        [SerializedAttribute("notedist")]
        protected float _tnoteDist;

        /// <summary>
        /// Top-left corner in local space, mapped to world space with _pTransform.Matrix. The grip
        /// handlers fold any non-zero value into Position, reset this to zero and rescale
        /// _rbposition to match.
        /// </summary>
        [SerializedAttribute("ltpos")]
        protected Point3 _ltposition;
        /// <summary>
        /// Bottom-right corner in local space. The fitting code places it below the top, so row
        /// steps computed as (bottom Y − top Y) / rows are negative.
        /// </summary>
        [SerializedAttribute("rtpos")]
        protected Point3 _rbposition;

        /// <summary>
        /// Cached uniform scale factor. Zero means unset, and CurrentScale then fills it from
        /// Scale_VH; the Scale_VH and ScaleAroundCenter setters overwrite it.
        /// </summary>
        [SerializedAttribute("currscale")]
        protected float _scale;

        [SerializedAttribute("tsett")]
        protected TableSettings _tsettings;

        /// <summary>
        /// Cumulative column edges as fractions of the table width: entry c is the right edge of
        /// column c. For three equal columns it would hold about 0.333, 0.667 and 1.0. The children
        /// receive array copies through ColumnWidths.
        /// </summary>
        [SerializedAttribute("colw")]
        protected List<float> _colWidths;

        /// <summary>
        /// Unit list used by TableTopPosition_VH when converting the corner to and from
        /// ValueHolderList; _TableBottomPosition_U does the same for the bottom corner.
        /// </summary>
        [SerializedAttribute("ttposu")]
        protected BaseTransform2DVHSyncRenderable.Unit2List _TableTopPosition_U;

        [SerializedAttribute("tbposu")]
        protected BaseTransform2DVHSyncRenderable.Unit2List _TableBottomPosition_U;

        #endregion

        #region UIProperties

        [Editable(
            Name = "pgnTablePosition1", Description = "pgdTablePosition1", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POINT2D_M,
            Options = EditableOptions.PointSelect)]
        [ForceRefresh]
        public ValueHolderList TableTopPosition_VH
        {
            // Shows the corner in world coordinates. The setter goes through ModifyPointUI with
            // the same grip option a drag of the top-left grip uses, so both paths share one
            // handler.
            get { return ToValueHolderList(_pTransform.Matrix * _ltposition, _TableTopPosition_U); }
            set { ModifyPointUI(Grip2DOption.MOVE_POINT_LT_BBOX, FromValueHolderList(value, _TableTopPosition_U)); }
        }

        [Editable(
            Name = "pgnTablePosition2", Description = "pgdTablePosition2", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POINT2D_M,
            Options = EditableOptions.PointSelect)]
        [ForceRefresh]
        public ValueHolderList TableBottomPosition_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _rbposition, _TableBottomPosition_U); }
            set { ModifyPointUI(Grip2DOption.MOVE_POINT_RB_BBOX, FromValueHolderList(value, _TableBottomPosition_U)); }
        }

        /// <summary>
        /// Applying a configuration copies content, data, caption, note and settings into the
        /// fields, resizes the table and swaps header rows if the header side changed. It then
        /// hands the configuration and bottom corner to all six children inside one
        /// BeginEdit/EndEdit block and requests a full update.
        /// </summary>
        [Editable(
            Editor = "QUADATO.Harness.AppCore.PropGrid.PropEditors.TableEditor", 
            Name = "pgnTable", Description = "pgdTable", Category = "pgcAdvanced")]
        [ForceRefresh]
        public TableConfiguration TableConfigurationUI
        {
            get { return GetTableConfig(); }
            set
            {
                // Taken before any field changes, so the old HeaderOnBtm value can still be
                // compared after _tsettings has been replaced.
                TableConfiguration oldSett = GetTableConfig().Clone();
                //Change   
                _table = value.TContent;
                _tableData = value.TContentData;
                _tcaption = value.Caption;
                _tnote = value.Note;
                _tsettings = value.TSettings;
                // Without fitting, the bottom corner comes from the requested real size. With
                // fitting, the width comes from measured text through FitColWidths and the height
                // from GetRealRowHeight, both measured against the content already stored above.
                if (!value.FitTbWidth)
                {
                    // BeforeFit is an empty virtual hook in this class; a derived table can
                    // override it to adjust widths before sizing happens.
                    BeforeFit(value.ColWidths, value.RealTbSize.X);
                    _rbposition = _ltposition + value.RealTbSize;
                    value.CorrectColWidths();
                }
                else
                {
                    BeforeFit(value.ColWidths, value.RealTbSize.X);
                    List<float> rcw = GetRealColWidths();
                    _rbposition.X = _ltposition.X + value.FitColWidths(rcw);
                    // The bottom is placed below the top by the total row height padded by
                    // FIT_PADDING; a row height total of 0.2 puts the bottom 0.22 under the top.
                    _rbposition.Y = _ltposition.Y - GetRealRowHeight(_table) * FIT_PADDING;
                }
                // Copied only after fitting or correction, so it takes the configuration's widths
                // as they stand after FitColWidths or CorrectColWidths ran.
                _colWidths = new List<float>(value.ColWidths);
                //Fix header switch
                if (oldSett.TSettings.HeaderOnBtm != value.TSettings.HeaderOnBtm)
                {
                    // Runs only when the header side changed: the first and last text rows of
                    // every column trade places so the header text follows the header. A column
                    // [H, a, b] becomes [b, a, H].
                    string[] tmpCont = new string[_table.GetLength(0)];
                    for (int i = 0; i < _table.GetLength(0); i++)
                    {
                        tmpCont[i] = _table[i, 0];
                        _table[i, 0] = _table[i, _table.GetLength(1) - 1];
                        _table[i, _table.GetLength(1) - 1] = tmpCont[i];
                    }
                    if (_tableData != null)
                    {
                        // the data rows follow the text rows: the last one moves to the top, or back to the bottom
                        int last = _tableData.GetLength(0) - 1;
                        // The swap runs per data item column over all data rows.
                        for (int i = 0; i < _tableData.GetLength(1); i++)
                        {
                            for (int r = 0; r < last; r++)
                            {
                                // Adjacent swaps move one row through the grid. With HeaderOnBtm
                                // turning on and data rows [d0, d1, d2], the pairs (2,1) then
                                // (1,0) give [d2, d0, d1]. Turning it off uses (0,1) then (1,2)
                                // and restores [d0, d1, d2].
                                int a = value.TSettings.HeaderOnBtm ? last - r : r;
                                int b = value.TSettings.HeaderOnBtm ? a - 1 : a + 1;
                                object tmpData = _tableData[a, i];
                                _tableData[a, i] = _tableData[b, i];
                                _tableData[b, i] = tmpData;
                            }
                        }
                    }
                }

                //Render
                BeginEdit();
                // Children receive the new configuration and bottom corner between BeginEdit and
                // EndEdit, and the full update is requested once afterwards. The top corner is not
                // pushed because this setter only moves the bottom one.
                _tbborder.TableConfig = value;
                _tbinner.TableConfig = value;
                _tbheader.TableConfig = value; 
                _tbcontent.TableConfig = value; 
                _tbcaption.TableConfig = value; 
                _tbnote.TableConfig = value; 
                _tbborder.BottomPosition = _rbposition;
                _tbinner.BottomPosition = _rbposition;
                _tbheader.BottomPosition = _rbposition;
                _tbcontent.BottomPosition = _rbposition;
                _tbcaption.BottomPosition = _rbposition;
                _tbnote.BottomPosition = _rbposition;
                EndEdit();
                _TryUpdate(RenderableUpdateType.All);
                //Fix grips visibility
                if (_GripPoints != null && (_GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null))
                {
                    // After the update the grips are shown again on their current parent group,
                    // and only when a grip group with a parent exists.
                    ShowGripPoints(_GripPoints.GripGroup.Parent);
                }
            }
        }

        /// <summary>
        /// The setter also caches the numeric value in _scale, so CurrentScale and the grip
        /// handlers use the new factor straight away.
        /// </summary>
        [Editable(Name = "pgnScale2", Description = "pgdScale2", Category = "pgcPosition", UnitClass = UNIT_CLASS.PERCENT)]
        [ForceRefresh]
        public override ValueHolder Scale_VH
        {
            get { return base.Scale_VH; }
            set
            {
                base.Scale_VH = value;
                _scale = (float)value.NumVal;
            }
        }

        public override ValueHolder Width_VH
        {
            get { return base.Width_VH; }
            set { base.Width_VH = value; }
        }

        public override LPattern Pattern
        {
            get { return base.Pattern; }
            set { base.Pattern = value; }
        }

        public override FlexColor Color
        {
            get { return base.Color; }
            set { base.Color = value; }
        }

        public override ValueHolder Rotation_VH
        {
            get { return base.Rotation_VH; }
            set { base.Rotation_VH=value; }
        }

        /// <summary>
        /// Caches the X component of the new scale as the table's uniform factor, used by the grip
        /// handlers for their divisions.
        /// </summary>
        public override ScaleAroundCenter ScaleAroundCenter
        {
            set
            {
                base.ScaleAroundCenter = value;
                _scale = value.Scale.X;
            }
        }
        #endregion

        #region Properties
        public string Caption
        {
            get { return _tcaption; }
            set { _tcaption = value; }
        }

        public override Point3List ControlPoints
        {
            get
            {
                // Table state is appended after the base points: index 3 and 4 hold the corners, 5
                // holds the caption and note distances, 6 the header and cell font sizes, 7 the
                // caption and note font sizes, and 8 onward one point per column edge in X.
                Point3List pts = base.ControlPoints;
                //Move
                pts.Add(_ltposition);
                pts.Add(_rbposition);
                pts.Add(new Point3(_tcaptionDist, _tnoteDist, 0));
                pts.Add(new Point3(_tsettings.HeaderText.TextFont.Size, _tsettings.InnerText.TextFont.Size, 0));
                pts.Add(new Point3(_tsettings.CaptionText.TextFont.Size, _tsettings.NoteText.TextFont.Size, 0));
                foreach (float cw in _colWidths)
                    pts.Add(new Point3(cw, 0, 0));
                return pts;
            }
            set
            {
                Point3List pts = value;
                // A list is accepted only when it has the three base points plus five table points
                // plus one per column edge; four columns need 12 points. Null or any other count
                // is ignored. After unpacking, the corners, caption, note and widths are pushed to
                // the children and the grips are updated.
                if (pts != null && pts.Count == 8 + _colWidths.Count)
                {
                    base.ControlPoints = value;
                    _ltposition = pts[3];
                    _rbposition = pts[4];
                    _tcaptionDist = pts[5].X;
                    _tnoteDist = pts[5].Y;
                    _tsettings.HeaderText.TextFont.Size = pts[6].X;
                    _tsettings.InnerText.TextFont.Size = pts[6].Y;
                    _tsettings.CaptionText.TextFont.Size = pts[7].X;
                    _tsettings.NoteText.TextFont.Size = pts[7].Y;
                    for (int i = 0; i < _colWidths.Count; ++i)
                        _colWidths[i] = pts[i + 8].X;
                    UpdateTopPositions();
                    UpdateBottomPositions();
                    UpdateCaption();
                    UpdateNote();
                    UpdateColumnWidths(true);
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        /// <summary>
        /// Uses Min and Max of the world corners so the box is valid whichever corner is higher,
        /// then joins it with the caption and note boxes.
        /// </summary>
        public override Box BoundingBox
        {
            get
            {
                Point3 point1 = TableBottomPosition.Min(TableTopPosition);
                Point3 point2 = TableBottomPosition.Max(TableTopPosition);
                Box captionBox = _tbcaption.BoundingBox;
                Box noteBox = _tbnote.BoundingBox;
                return Box.SumBoxes(new[] { new Box(point1, point2), captionBox, noteBox });
            }
        }

        public float CurrentScale
        {
            get
            {
                // A zero cache is refilled from Scale_VH. If that value is near zero, 1 is used
                // instead, so the grip handlers' divisions by CurrentScale don't receive the zero
                // placeholder.
                if (_scale == 0.0)
                    _scale = Scale_VH.NumVal.IsCloseToZero() ? 1f : (float)Scale_VH.NumVal;
                return _scale;
            }
        }

        /// <summary>
        /// The setter takes a world point, maps it back through the inverse transform, and
        /// refreshes the top corner of every child.
        /// </summary>
        public Point3 TableTopPosition
        {
            get { return _pTransform.Matrix * _ltposition; }
            set
            {
                _ltposition = _pTransform.Matrix.Inverse() * value;
                UpdateTopPositions();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 TableBottomPosition
        {
            get { return _pTransform.Matrix * _rbposition; }
            set
            {
                _rbposition = _pTransform.Matrix.Inverse() * value;
                UpdateBottomPositions();
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Counts come from _table's dimensions: columns from the first and rows from the second,
        /// with the header row included.
        /// </summary>
        public int ColumnsCount
        {
            get { return _table.GetLength(0); }
        }

        public int RowsCount
        {
            get { return _table.GetLength(1); }
        }

        /// <summary>
        /// Measured between world-space corners, so it already includes the transform's scale.
        /// Height does the same vertically.
        /// </summary>
        public override float Width
        {
            get { return Math.Abs(TableTopPosition.X - TableBottomPosition.X); }
        }

        public float Height
        {
            get { return Math.Abs(TableTopPosition.Y - TableBottomPosition.Y); }
        }

        public TableConfiguration TableConfig
        {
            get { return GetTableConfig(); }
        }
        #endregion 

        #region Constructor

        /// <summary>
        /// Leaves the children unset and the grid empty at 0 by 0. AfterEstablished links the
        /// children later from Children.
        /// </summary>
        public R2DTable()
        {
            _childrenZOrder = true;
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            _tsettings = new TableSettings();
            _colWidths = new List<float>();
            _table = new string[0, 0];
        }

        /// <summary>
        /// The caption starts CAPTION_DISTANCE above the top and the note the same distance below
        /// the bottom. Init creates the six children, and Register is called only when register is
        /// true.
        /// </summary>
        public R2DTable(Point3 topPosition, Point3 bottomPosition, string[,] content, string caption, string note, 
            float[] colWidths, bool register)
        {
            _childrenZOrder = true;
            _ltposition = topPosition;
            _rbposition = bottomPosition;
            _table = content;
            _tcaption = caption;
            _tnote = note;
            _tcaptionDist = R2DTable.CAPTION_DISTANCE;
            _tnoteDist = -R2DTable.CAPTION_DISTANCE;
            _tsettings = new TableSettings();
            _colWidths = new List<float>(colWidths);
            _TableTopPosition_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _TableBottomPosition_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            Init();

            if (register)
                Register();
        }

        /// <summary>
        /// Same as the constructor above, except the given settings replace the defaults.
        /// </summary>
        public R2DTable(Point3 topPosition, Point3 bottomPosition, string[,] content, string caption, string note,
            float[] colWidths, TableSettings settings, bool register)
        {
            _childrenZOrder = true;
            _ltposition = topPosition;
            _rbposition = bottomPosition;
            _table = content;
            _tcaption = caption;
            _tnote = note;
            _tcaptionDist = R2DTable.CAPTION_DISTANCE;
            _tnoteDist = -R2DTable.CAPTION_DISTANCE;
            _tsettings = settings;
            _colWidths = new List<float>(colWidths);
            _TableTopPosition_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _TableBottomPosition_U = new BaseTransform2DVHSyncRenderable.Unit2List();
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            Init();

            if (register)
                Register();
        }
        #endregion

        #region Methods
        /// <summary>
        /// All six children start from one configuration snapshot and the same corners. Their
        /// Create methods later fetch fresh snapshots from the parent.
        /// </summary>
        protected void Init()
        {
            TableConfiguration tcon = GetTableConfig();
            _tbborder = new R2DTableBorder(_ltposition, _rbposition, tcon);
            _tbinner = new R2DTableInnerLines(_ltposition, _rbposition, tcon);
            _tbheader = new R2DTableHeader(_ltposition, _rbposition, tcon);
            _tbcontent = new R2DTableInnerText(_ltposition, _rbposition, tcon);
            _tbcaption = new R2DTableCaption(_ltposition, _rbposition, tcon);
            _tbnote = new R2DTableNote(_ltposition, _rbposition, tcon);

            Add(_tbborder);
            Add(_tbinner);
            Add(_tbheader);
            Add(_tbcontent);
            Add(_tbcaption);
            Add(_tbnote);
        }

        protected virtual void BeforeFit(float[] widths, float tblSize)
        {
            
        }

        protected override void Create()
        {
            // With AutoSizeText, the header and cell fonts become 60% of one row's height divided
            // by FIT_PADDING, converted to points. A 0.5-high table with 5 rows gives 0.06 / 1.1 ≈
            // 0.0545 before conversion.
            if(_tsettings.AutoSizeText)
            {
                float size = GraphUtil.ToPt((0.6f * MathUtils.Abs((_rbposition.Y - _ltposition.Y) / _table.GetLength(1))) / FIT_PADDING);
                _tsettings.HeaderText.TextFont.Size = size;
                _tsettings.InnerText.TextFont.Size = size;
            }
            base.Create();
            // Construction is anchored at the top-left corner after the base has built the
            // children.
            Construction.Init(Matrix4.FromTranslation((Vector3)_ltposition));
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            int cols = _table.GetLength(0);
            int rows = _table.GetLength(1);
            // Key points are skipped when the grid is empty or when the widths don't match the
            // column count, because the column loop indexes _colWidths by column.
            if (cols == 0 || rows == 0 || cols != _colWidths.Count)
                return;
            float tWidth = _rbposition.X - _ltposition.X;
            float tHeight = _rbposition.Y - _ltposition.Y;
            float rowHeight = tHeight / rows;
            // Points are offsets from the top-left corner: both ends of every row line, rows + 1
            // pairs, then both ends of each inner column edge, cols − 1 pairs. Three columns and
            // two rows add 6 + 4 = 10 points.
            for (int r = 0; r <= rows; ++r)
            {
                _KeyPoints.Add(new Point3(0, r * rowHeight, 0));
                _KeyPoints.Add(new Point3(tWidth, r * rowHeight, 0));
            }
            for (int c = 0; c < cols - 1; ++c)
            {
                _KeyPoints.Add(new Point3(_colWidths[c] * tWidth, 0, 0));
                _KeyPoints.Add(new Point3(_colWidths[c] * tWidth, tHeight, 0));
            }
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            Vector3 tdiff = (Vector3)(_rbposition - _ltposition);
            // Grip positions are offsets from the top-left corner, and the top-left grip comes
            // first at zero.
            _GripPoints.Add(Point3.Zero, Grip2DOption.MOVE_POINT_LT_BBOX);
            // One MOVE_WIDTH grip sits on the top edge for each inner column edge.
            // ColumnWidthModification maps a grip back to edge RndrGripIndex − 1, which matches
            // this order when the top-left grip has index 0.
            for (int i = 0; i < _colWidths.Count - 1; ++i)
            {
                _GripPoints.Add(new Point3(_colWidths[i] * tdiff.X, 0, 0), Grip2DOption.MOVE_WIDTH);
            }
            _GripPoints.Add(new Point3(tdiff.X, tdiff.Y, 0), Grip2DOption.MOVE_POINT_RB_BBOX);
            // The caption and note grips are added only when those texts are enabled and their
            // child is found; each sits at its text anchor, relative to the top-left corner.
            if (_tsettings.UseCaption)
            {
                R2DTableCaption caption = Children.OfType<R2DTableCaption>().SingleOrDefaultSafe();
                if (caption != null)
                    _GripPoints.Add(caption.GripPoint - _ltposition, Grip2DOption.MOVE_POINT_CAPTION);
            }
            if (_tsettings.UseNote)
            {
                R2DTableNote note = Children.OfType<R2DTableNote>().SingleOrDefaultSafe();
                if (note != null)
                    _GripPoints.Add(note.GripPoint - _ltposition, Grip2DOption.MOVE_POINT_NOTE);
            }
            // The bottom-left grip moves the whole table; GripMoveModification keeps that corner
            // under the cursor.
            _GripPoints.Add(new Point3(0, tdiff.Y, 0), Grip2DOption.MOVE_POINT_CENTRAL);
            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Bakes the current transform into the corner points first, then refreshes the text
            // children and pushes the new corners, widths and configuration. The base call comes
            // last, after the corners already hold transformed values.
            _ltposition = _pTransform.Matrix * _ltposition;
            _rbposition = _pTransform.Matrix * _rbposition;
            _tbheader.RepositionPoints();
            _tbcontent.RepositionPoints();
            _tbcaption.RepositionPoints();
            _tbnote.RepositionPoints();
            TableConfiguration tcon = GetTableConfig();
            _tbheader.TableConfig = tcon; 
            _tbcontent.TableConfig = tcon; 
            _tbcaption.TableConfig = tcon; 
            _tbnote.TableConfig = tcon; 
            UpdateTopPositions();
            UpdateBottomPositions();
            UpdateColumnWidths(true);
            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            switch (RGrip.Options)
            {
                //Move whole table
                case Grip2DOption.MOVE_POINT_CENTRAL:
                    // Each handler first folds a non-zero top-left offset into Position, making
                    // the local top-left zero, so Position carries translation and scale. A
                    // central move under 1e-05 returns without calling the base.
                    if (GripMoveModification(WLocation) < 1e-05f)
                        return;
                    break;
                //Caption
                case Grip2DOption.MOVE_POINT_CAPTION:
                    HeaderPositionModification(WLocation);
                    break;
                //Move top left position
                case Grip2DOption.MOVE_POINT_LT_BBOX:
                    LeftTopCornerModification(WLocation);
                    break;
                case Grip2DOption.MOVE_WIDTH:
                    ColumnWidthModification(RGrip, WLocation);
                    break;
                //Move right bottom position
                case Grip2DOption.MOVE_POINT_RB_BBOX:
                    // The handler returns the table's world origin, and the new local bottom
                    // corner is the drag offset from it divided by the scale. Origin (1,2), a drag
                    // to (3,1) and scale 2 give (1, −0.5). A drag onto the origin returns early.
                    Point3 origin = RigthBottomCornerModification(WLocation);
                    Point3 tdiff = WLocation - origin;
                    if (tdiff.ToVector3().Length < 1e-05f)
                    {
                        return;
                    }
                    _rbposition = tdiff * (1.0f / CurrentScale);
                    UpdateTopPositions();
                    UpdateBottomPositions();
                    break;
                //Note
                case Grip2DOption.MOVE_POINT_NOTE:
                    NotePositionModification(WLocation);
                    break;
                //Unused options
                case Grip2DOption.MOVE_POINT_START:
                    break;
                case Grip2DOption.MOVE_POINT_END:
                    break;
                case Grip2DOption.MOVE_POINT_CENTER:
                    break;
                case Grip2DOption.MOVE_POINT_VERTEX:
                    break;
            }
            base.ModifyPoint(RGrip, WLocation);
        }

        public override void AfterEstablished()
        {
            // The child fields are NonSerialized, so they are found again by type. Each child
            // found then receives the stored corners and a fresh configuration; a missing child
            // stays null.
            foreach (IRenderable child in Children)
            {
                if (child is R2DTableBorder)
                    _tbborder = (R2DTableBorder) child;
                else if (child is R2DTableInnerLines)
                    _tbinner = (R2DTableInnerLines) child;
                else if (child is R2DTableHeader)
                    _tbheader = (R2DTableHeader) child;
                else if (child is R2DTableInnerText)
                    _tbcontent = (R2DTableInnerText) child;
                else if (child is R2DTableCaption)
                    _tbcaption = (R2DTableCaption) child;
                else if (child is R2DTableNote)
                    _tbnote = (R2DTableNote) child;
            }
            TableConfiguration tcon = GetTableConfig();
            if (_tbborder != null)
            {
                _tbborder.TopPosition = _ltposition;
                _tbborder.BottomPosition = _rbposition;
                _tbborder.TableConfig = tcon;
            }
            if (_tbinner != null)
            {
                _tbinner.TopPosition = _ltposition;
                _tbinner.BottomPosition = _rbposition;
                _tbinner.TableConfig = tcon;
            }
            if (_tbheader != null)
            {
                _tbheader.TopPosition = _ltposition;
                _tbheader.BottomPosition = _rbposition;
                _tbheader.TableConfig = tcon;
            }
            if (_tbcontent != null)
            {
                _tbcontent.TopPosition = _ltposition;
                _tbcontent.BottomPosition = _rbposition;
                _tbcontent.TableConfig = tcon;
            }
            if (_tbcaption != null)
            {
                _tbcaption.TopPosition = _ltposition;
                _tbcaption.BottomPosition = _rbposition;
                _tbcaption.TableConfig = tcon;
            }
            if (_tbnote != null)
            {
                _tbnote.TopPosition = _ltposition;
                _tbnote.BottomPosition = _rbposition;
                _tbnote.TableConfig = tcon;
            }
        }

        /// <summary>
        /// Rotation and both flips are disabled for the table, and FlipPoints on it and its
        /// children does nothing.
        /// </summary>
        protected override void SetDisabledActions()
        {
            _disabledActions = RenderableActionType.Rotate |
                               RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            
        }

        public void SetSorting(int columnIndex, SortedOrder sortOrder)
        {
            if (columnIndex < 0)
                return;
            // A negative index is ignored. The sort column and order are written into the settings
            // and reapplied through TableConfigurationUI, so sizing and header handling run.
            // RefreshContent then applies the configuration once more.
            TableConfiguration tcon = TableConfigurationUI;
            if (tcon != null)
            {
                TableSettings tsett = tcon.TSettings;
                tsett.SortColumn = columnIndex;
                tsett.SortOrder = sortOrder;
                tcon.TSettings = tsett;
                TableConfigurationUI = tcon;
                RefreshContent();
            }
        }

        /// <summary>
        /// Disposable items of the old data grid are disposed before the new grid is stored. No
        /// update is requested here.
        /// </summary>
        public void SetTableData(object[,] tableData)
        {
            DisposeOldPatternData();
            _tableData = tableData;
        }

        /// <summary>
        /// Replaces the grid without a resize or redraw. CreateKeyPoints adds no table key points
        /// while the grid's column count differs from _colWidths.Count.
        /// </summary>
        public void SetTableContent(string[,] content)
        {
            _table = content;
        }

        /// <summary>
        /// GetTableConfig reports FitTbWidth false and the current size as RealTbSize, so
        /// reapplying it takes the non-fit branch and keeps the table's size. HeaderOnBtm compares
        /// equal with itself, so no rows are swapped.
        /// </summary>
        public void RefreshContent()
        {
            TableConfigurationUI = GetTableConfig();
            _TryUpdate(RenderableUpdateType.All);
        }

        /// <summary>
        /// Disposes the disposable items of the stored data first. If the same array is passed
        /// again as contentData, its disposable items are disposed before it is stored back.
        /// </summary>
        public void RefreshContent(string[,] content, object[,] contentData)
        {
            DisposeOldPatternData();
            _table = content;
            _tableData = contentData;
            RefreshContent();
        }

        public void RefreshContent(string[,] content, object[,] contentData, string caption)
        {
            _tcaption = caption;
            RefreshContent(content, contentData);
        }

        public void RefreshContent(string[,] content, object[,] contentData, string caption, string note)
        {
            _tcaption = caption;
            _tnote = note;
            RefreshContent(content, contentData);
        }

        /// <summary>
        /// Returns absolute widths, not fractions. For each column it takes the widest cell,
        /// measuring the header with the header font and other cells with the cell font, each
        /// padded by FIT_PADDING and raised to GetCustomColumnWidth when that is larger. Cells
        /// measuring 0.2 and 0.3 give 0.33.
        /// </summary>
        public List<float> GetRealColWidths()
        {
            float textWid;
            List<float> realWidths = new List<float>();
            for (int rid = 0; rid < _table.GetLength(0); ++rid)
            {
                float realWidth = 0;
                int headerIndex = 0;
                // The header slot moves to the last row when HeaderOnBtm is set; it is measured
                // with the header font only if UseHeader is on.
                if(_tsettings.HeaderOnBtm)
                    headerIndex = _table.GetLength(1) - 1;
                for (int cid = 0; cid < _table.GetLength(1); ++cid)
                {
                    if(cid == headerIndex && _tsettings.UseHeader)
                        textWid = _tbheader.GetTextWidth(_table[rid, cid]) * FIT_PADDING;
                    else
                        textWid = _tbcontent.GetTextWidth(_table[rid, cid]) * FIT_PADDING;
                    float customColumnWidth = GetCustomColumnWidth(rid);
                    if (customColumnWidth > textWid)
                    {
                        textWid = customColumnWidth;
                    }
                    if (textWid > realWidth)
                    {
                        realWidth = textWid;
                    }
                }
                realWidths.Add(realWidth);
            }
            return realWidths;
        }

        /// <summary>
        /// Sets a corner directly in local coordinates. A point that lands within 1e-05 of the
        /// opposite corner is ignored, and other options only call the base ModifyPoint without a
        /// grip.
        /// </summary>
        public void SetTablePosition(Point3 WLocation, Grip2DOption option)
        {
            switch (option)
            {
                case Grip2DOption.MOVE_POINT_LT_BBOX:
                    if ((WLocation - _rbposition).ToVector3().Length < 1e-05f)
                    {
                        return;
                    }
                    _ltposition = WLocation;
                    UpdateTopPositions();
                    break;
                case Grip2DOption.MOVE_POINT_RB_BBOX:
                    if ((WLocation - _ltposition).ToVector3().Length < 1e-05f)
                    {
                        return;
                    }
                    _rbposition = WLocation;
                    UpdateBottomPositions();
                    break;
            }
            base.ModifyPoint(null, WLocation);
        }

        private float GetRealRowHeight(string[,] tContent)
        {
            float rrh = 0;
            int start = _tsettings.UseHeader? 1 : 0;
            // GetCustomDefaultRowHeight is non-virtual and returns 0, so rrh stays 0 and the
            // text-based fallback below decides the height.
            if (_table.GetLength(1) > start)
            {
                rrh = _table.GetLength(1) * GetCustomDefaultRowHeight();
            }
            if (rrh == 0)
            {
                (int, int) tp = GetMaxNumberOfLines(tContent);
                float nH = ComputeTextSize(_tsettings.InnerText, tp.Item1);
                float hH = ComputeTextSize(_tsettings.HeaderText, tp.Item2);
                if (_tsettings.UseHeader && hH > nH)
                    nH = hH;
                // The tallest multi-line text sets one row height, taking the header's when
                // UseHeader is on and it is taller. That height goes through GraphUtil.ToOru, is
                // divided by 0.6 (the inverse of the auto-size factor in Create) and is multiplied
                // by the row count of _table.
                rrh = _table.GetLength(1) * GraphUtil.ToOru(nH, 72f) / 0.6f;
            }
            return rrh;
        }

        /// <summary>
        /// The first line counts one font size and each further line adds Spacing font sizes. Size
        /// 10, spacing 1.2 and 3 lines give 10 × (3.6 − 1.2 + 1) = 34.
        /// </summary>
        private float ComputeTextSize(TextStyle style, int numberOfLines)
        {
            return style.TextFont.Size * (numberOfLines * style.Spacing.Spacing - style.Spacing.Spacing + 1.0f);
        }

        private (int, int) GetMaxNumberOfLines(string[,] strArray)
        {
            (int lines, int headerLines) maxNumberOfLines = (0,0);
            for (int i = 0; i < strArray.GetLength(0); ++i)
            {
                for (int j = 0; j < strArray.GetLength(1); ++j)
                {
                    if (!string.IsNullOrWhiteSpace(strArray[i, j]))
                    {
                        // The line count is the number of newlines plus one; blank or
                        // whitespace-only cells are skipped, so an all-blank grid returns (0, 0).
                        int numberOfLines = strArray[i, j].Count(s => s == '\n') + 1;
                        // Row index 0 feeds the header maximum. A row-0 value that doesn't exceed
                        // the header maximum falls through to the cell comparison, so it can raise
                        // the cell maximum.
                        if (j == 0 && numberOfLines > maxNumberOfLines.headerLines)
                        {
                            maxNumberOfLines.headerLines = numberOfLines;
                        }
                        else if (numberOfLines > maxNumberOfLines.lines)
                        {
                            maxNumberOfLines.lines = numberOfLines;
                        }
                    }
                }
            }
            return maxNumberOfLines;
        }

        private float GripMoveModification(Point3 WLocation)
        {
            var diff = (WLocation - new Point3(_ltposition.X, _rbposition.Y, 0)).ToVector3().Length;
            // Measured from the corners before they are reset. With a zero top-left and bottom (2,
            // −1) at scale 1, the offset is 1, so a cursor at (5,5) puts Position at (5,6) and the
            // bottom-left corner lands under the cursor.
            var zeroOffset = _ltposition.Y - _rbposition.Y*Position.Scale.X;
            var translateVector = new Vector3(0, zeroOffset, 0);
            // A non-zero top-left offset is folded in, leaving the local top-left at zero and the
            // bottom corner relative to it and divided by the scale.
            if (!_ltposition.IsZero())
            {
                Point3 tempRBPoint = (_rbposition - _ltposition)/CurrentScale;
                _ltposition = Point3.Zero;
                _rbposition = new Point3(tempRBPoint);
            }
            // The returned distance is taken from the old bottom-left corner before the move, and
            // ModifyPoint uses it only to decide on an early return.
            Position.Init(Matrix4.FromTranslation((Vector3)(WLocation + translateVector)));
            Position.Scale = new Vector3(CurrentScale);
            UpdateTopPositions();
            UpdateBottomPositions();
            MoveGripPoints();
            return diff;
        }

        private void HeaderPositionModification(Point3 WLocation)
        {
            Point3 originalLT;
            if (!_ltposition.IsZero())
            {
                originalLT = new Point3(_ltposition);
                Point3 tempRBPoint = (_rbposition - _ltposition) / CurrentScale;
                _ltposition = Point3.Zero;
                _rbposition = new Point3(tempRBPoint);
                Position.Init(Matrix4.FromTranslation((Vector3)originalLT));
            }
            else
            {
                originalLT = new Point3((Point3)Position.Translation);
            }
            Position.Scale = new Vector3(CurrentScale);
            // The caption distance is the cursor's height above the top-left point divided by the
            // scale, clamped at zero. A top at Y 2, a cursor at 2.3 and scale 1.5 give 0.2.
            _tcaptionDist = (WLocation.Y - originalLT.Y)/CurrentScale;
            if (_tcaptionDist < 0)
                _tcaptionDist = 0;
            UpdateTopPositions();
            UpdateBottomPositions();
            UpdateCaption();
        }

        private void LeftTopCornerModification(Point3 WLocation)
        {
            Point3 originalRB;
            if (!_ltposition.IsZero())
            {
                originalRB = new Point3(_rbposition);
            }
            else
            {
                originalRB = new Point3((Point3)(Position.Translation + (_rbposition*CurrentScale).ToVector3()));
            }
            //Translation check
            if ((WLocation - originalRB).ToVector3().Length < 1e-05f) { return; }
            // The bottom-right corner stays fixed in world space: Position moves to the cursor,
            // and the local bottom corner becomes the old world bottom corner minus the cursor,
            // divided by the scale. With bottom (4,0), cursor (1,3) and scale 1, it becomes
            // (3,−3). A cursor on that corner is ignored.
            Position.Init(Matrix4.FromTranslation((Vector3)WLocation));
            Position.Scale = new Vector3(CurrentScale);
            _ltposition = Point3.Zero;
            _rbposition = (originalRB - WLocation) / CurrentScale;
            UpdateTopPositions();
            UpdateBottomPositions();
            MoveGripPoints();
        }

        private void ColumnWidthModification(R2DGripPoint RGrip, Point3 WLocation)
        {
            float width;
            float tWidth;
            if (!_ltposition.IsZero())
            {
                Point3 originalLT = new Point3(_ltposition);
                width = WLocation.X - _ltposition.X;
                tWidth = _rbposition.X - _ltposition.X;
                Point3 tempRBPoint = (_rbposition - _ltposition) / CurrentScale;
                _ltposition = Point3.Zero;
                _rbposition = new Point3(tempRBPoint);
                Position.Init(Matrix4.FromTranslation((Vector3)originalLT));
            }
            else
            {
                width = WLocation.X - Position.Translation.X;
                tWidth = _rbposition.X * Scale.X;
            }
            Position.Scale = new Vector3(CurrentScale);
            UpdateTopPositions();
            UpdateBottomPositions();
            // The grip index must address an existing edge; otherwise nothing is changed or
            // pushed.
            if (_colWidths.Count > RGrip.RndrGripIndex)
            {
                // The new edge must fall strictly between its neighbours: the edge before it, or 0
                // for the first, and the edge after it. This stops columns from swapping or
                // collapsing.
                float previousValue = RGrip.RndrGripIndex > 1 ? _colWidths[RGrip.RndrGripIndex - 2] : 0 ;
                float currentValue = _colWidths[RGrip.RndrGripIndex];
                // The cursor offset becomes a fraction of the table width. Width 4 and a cursor
                // 1.2 from the left give 0.3, accepted between neighbours 0.25 and 0.5.
                float newValue = width / tWidth;
                if (newValue > previousValue && newValue < currentValue)
                {
                    _colWidths[RGrip.RndrGripIndex - 1] = newValue;
                }
                UpdateColumnWidths(true);
            }
        }

        /// <summary>
        /// Normalizes the state so the local top-left is zero and Position holds the translation
        /// and scale, then returns the table's world origin for ModifyPoint.
        /// </summary>
        private Point3 RigthBottomCornerModification(Point3 WLocation)
        {
            Point3 origin;
            if (!_ltposition.IsZero())
            {
                origin = new Point3(_ltposition);
                Point3 tempRBPoint = (_rbposition - _ltposition) / CurrentScale;
                _ltposition = Point3.Zero;
                _rbposition = new Point3(tempRBPoint);
                Position.Init(Matrix4.FromTranslation((Vector3)origin));
            }
            else
            {
                origin = (Point3)new Vector3(Position.Translation);
            }
            Position.Scale = new Vector3(CurrentScale);
            return origin;
        }

        private void NotePositionModification(Point3 WLocation)
        {
            Point3 origin;
            if (!_ltposition.IsZero())
            {
                Vector3 translation = new Vector3(_ltposition.x, _ltposition.y, _ltposition.z);
                origin = new Point3(_rbposition);
                Vector3 tempRBPoint = (Vector3)((origin - _ltposition) / CurrentScale);
                _ltposition = Point3.Zero;
                _rbposition = (Point3)new Vector3(tempRBPoint);
                Position.Init(Matrix4.FromTranslation(translation));
            }
            else
            {
                origin = new Point3(_rbposition * CurrentScale + Position.Translation);
            }
            Position.Scale = new Vector3(CurrentScale);
            // Mirrors the caption handler at the bottom edge: the note distance is the cursor's
            // height relative to the bottom-right corner divided by the scale, clamped at zero or
            // below.
            _tnoteDist = (WLocation.Y - origin.Y)/CurrentScale;
            if (_tnoteDist > 0)
                _tnoteDist = 0;
            UpdateTopPositions();
            UpdateBottomPositions();
            UpdateNote();
        }

        /// <summary>
        /// Each child setter requests a geometry update, so calling this after every corner change
        /// is what makes the children redraw.
        /// </summary>
        private void UpdateTopPositions()
        {
            _tbborder.TopPosition = _ltposition;
            _tbinner.TopPosition = _ltposition;
            _tbheader.TopPosition = _ltposition;
            _tbcontent.TopPosition = _ltposition;
            _tbcaption.TopPosition = _ltposition; 
            _tbnote.TopPosition = _ltposition;
        }

        private void UpdateBottomPositions()
        {
            _tbborder.BottomPosition = _rbposition;
            _tbinner.BottomPosition = _rbposition;
            _tbheader.BottomPosition = _rbposition;
            _tbcontent.BottomPosition = _rbposition;
            _tbcaption.BottomPosition = _rbposition; 
            _tbnote.BottomPosition = _rbposition;
        }
        
        private void UpdateColumnWidths(bool forceUpdateWidth)
        {
            TableConfiguration tcon = GetTableConfig();
            // Without the force flag, widths are pushed only when AutoFit is on. Only the
            // inner-line, header and body-text children take widths.
            if (tcon != null && tcon.TSettings.AutoFit == false && !forceUpdateWidth)
                return;
            _tbinner.ColumnWidths = _colWidths.ToArray();
            _tbheader.ColumnWidths = _colWidths.ToArray();
            _tbcontent.ColumnWidths = _colWidths.ToArray();
        }

        /// <summary>
        /// The caption reads its distance, text and font from the configuration, so it gets a fresh
        /// snapshot after the distance changes. UpdateNote does the same for the note.
        /// </summary>
        private void UpdateCaption()
        {
            _tbcaption.TableConfig = GetTableConfig();
        }

        private void UpdateNote()
        {
            _tbnote.TableConfig = GetTableConfig();
        }

        /// <summary>
        /// Walks the full bounds of the data grid, disposes each IDisposable item and clears the
        /// field. A null grid is left alone.
        /// </summary>
        private void DisposeOldPatternData()
        {
            if (_tableData != null)
            {
                object[,] data = _tableData;
                int upperBound0 = data.GetUpperBound(0);
                int upperBound1 = data.GetUpperBound(1);
                for (int i = data.GetLowerBound(0); i <= upperBound0; i++)
                {
                    for (int j = data.GetLowerBound(1); j <= upperBound1; j++)
                    {
                        if (data[i, j] is IDisposable)
                        {
                            (data[i, j] as IDisposable)?.Dispose();
                        }
                    }
                }
                _tableData = null;
            }
        }

        /// <summary>
        /// Each call builds a new configuration from the live fields. All three locks are cleared,
        /// FitTbWidth is false and RealTbSize is the bottom corner minus the top, so applying it
        /// unchanged keeps the current size.
        /// </summary>
        protected virtual TableConfiguration GetTableConfig()
        {
            TableConfiguration tmpConf = new TableConfiguration();
            tmpConf.TContent = _table;
            tmpConf.TContentData = _tableData;
            tmpConf.LockCaption = tmpConf.LockContent = tmpConf.LockNote = false;
            tmpConf.Caption = _tcaption;
            tmpConf.Note = _tnote;
            tmpConf.CaptionDist = _tcaptionDist;
            tmpConf.NoteDist = _tnoteDist;
            tmpConf.TSettings = _tsettings;
            tmpConf.ColWidths = _colWidths.ToArray();
            tmpConf.FitTbWidth = false;
            tmpConf.RealTbSize = (Vector3)(_rbposition - _ltposition);
            return tmpConf;
        }

        /// <summary>
        /// Does nothing while AutoFit is off; otherwise it fits the table to its current content.
        /// </summary>
        public void FitTable()
        {
            TableConfiguration tcfg = GetTableConfig();
            if (tcfg != null && tcfg.TSettings.AutoFit == false)
                return;
            FitTable(tcfg);
        }

        private void FitTable(TableConfiguration tcon)
        {
            // The width comes from the measured column widths passed through FitColWidths, and the
            // column edges are then copied back from the configuration.
            _rbposition.X = _ltposition.X + tcon.FitColWidths(GetRealColWidths());
            _colWidths = new List<float>(tcon.ColWidths);
            // The height is the real row height times FIT_PADDING below the top. The width push
            // goes through UpdateColumnWidths(false), which is AutoFit-gated.
            _rbposition.Y = _ltposition.Y - GetRealRowHeight(tcon.TContent) * FIT_PADDING;
            UpdateBottomPositions();
            UpdateColumnWidths(false);
            _TryUpdate(RenderableUpdateType.Geometry);
        }
        
        public void UpdateTableSize()
        {
            TableConfiguration tcfg = GetTableConfig();
            if (tcfg != null && tcfg.TSettings.AutoFit == false)
                return;
            // Like FitTable, except BeforeFit runs first and the fitted widths come from the
            // snapshot returned by TableConfigurationUI. The row height is still measured from the
            // content taken before BeforeFit.
            BeforeFit(_colWidths.ToArray(), Width);
            TableConfiguration fitCfg = TableConfigurationUI;
            _rbposition.X = _ltposition.X + fitCfg.FitColWidths(GetRealColWidths());
            _colWidths = new List<float>(fitCfg.ColWidths);
            _rbposition.Y = _ltposition.Y - GetRealRowHeight(tcfg.TContent) * FIT_PADDING;
            UpdateBottomPositions();
            UpdateColumnWidths(false);
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// Moves are applied in list order, each pair being (old visible index, new visible index),
        /// and visible indices are looked up after earlier moves. Only tableColumns changes; this
        /// table's grid is untouched.
        /// </summary>
        public void ReorderColumns(IReadOnlyList<Tuple<int, int>> reorderList, TableColumns tableColumns)
        {
            foreach (var item in reorderList)
            {
                int oldVisibleIndex = item.Item1;
                int newVisibleIndex = item.Item2;
                var tcs = tableColumns.GetVisibleItem(oldVisibleIndex);
                tableColumns.Remove(tcs);
                var newColumn = tableColumns.GetVisibleItem(newVisibleIndex);
                // The column is reinserted before the item now visible at the target index, or
                // appended at the end when no item is visible there.
                if (newColumn != null)
                {
                    int newColumnIndex = tableColumns.IndexOf(newColumn);
                    tableColumns.Insert(newColumnIndex, tcs);
                }
                else
                {
                    int index = tableColumns.Count;
                    tableColumns.Insert(index, tcs);
                }
            }
        }

        /// <summary>
        /// Removes every column setting with a null or empty name. Matches are collected first so
        /// the collection is not changed while it is being enumerated.
        /// </summary>
        protected void FixEmptyColumnsSetting(TableColumns tableColumns)
        {
            List<TableColumnSetting> toRemove = new List<TableColumnSetting>();
            tableColumns.Where(tcs => string.IsNullOrEmpty(tcs.Name)).ForEach(toRemove.Add);
            toRemove.ForEach(tcs => tableColumns.Remove(tcs));
        }

        /// <summary>
        /// Flattens _table column by column, storing null cells as empty strings.
        /// </summary>
        public override void BeforeSerialize()
        {
            base.BeforeSerialize();
            _strings = new List<string>();
            _cols = _table.GetLength(0);
            _rows = _table.GetLength(1);
            for (int column = 0; column < _cols; column++)
            {
                for (int r = 0; r < _rows; r++)
                {
                    if (_table[column, r] == null)
                    {
                        _strings.Add("");
                    }
                    else
                    {
                        _strings.Add(_table[column, r]);
                    }
                }
            }
            // The data grid is flattened item column by item column, with null items stored as
            // empty strings. When _tableData is null, the data list and its counts keep whatever
            // values they already held.
            if (_tableData != null)
            {
                _stringsData = new List<object>();
                _colsData = _tableData.GetLength(1);
                _rowsData = _tableData.GetLength(0);
                for (int c = 0; c < _colsData; c++)
                {
                    for (int r = 0; r < _rowsData; r++)
                    {
                        if (_tableData[r, c] == null)
                        {
                            _stringsData.Add(String.Empty);
                        }
                        else
                        {
                            _stringsData.Add(_tableData[r, c]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both grids with running indexes in the order they were flattened. Cells that
        /// were null come back as empty strings, not null.
        /// </summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            int num = 0;
            _table = new string[_cols, _rows];
            for (int column = 0; column < _cols; column++)
            {
                for (int r = 0; r < _rows; r++)
                {
                    _table[column, r] = _strings[num++];
                }
            }
            num = 0;
            // With zero data dimensions, the data grid comes back as an empty 0 by 0 array rather
            // than null.
            _tableData = new object[_rowsData, _colsData];
            for (int c = 0; c < _colsData; c++)
            {
                for (int r = 0; r < _rowsData; r++)
                {
                    _tableData[r, c] = _stringsData[num++];
                }
            }
        }

        public virtual BaseTransform2DVHSyncRenderable GetCustomContentRenderable(Point3 pos, int rowIndex, int colIndex, object[] contentData, float cellWidth, float cellHeight, out float outWidth, out float outHght)
        {
            //must be overriden!
            outHght = outWidth = 0f;
            // The body-text child calls this for every cell of a row that has data. A null return
            // adds nothing, and that caller ignores the out sizes.
            return null;
        }

        /// <summary>
        /// Non-virtual and always 0, so GetRealRowHeight falls back to heights computed from the
        /// text.
        /// </summary>
        public float GetCustomDefaultRowHeight()
        {
            return 0f;
        }

        /// <summary>
        /// Minimum width for a column, applied by GetRealColWidths only when it exceeds the
        /// measured text; 0 leaves the text alone in charge.
        /// </summary>
        public virtual float GetCustomColumnWidth(int columnId)
        {
            //must be overriden
            return 0f;
        }


        #endregion

        #region Nested Classes

        /// <summary>
        /// Draws the outer rectangle and, when UseHeader is on, the line between the header and the
        /// body, using the BorderLines style.
        /// </summary>
        [Serializable]
        [SerializedClass("r2_tableborder")]
        public class R2DTableBorder : BaseTransform2DVHSyncRenderable
        {
            [NonSerialized]
            protected Point3 _ltposition;
            [NonSerialized]
            protected Point3 _rbposition;
            [NonSerialized]
            protected TableConfiguration _tbconfig;

            #region Properties

            public Point3 TopPosition
            {
                set
                {
                    _ltposition = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }

            public Point3 BottomPosition
            {
                set
                {
                    _rbposition = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }

            public TableConfiguration TableConfig
            {
                set
                {
                    _tbconfig = value;
                    _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
                }
            }

            #endregion

            #region Constructors
            public R2DTableBorder()
            {
                Initialize();
            }

            public R2DTableBorder(Point3 TopPosition, Point3 BottomPosition, TableConfiguration TableConfig)
            {
                Initialize();
                _ltposition = TopPosition;
                _rbposition = BottomPosition;
                _tbconfig = TableConfig;
                _TransferSelectionAct = true;
                _TreeNodeVisible = false;
            }
        #endregion
            #region Methods
            private void Initialize()
            {
                _ContentType = GRAPH_TYPE.LINE;
            }

            /// <summary>
            /// Takes the configuration from the parent on every Create, and sets the line style
            /// before base.Create. Drawing stops after that when DrawBorderLines is off.
            /// </summary>
            protected override void Create()
            {
                R2DTable tparent = Parent as R2DTable;
                _tbconfig = tparent.TableConfig;
                _Color = _tbconfig.TSettings.BorderLines.Color;
                _Width = _tbconfig.TSettings.BorderLines.Width;
                _Pattern = _tbconfig.TSettings.BorderLines.Pattern;
                base.Create();
                if (!_tbconfig.TSettings.DrawBorderLines)
                {
                    return;
                }
                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern);
                //LT->RT
                GraphicsLibrary.Instance.InsertLine(_ltposition, new Point3(_rbposition.X, _ltposition.Y, 0));
                //RT->RB
                GraphicsLibrary.Instance.InsertLine(new Point3(_rbposition.X, _ltposition.Y, 0), _rbposition);
                //RB->LB
                GraphicsLibrary.Instance.InsertLine(_rbposition, new Point3(_ltposition.X, _rbposition.Y, 0));
                //LB->LT
                GraphicsLibrary.Instance.InsertLine(new Point3(_ltposition.X, _rbposition.Y, 0), _ltposition);
                //Header
                if (_tbconfig.TSettings.UseHeader)
                {
                    // One row height, negative because the bottom lies below the top. With the
                    // header at the bottom the line sits one row above the bottom edge, otherwise
                    // one row below the top. Top 0, bottom −2 and 4 rows give dist −0.5 and a
                    // top-header line at Y −0.5.
                    float dist = (_rbposition.Y - _ltposition.Y) / _tbconfig.TContent.GetLength(1);
                    if (_tbconfig.TSettings.HeaderOnBtm)
                        GraphicsLibrary.Instance.InsertLine(new Point3(_ltposition.X, _rbposition.Y - dist, 0), new Point3(_rbposition.X, _rbposition.Y - dist, 0));
                    else 
                        GraphicsLibrary.Instance.InsertLine(new Point3(_ltposition.X, _ltposition.Y + dist, 0), new Point3(_rbposition.X, _ltposition.Y + dist, 0));
                }
            }

            public override void FlipPoints(FlipMethod flip, Point3 center)
            {
                
            }

            #endregion

        }

        /// <summary>
        /// Draws vertical lines at each inner column edge and horizontal lines between body rows,
        /// using the InnerLines style.
        /// </summary>
        [Serializable]
        [SerializedClass("r2_tableinnerlines")]
        public class R2DTableInnerLines : BaseTransform2DVHSyncRenderable
        {
            [NonSerialized]
            protected Point3 _ltposition;
            [NonSerialized]
            protected Point3 _rbposition;
            [NonSerialized]
            protected TableConfiguration _tbconfig;

            #region Properties

            public Point3 TopPosition
            {
                set
                {
                    _ltposition = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }

            public Point3 BottomPosition
            {
                set
                {
                    _rbposition = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }

            public float[] ColumnWidths
            {
                set
                {
                    _tbconfig.ColWidths = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }

            public TableConfiguration TableConfig
            {
                set
                {
                    _tbconfig = value;
                    _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
                }
            }

            #endregion
            #region Constructors

            public R2DTableInnerLines()
            {
                Initialize();
            }

            public R2DTableInnerLines(Point3 TopPosition, Point3 BottomPosition, TableConfiguration TableConfig)
            {
                Initialize();
                _ltposition = TopPosition;
                _rbposition = BottomPosition;
                _tbconfig = TableConfig;
                _TransferSelectionAct = true;
                _TreeNodeVisible = false;
            }

            private void Initialize()
            {
                _ContentType = GRAPH_TYPE.LINE;
            }

            #endregion
            #region Methods

            protected override void Create()
            {
                R2DTable tparent = Parent as R2DTable;
                _tbconfig = tparent.TableConfig;
                _Color = _tbconfig.TSettings.InnerLines.Color;
                _Width = _tbconfig.TSettings.InnerLines.Width;
                _Pattern = _tbconfig.TSettings.InnerLines.Pattern;
                base.Create();
                int columns = _tbconfig.TContent.GetLength(0);
                int rows = _tbconfig.TContent.GetLength(1);
                // Without a header the grid's header row isn't shown, so the count used for
                // spacing drops by one, as the body-text child's spacing does.
                if (!_tbconfig.TSettings.UseHeader && rows > 0)
                {
                    rows--;
                }
                if (!_tbconfig.TSettings.DrawInnerLines)
                {
                    return;
                }
                // An empty grid, or a single-row grid without a header, draws no inner lines.
                if (columns > 0 && rows > 0)
                {
                    GraphicsLibrary.Instance.SetLineWidth(_Width);
                    GraphicsLibrary.Instance.SetLinePattern(_Pattern, 0, LCap.NONE);
                    float totalDex = _rbposition.X - _ltposition.X;
                    //VERTICAL
                    for (int c = 1; c < columns; ++c)
                    {
                        GraphicsLibrary.Instance.InsertLine(
                            new Point3(_ltposition.X + _tbconfig.ColWidths[c - 1]*totalDex, _ltposition.Y, 0),
                            new Point3(_ltposition.X + _tbconfig.ColWidths[c - 1]*totalDex, _rbposition.Y, 0));
                    }
                    //HORIZONTAL
                    totalDex = ((_rbposition.Y - _ltposition.Y))/rows;
                    // With a top header, horizontal lines start at row 2, because the border child
                    // draws the header line at row 1; otherwise they start at row 1. Four rows, a
                    // top header, top 0 and bottom −2 give lines at −1 and −1.5.
                    int start = _tbconfig.TSettings.UseHeader ? 2 : 1;
                    if (_tbconfig.TSettings.HeaderOnBtm)
                        start = 1;
                    for (int r = start; r < rows; ++r)
                    {
                        GraphicsLibrary.Instance.InsertLine(new Point3(_ltposition.X, _ltposition.Y + r*totalDex, 0),
                            new Point3(_rbposition.X, _ltposition.Y + r*totalDex, 0));
                    }
                }
            }

            public override void FlipPoints(FlipMethod flip, Point3 center)
            {
            }

            #endregion

        }

        /// <summary>
        /// Shared base for the text children: it holds the corners and configuration, offers
        /// setters that request updates, and fetches fresh snapshots from the parent.
        /// </summary>
        [Serializable]
        public abstract class R2DTableTextBase : BaseTransform2DTextRenderable
        {
            [NonSerialized]
            protected Point3 _ltposition;
            [NonSerialized]
            protected Point3 _rbposition;
            [NonSerialized]
            protected TableConfiguration _tbconfig;

            protected abstract FlexFont TextFont { get; set; }

            protected R2DTableTextBase()
            {
                _ContentType = GRAPH_TYPE.TEXT;
            }

            protected R2DTableTextBase(Point3 topPosition, Point3 bottomPosition, TableConfiguration tableConfig)
            {
                _ltposition = topPosition;
                _rbposition = bottomPosition;
                _tbconfig = tableConfig;
                _TransferSelectionAct = true;
                _TreeNodeVisible = false;
                _ContentType = GRAPH_TYPE.TEXT;
            }


            #region Properties

            public Point3 TopPosition
            {
                set
            {
                _ltposition = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

            public Point3 BottomPosition
            {
                set
            {
                _rbposition = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

            public float[] ColumnWidths
            {
                set
            {
                _tbconfig.ColWidths = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

            public TableConfiguration TableConfig
            {
                set
            {
                _tbconfig = value;
                _TryUpdate(RenderableUpdateType.Geometry | RenderableUpdateType.Properties);
            }
        }

            #endregion

            #region Methods

            public override void RepositionPoints()
            {
                base.RepositionPoints();
            }

            /// <summary>
            /// Casts Parent to R2DTable, so a text child must sit under a table to build its
            /// configuration.
            /// </summary>
            protected TableConfiguration GetTableConfig()
            {
                R2DTable tparent = (R2DTable) Parent;
                return tparent.GetTableConfig();
            }

            /// <summary>
            /// Maps horizontal placement to the matching lower anchor; any other value becomes
            /// UNDEFINED.
            /// </summary>
            protected TxtAlignment ConvertAlignment(TxtHLocation hLocation)
            {
                switch (hLocation)
                {
                    case TxtHLocation.LEFT:
                        return TxtAlignment.LEFTLOWER;
                    case TxtHLocation.MIDDLE:
                        return TxtAlignment.MIDDLELOWER;
                    case TxtHLocation.RIGHT:
                        return TxtAlignment.RIGHTLOWER;
                    default:
                        return TxtAlignment.UNDEFINED;
                }
            }
        #endregion
        }

        /// <summary>
        /// Draws the header row from row 0 of each column, or the last row when HeaderOnBtm is set.
        /// Nothing is drawn without UseHeader or when the corners are within 1e-05 of each other.
        /// </summary>
        [Serializable]
        [SerializedClass("r2_tableheader")]
        public class R2DTableHeader : R2DTableTextBase
        {
            /// <summary>
            /// When set, Create still runs its layout but skips the text transform, so no header
            /// text is produced.
            /// </summary>
            private bool _collapsed;

            #region Properties
            #endregion

            #region Constructors

            public R2DTableHeader()
            {
                Initialize();
            }

            public R2DTableHeader(Point3 topPosition, Point3 bottomPosition, TableConfiguration tableConfig)
                : base(topPosition, bottomPosition, tableConfig)
            {
                Initialize();
            }

            private void Initialize()
            {
            _collapsed = false;
            }

            #endregion

            #region Methods

            protected override void Create()
            {
                _tbconfig = GetTableConfig();
                int columns = _tbconfig.TContent.GetLength(0);
                int rows = _tbconfig.TContent.GetLength(1);
                _Color = _tbconfig.TSettings.HeaderText.Color;
                if (_tbconfig.TSettings.UseHeader)
                {
                    if ((_rbposition - _ltposition).ToVector3().Length <= 1e-05f)
                    {
                        return;
                    }
                    base.Create();
                    float totalDx;
                    float totalDy;
                    totalDx = _rbposition.X - _ltposition.X;
                    // One row step, negative because rows run downward from the top.
                    totalDy = (_rbposition.Y - _ltposition.Y)/rows;
                    int headerIndex = 0;
                    if (_tbconfig.TSettings.HeaderOnBtm) 
                        headerIndex = rows - 1;
                    // alignA places the anchor inside a column span and alignB inside a row:
                    // TEXT_PADDING from the near edge, 0.5 in the middle, or 1 − TEXT_PADDING from
                    // the far edge.
                    float alignA = 0, alignB = 0;
                    switch (_tbconfig.TSettings.HeaderText.HLocation)
                    {
                        case TxtHLocation.LEFT:
                            alignA = TEXT_PADDING;
                            break;
                        case TxtHLocation.MIDDLE:
                            alignA = 0.5f;
                            break;
                        case TxtHLocation.RIGHT:
                            alignA = 1 - TEXT_PADDING;
                            break;
                    }
                    switch (_tbconfig.TSettings.HeaderText.VLocation)
                    {
                        case TxtVLocation.TOP:
                            alignB = TEXT_PADDING;
                            break;
                        case TxtVLocation.MIDDLE:
                            alignB = 0.5f;
                            break;
                        case TxtVLocation.BOTTOM:
                            alignB = 1 - TEXT_PADDING;
                            break;
                    }
                    FlexFont fFont = _tbconfig.TSettings.HeaderText.TextFont;
                    if(_tbconfig.TSettings.AutoSizeText)
                    {
                        fFont.Size = GraphUtil.ToPt(0.6f * MathUtils.Abs(totalDy));
                    }
                    List<string> order = new List<string>();
                    List<Point3> points = new List<Point3>();
                    for (int c = 0; c < columns; ++c)
                    {
                        int columnLength = _tbconfig.TContent.GetLength(1);
                        int columnHeaderContentId = 0;
                        if (_tbconfig.TSettings.HeaderOnBtm)
                        {
                            columnHeaderContentId = columnLength - 1;
                        }
                        if (columnLength > 0)
                        {
                            order.Add(_tbconfig.TContent[c, columnHeaderContentId] != null ? _tbconfig.TContent[c, columnHeaderContentId] : string.Empty);
                        }
                        // The anchor is interpolated between a column's left and right edges;
                        // edges 0.25 and 0.5 with MIDDLE give 0.25 + 0.25 × 0.5 = 0.375 of the
                        // width.
                        float coordIn = c == 0 ? 0 : _tbconfig.ColWidths[c - 1];
                        float coordOut = coordIn + (_tbconfig.ColWidths[c] - coordIn)*alignA;
                        // A bottom header anchor sits (rows − 1 + alignB) row steps below the top,
                        // in the last row.
                        int dy = _tbconfig.TContent.GetLength(1) - 1;
                        if(_tbconfig.TSettings.HeaderOnBtm)
                            points.Add(new Point3(_ltposition.X + coordOut*totalDx, _ltposition.Y + (dy + alignB)*totalDy, 0));
                        else
                            points.Add(new Point3(_ltposition.X + coordOut * totalDx, _ltposition.Y + alignB * totalDy, 0));
                    }
                    if (!Collapsed)
                    {
                        TransformText(order, points, fFont,
                            _tbconfig.TSettings.HeaderText.Spacing, _tbconfig.TSettings.HeaderText.HLocation, _tbconfig.TSettings.HeaderText.VLocation,
                            ConvertAlignment(_tbconfig.TSettings.HeaderText.HLocation), false);
                    }
                }
            }

            protected override FlexFont TextFont
            {
                get { return _tbconfig.TSettings.HeaderText.TextFont; }
                set { _tbconfig.TSettings.HeaderText.TextFont = value; }
            }

            public bool Collapsed
            {
                get { return _collapsed; }
                set { _collapsed = value; }
            }

            /// <summary>
            /// Measures with this child's current font. A width at or below 1e-05, as for empty
            /// text, is reported as 0.01, so a blank header cell still counts in fitting.
            /// </summary>
            public float GetTextWidth(string text)
            {
                float textWidth = GraphicsLibrary.Instance.GetTextSize(this, text).X;
                if (!(textWidth > 1e-05f))
                {
                    return 0.01f;
                }
                return textWidth;
            }

            public override void FlipPoints(FlipMethod flip, Point3 center)
            {
            }

            #endregion
        }

        /// <summary>
        /// Draws the body cell text and rebuilds the custom cell renderables from the data grid on
        /// every Create.
        /// </summary>
        [Serializable]
        [SerializedClass("r2_tableinnertext")]
        public class R2DTableInnerText : R2DTableTextBase
        {
            #region Constructors
            public R2DTableInnerText()
            {

            }

            public R2DTableInnerText(Point3 topPosition, Point3 bottomPosition, TableConfiguration tableConfig)
                : base(topPosition, bottomPosition, tableConfig)
            {
                
            }

            #endregion

            #region Methods

            protected override void Create()
            {
                _tbconfig = GetTableConfig();
                // The first grid row drawn: 1 skips row 0, the header slot, whether or not
                // UseHeader is on; 0 when the header is at the bottom, where rowsCount leaves out
                // the last row instead.
                int it = 0;
                if (_tbconfig != null)
                {
                    if(_tbconfig.TSettings.HeaderOnBtm)
                        it = 0;
                    else
                        it = 1;
                }
                // Custom renderables from the previous Create are removed and disposed before new
                // ones are added, so they don't pile up. ToList allows removal while iterating.
                foreach (IRenderable child in Children.ToList())
                {
                    Remove(child);
                    child.Dispose();
                }
                int columns = _tbconfig.TContent.GetLength(0);
                int rows = _tbconfig.TContent.GetLength(1);
                _Color = _tbconfig.TSettings.InnerText.Color;
                // Corners within 1e-05 of each other draw nothing, though the old custom
                // renderables have already been cleared.
                if ((_rbposition - _ltposition).ToVector3().Length <= 1e-05f)
                {
                    return;
                }
                base.Create();
                float totalDx;
                float totalDy;
                float rowText;
                float alignA = 0, alignB = 0;
                totalDx = _rbposition.X - _ltposition.X;
                rowText = 0;
                if (_tbconfig.TSettings.UseHeader)
                {
                    totalDy = (_rbposition.Y - _ltposition.Y)/rows;
                }                   
                else
                {
                    // Without a header the remaining rows share the height: 5 grid rows and a
                    // height of 2 give four body rows 0.5 high.
                    totalDy = (_rbposition.Y - _ltposition.Y)/(rows - 1);
                }                   
                switch (_tbconfig.TSettings.InnerText.HLocation)
                {
                    case TxtHLocation.LEFT:
                        alignA = TEXT_PADDING;
                        break;
                    case TxtHLocation.MIDDLE:
                        alignA = 0.5f;
                        break;
                    case TxtHLocation.RIGHT:
                        alignA = 1 - TEXT_PADDING;
                        break;
                }
                switch (_tbconfig.TSettings.InnerText.VLocation)
                {
                    case TxtVLocation.TOP:
                        alignB = TEXT_PADDING;
                        break;
                    case TxtVLocation.MIDDLE:
                        alignB = 0.5f;
                        break;
                    case TxtVLocation.BOTTOM:
                        alignB = 1 - TEXT_PADDING;
                        break;
                }
                FlexFont fFont = _tbconfig.TSettings.InnerText.TextFont;
                if (_tbconfig.TSettings.AutoSizeText)
                {
                    fFont.Size = GraphUtil.ToPt(0.6f * MathUtils.Abs(totalDy));
                }
                List<string> order = new List<string>();
                List<Point3> points = new List<Point3>();
                int rowsCount = rows;
                if (_tbconfig.TSettings.HeaderOnBtm)
                    rowsCount -= 1;
                // A slot counter for vertical placement. It starts at 1 below a top header and at
                // 0 otherwise, and rises by one per grid row drawn.
                rowText = 0;
                if (_tbconfig.TSettings.UseHeader && !_tbconfig.TSettings.HeaderOnBtm)
                    rowText = 1;

                R2DTable tparent = (R2DTable) Parent;
                for (int r = it; r < rowsCount; ++r)
                {
                    for (int c = 0; c < columns; ++c)
                    {
                        order.Add(_tbconfig.TContent[c, r] ?? string.Empty);
                        float coordIn = c == 0 ? 0 : _tbconfig.ColWidths[c - 1];
                        float coordOut = coordIn + (_tbconfig.ColWidths[c] - coordIn)*alignA;
                        points.Add(new Point3(_ltposition.X + coordOut*totalDx, _ltposition.Y + (rowText + alignB)*totalDy, 0));
                        // Data row r − it pairs with each body row, so data row 0 goes with the
                        // first row drawn. Rows past the data grid, or an invisible child, get no
                        // custom renderable.
                        if (_tbconfig.TContentData != null && r - it < _tbconfig.TContentData.GetLength(0) && Visible)
                        {
                            object[] dataArray = null;
                            int dataLen = _tbconfig.TContentData.GetLength(1);
                            dataArray = new object[dataLen];
                            for(int i = 0; i < dataLen; i++)
                            {
                                dataArray[i] = _tbconfig.TContentData[r - it, i];
                            }
                            // Room for custom content: 80% of one row of the parent's world
                            // height, passed divided by Scale.X, and 70% of the column's local
                            // width. Width 4 with edges 0.25 and 0.5 gives 1 × 0.7 = 0.7.
                            float cellHeight = (tparent.Height / rows) * 0.8f;
                            float cellWidth = 0.07f;
                            float total = _rbposition.X - _ltposition.X;
                            if (c == 0)
                            {
                                cellWidth = _tbconfig.ColWidths[c] * total;
                            }
                            else
                            {
                                cellWidth = (_ltposition.X + _tbconfig.ColWidths[c] * total) - (_ltposition.X + _tbconfig.ColWidths[c - 1] * total);
                            }
                            cellWidth *= 0.7f;
                            // The custom content is centred in the column span (factor 0.5)
                            // whatever the text alignment, on the same row line as the text.
                            Point3 cpos = new Point3(_ltposition.X + (coordIn + (_tbconfig.ColWidths[c] - coordIn) * 0.5f) * totalDx, _ltposition.Y + (rowText + alignB) * totalDy, 0);
                            float mhght;
                            float mwdth;
                            BaseTransform2DVHSyncRenderable customRenderable = ((R2DTable)Parent).GetCustomContentRenderable(cpos, r, c, dataArray, cellWidth, cellHeight / Scale.X, out mwdth, out mhght);
                            if (customRenderable != null)
                            {
                                customRenderable.Visible = Visible;
                                Add(customRenderable);
                            }
                        }
                    }
                    rowText += 1;
                }
                TransformText(order, points, fFont, _tbconfig.TSettings.InnerText.Spacing,
                    _tbconfig.TSettings.InnerText.HLocation, _tbconfig.TSettings.InnerText.VLocation,
                    ConvertAlignment(_tbconfig.TSettings.InnerText.HLocation), false);
            }

            protected override FlexFont TextFont
            {
                get { return _tbconfig.TSettings.InnerText.TextFont; }
                set { _tbconfig.TSettings.InnerText.TextFont = value; }
            }

            public float GetTextWidth(string text)
            {
                float textWidth = GraphicsLibrary.Instance.GetTextSize(this, text).X;
                if (!(textWidth > 1e-05f))
                {
                    return 0.01f;
                }
                return textWidth;
            }

            /// <summary>
            /// Like GetTextWidth but for height: measurements at or below 1e-05 are reported as
            /// 0.01.
            /// </summary>
            public float GetTextHeight(string text)
            {
                float textWidth = GraphicsLibrary.Instance.GetTextSize(this, text).Y;
                if (!(textWidth > 1e-05f))
                {
                    return 0.01f;
                }
                return textWidth;
            }
            public override void FlipPoints(FlipMethod flip, Point3 center)
            {
                
            }
            #endregion

        }

        /// <summary>
        /// Base for single-line texts outside the grid. Derived classes supply the text, colour,
        /// font, Y and alignment; this class computes the anchor, draws the text and gives a
        /// bounding box centred on the anchor.
        /// </summary>
        [Serializable]
        public abstract class R2DTableOuterTextBase : R2DTableTextBase
        {
            #region Properties

            protected abstract FlexColor TextColor { get; }
            protected abstract string Text { get; }
            protected abstract float YPosition { get; }
            protected abstract TxtHLocation HorizontalAlignment { get; }

            #endregion

            #region Constructors

            protected R2DTableOuterTextBase()
            {
                
            }

            protected R2DTableOuterTextBase(Point3 topPosition, Point3 bottomPosition, TableConfiguration tableConfig)
                : base(topPosition, bottomPosition, tableConfig)
            {
            }

            #endregion

            #region Methods
            public Point3 GripPoint
            {
                get { return TextPosition; }
            }

            /// <summary>
            /// LEFT puts the text centre half a text width in from the left edge, RIGHT half a
            /// width in from the right edge, and anything else centres it between the corners. Left
            /// edge 1 and text width 0.4 give X 1.2.
            /// </summary>
            private Point3 TextPosition
            {
                get
                {
                    switch (HorizontalAlignment)
                    {
                        case TxtHLocation.LEFT:
                            Vector3 leftTextSize = TextUtils.GetTextSize(Text, TextFont.GetFont());
                            return new Point3(_ltposition.x + leftTextSize.x * 0.5f, YPosition, 0);
                        case TxtHLocation.RIGHT:
                            Vector3 rightTextSize = TextUtils.GetTextSize(Text, TextFont.GetFont());
                            return new Point3(_rbposition.x - rightTextSize.x * 0.5f, YPosition, 0);
                        default:
                            return new Point3(0.5f * (_ltposition.x + _rbposition.x), YPosition, 0);
                    }
                }
            }

            protected override void Create()
            {
                _tbconfig = GetTableConfig();
                _Color = TextColor;
                TransformText(Text, TextPosition, TextFont);
            }

            /// <summary>
            /// A box of the measured text size centred on the anchor; BoundingBox applies the net
            /// transform to it, and the table's own box joins the result.
            /// </summary>
            public override Box BoundingBoxLocal
            {
                get
                {
                    Vector3 txtSize = GraphicsLibrary.Instance.GetTextSize(this, Text);
                    txtSize *= 0.5f;
                    Box bbox = new Box((Point3)(-txtSize), (Point3)txtSize);
                    bbox.Translate((Vector3)TextPosition);
                    return bbox;
                }
            }

            public override Box BoundingBox
            {
                get
                {
                    Box localbox = BoundingBoxLocal;
                    Matrix4 transform = this.GetNetTransform(false);
                    return transform * localbox;
                }
            }

            #endregion
        }

        [Serializable]
        [SerializedClass("r2_tablecaption")]
        public class R2DTableCaption : R2DTableOuterTextBase
        {
            #region Constructors

            public R2DTableCaption()
            {

            }

            public R2DTableCaption(Point3 topPosition, Point3 bottomPosition, TableConfiguration tableConfig)
                : base(topPosition, bottomPosition, tableConfig)
            {
            }
            #endregion

            #region Methods

            protected override FlexFont TextFont
            {
                get { return _tbconfig.TSettings.CaptionText.TextFont; }
                set { _tbconfig.TSettings.CaptionText.TextFont = value; }
            }

            protected override FlexColor TextColor
            {
                get { return _tbconfig.TSettings.CaptionText.Color; }
            }

            /// <summary>
            /// Returns empty text when UseCaption is off, so the child remains but shows no
            /// caption.
            /// </summary>
            protected override string Text
            {
                get
                {
                    return _tbconfig.TSettings.UseCaption ? _tbconfig.Caption : string.Empty;
                }
            }

            /// <summary>
            /// The caption grip handler keeps CaptionDist at zero or above, so a dragged caption
            /// sits at or above the top edge.
            /// </summary>
            protected override float YPosition
            {
                get { return _ltposition.y + _tbconfig.CaptionDist; }
            }

            protected override TxtHLocation HorizontalAlignment
            {
                get { return _tbconfig.TSettings.CaptionText.HLocation; }
            }

            public override void FlipPoints(FlipMethod flip, Point3 center)
            {
                
            }
            #endregion
        }

        [Serializable]
        [SerializedClass("r2_tablenote")]
        public class R2DTableNote : R2DTableOuterTextBase
        {
            #region Constructors

            public R2DTableNote()
            {

            }

            public R2DTableNote(Point3 topPosition, Point3 bottomPosition, TableConfiguration tableConfig) :
                    base(topPosition, bottomPosition, tableConfig)
            {
            }

        #endregion
            #region Methods

            protected override FlexFont TextFont
            {
                get { return _tbconfig.TSettings.NoteText.TextFont; }
                set { _tbconfig.TSettings.NoteText.TextFont = value; }
            }

            protected override FlexColor TextColor
            {
                get { return _tbconfig.TSettings.NoteText.Color; }
            }

            /// <summary>
            /// Returns empty text when UseNote is off, so the child remains but shows no note.
            /// </summary>
            protected override string Text
            {
                get
                {
                    return _tbconfig.TSettings.UseNote ? _tbconfig.Note : string.Empty;
                }
            }

            /// <summary>
            /// The note grip handler keeps NoteDist at zero or below, so a dragged note sits at or
            /// below the bottom edge.
            /// </summary>
            protected override float YPosition
            {
                get { return _rbposition.y + _tbconfig.NoteDist; }
            }

            protected override TxtHLocation HorizontalAlignment
            {
                get { return _tbconfig.TSettings.NoteText.HLocation; }
            }

            public override void FlipPoints(FlipMethod flip, Point3 center)
            {
                
            }
            #endregion
        }
        #endregion
    }
}
