/*
 * Serializable style settings for a table: which parts are shown, sort state, border and inner
 * line styles, and text styles for header, cells, caption and note. Each field is persisted under
 * the short key in its attribute. The constructors fill defaults from a font and a color. Clone
 * makes a copy with separate style objects.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	[Serializable]
	[SerializedClass("tablesettings")]
	public class TableSettings : IWithRemovedFields
	{
		[Serialized("usehdr")]
		public bool UseHeader;

		[Serialized("autost")]
		public bool AutoSizeText;

		[Serialized("usecap")]
		public bool UseCaption;

		[Serialized("usenote")]
		public bool UseNote;

		[Serialized("srtcol")]
		public int SortColumn;

		[Serialized("srtord")]
		public SortedOrder SortOrder;

		[Serialized("dbLines")]
		public bool DrawBorderLines;

		[Serialized("diLines")]
		public bool DrawInnerLines;

		[Serialized("blines")]
		public LineStyle BorderLines;

		[Serialized("ilines")]
		public LineStyle InnerLines;

		[Serialized("htext")]
		public TextStyle HeaderText;

		[Serialized("itext")]
		public TextStyle InnerText;

		[Serialized("capttext")]
		public TextStyle CaptionText;

		[Serialized("notetext")]
		public TextStyle NoteText;

		[Serialized("hdronbtm")]
		public bool HeaderOnBtm;

		[Serialized("autofit")]
		public bool AutoFit;

		/// <summary>
		/// Handler exposed as RemovedFieldHandler. The constructor registers "srttype" with it as
		/// an int field.
		/// </summary>
		private readonly RemovedFieldHandler _removedFieldHandler;

		public IVersionDeserializer RemovedFieldHandler => _removedFieldHandler;

		/// <summary>
		/// Uses the default font and black.
		/// </summary>
		public TableSettings()
			: this(FlexFont.Default)
		{
			HeaderOnBtm = false;
		}

		public TableSettings(FlexFont defaultFont)
			: this(defaultFont, FlexColor.Black)
		{
		}

		public TableSettings(FlexFont defaultFont, FlexColor defaultColor)
		{
			UseHeader = true;
			AutoSizeText = false;
			UseCaption = false;
			UseNote = false;
			SortOrder = SortedOrder.None;
			// SortColumn −1 lies outside any column index and goes with SortOrder None.
			SortColumn = -1;
			// An Invalid color falls back to black for every line and text style.
			FlexColor color = ((defaultColor != FlexColor.Invalid) ? defaultColor : FlexColor.Black);
			BorderLines = new LineStyle();
			BorderLines.Width = 0.00035f;
			BorderLines.Pattern = LPattern.FULLLINE;
			BorderLines.Color = color;
			InnerLines = new LineStyle();
			InnerLines.Width = 0.00018f;
			InnerLines.Pattern = LPattern.FULLLINE;
			InnerLines.Color = color;
			HeaderText = new TextStyle();
			HeaderText.HLocation = TxtHLocation.Center;
			HeaderText.VLocation = TxtVLocation.Center;
			HeaderText.TextFont = defaultFont;
			HeaderText.Color = color;
			HeaderText.Spacing = FlexSpacing.Default;
			InnerText = new TextStyle();
			// Cell text is left-aligned; header, caption and note are centered.
			InnerText.HLocation = TxtHLocation.Left;
			InnerText.VLocation = TxtVLocation.Center;
			InnerText.TextFont = defaultFont;
			InnerText.Color = color;
			InnerText.Spacing = FlexSpacing.Default;
			CaptionText = new TextStyle();
			CaptionText.HLocation = TxtHLocation.Center;
			CaptionText.VLocation = TxtVLocation.Center;
			CaptionText.TextFont = defaultFont;
			CaptionText.Color = color;
			// Caption and note styles get no Spacing, unlike header and cell text.
			NoteText = new TextStyle();
			NoteText.HLocation = TxtHLocation.Center;
			NoteText.VLocation = TxtVLocation.Center;
			NoteText.TextFont = defaultFont;
			NoteText.Color = color;
			DrawInnerLines = true;
			DrawBorderLines = true;
			HeaderOnBtm = false;
			AutoFit = true;
			_removedFieldHandler = new RemovedFieldHandler();
			this.AddRemovedField("srttype", typeof(int));
		}

		/// <summary>
		/// Built through the parameterless constructor, so the copy gets its own removed-field
		/// handler. Every serialized field is then copied, with the line and text styles cloned.
		/// </summary>
		public TableSettings Clone()
		{
			return new TableSettings
			{
				UseHeader = UseHeader,
				AutoSizeText = AutoSizeText,
				UseCaption = UseCaption,
				UseNote = UseNote,
				HeaderOnBtm = HeaderOnBtm,
				SortColumn = SortColumn,
				SortOrder = SortOrder,
				DrawBorderLines = DrawBorderLines,
				DrawInnerLines = DrawInnerLines,
				BorderLines = BorderLines.Clone(),
				InnerLines = InnerLines.Clone(),
				HeaderText = HeaderText.Clone(),
				InnerText = InnerText.Clone(),
				CaptionText = CaptionText.Clone(),
				NoteText = NoteText.Clone(),
				AutoFit = AutoFit
			};
		}
	}
}
