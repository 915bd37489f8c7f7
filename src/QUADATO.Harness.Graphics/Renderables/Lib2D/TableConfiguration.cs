/*
 * Holds a table's cell text, data, caption, note, styles and lock flags, plus its column layout.
 * ColWidths stores cumulative fractions of the table width, one per column, with the last equal to
 * 1. The first dimension of TContent is the column count. CorrectColWidths repairs the array from
 * whatever it holds, and FitColWidths rebuilds it from measured widths.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	public class TableConfiguration
	{
		public TableSettings TSettings;

		public string[,] TContent;

		public object[,] TContentData;

		public string Caption;

		public string Note;

		public float CaptionDist;

		public float NoteDist;

		public float[] ColWidths;

		public bool FitTbWidth;

		public Vector3 RealTbSize;

		public bool LockCaption;

		public bool LockContent;

		public bool LockNote;

		public TableConfiguration()
		{
		}

		/// <summary>
		/// CaptionDist, NoteDist, ColWidths and FitTbWidth are left at their defaults; headerOnBtm
		/// is not stored.
		/// </summary>
		public TableConfiguration(string[,] content, object[,] contendData, string caption, string note, TableSettings settings, bool lockCpt, bool lockCont, bool lockNote, bool headerOnBtm)
		{
			TContent = content;
			TContentData = contendData;
			TSettings = settings;
			Caption = caption;
			Note = note;
			LockCaption = lockCpt;
			LockContent = lockCont;
			LockNote = lockNote;
		}

		/// <summary>
		/// TSettings is copied with its own Clone. The arrays are shallow copies, so objects in
		/// TContentData are shared with the original.
		/// </summary>
		public virtual TableConfiguration Clone()
		{
			return new TableConfiguration
			{
				TSettings = TSettings.Clone(),
				TContent = ((TContent != null) ? ((string[,])TContent.Clone()) : null),
				TContentData = ((TContentData != null) ? ((object[,])TContentData.Clone()) : null),
				Caption = Caption,
				Note = Note,
				CaptionDist = CaptionDist,
				NoteDist = NoteDist,
				ColWidths = (float[])ColWidths.Clone(),
				FitTbWidth = FitTbWidth,
				RealTbSize = RealTbSize,
				LockCaption = LockCaption,
				LockContent = LockContent,
				LockNote = LockNote
			};
		}

		/// <summary>
		/// A null ColWidths or TContent becomes empty, and with zero columns the loops do nothing.
		/// Example: ColWidths [0.5] with 3 columns is padded by adding 1/3 to the previous entry,
		/// giving [0.5, 0.833, 1.167]. Normalising then gives about [0.43, 0.71, 1].
		/// </summary>
		public void CorrectColWidths()
		{
			if (ColWidths == null)
			{
				ColWidths = new float[0];
			}
			if (TContent == null)
			{
				TContent = new string[0, 0];
			}
			if (TContent.GetLength(0) != ColWidths.GetLength(0))
			{
				float[] array = new float[TContent.GetLength(0)];
				for (int i = 0; i < array.GetLength(0); i++)
				{
					if (i < ColWidths.GetLength(0))
					{
						array[i] = ColWidths[i];
					}
					else
					{
						array[i] = 1f / (float)TContent.GetLength(0) + ((i != 0) ? array[i - 1] : 0f);
					}
				}
				ColWidths = array;
			}
			// Keeps the entries non-decreasing. An entry smaller than the one before is replaced
			// by prev + prev / j.
			for (int j = 1; j < ColWidths.GetLength(0); j++)
			{
				if (ColWidths[j] < ColWidths[j - 1])
				{
					ColWidths[j] = ColWidths[j - 1] + ColWidths[j - 1] / (float)j;
				}
			}
			// The last entry is divided last, so every earlier entry is divided by its original
			// value.
			for (int k = 0; k < ColWidths.GetLength(0); k++)
			{
				ColWidths[k] /= ColWidths[ColWidths.GetLength(0) - 1];
			}
		}

		/// <summary>
		/// If the count of measured widths differs from the column count, this only repairs the
		/// existing layout and returns 1. Otherwise it stores running sums over the total and
		/// returns the total; for example, [2, 3, 5] gives [0.2, 0.5, 1.0] and returns 10.
		/// </summary>
		public float FitColWidths(List<float> realWidths)
		{
			float num = 0f;
			float num2 = 0f;
			if (realWidths.Count != TContent.GetLength(0))
			{
				CorrectColWidths();
				return 1f;
			}
			ColWidths = new float[TContent.GetLength(0)];
			foreach (float item in realWidths)
			{
				num += item;
			}
			for (int i = 0; i < realWidths.Count; i++)
			{
				num2 += realWidths[i];
				ColWidths[i] = num2 / num;
			}
			return num;
		}
	}
}
