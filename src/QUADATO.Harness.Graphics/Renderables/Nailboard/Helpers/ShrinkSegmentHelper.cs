/*
 * Holds three indices: a start and an end index of segment info, plus the index of a shrink
 * segment info. The value -1 means unset.
 */
namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers
{
	public class ShrinkSegmentHelper
	{
		#region Private Attributes

		private int _start;
		private int _end;
		private int _shrinkIdx;

		#endregion

		#region Accessors

		public int SegmentInfoStartIdx { get => _start; set => _start = value; }
		public int SegmentInfoEndIdx { get => _end; set => _end = value; }
		public int ShrinkSegmentInfoIdx { get => _shrinkIdx; set => _shrinkIdx = value; }

		#endregion

		#region Constructors

		/// <summary>
		/// Start and end stay at -1 until they are set through their properties. Only the shrink
		/// index comes from the argument.
		/// </summary>
		public ShrinkSegmentHelper(int index) { _start = _end = _shrinkIdx = -1; ShrinkSegmentInfoIdx = index; }

		#endregion
	}
}
