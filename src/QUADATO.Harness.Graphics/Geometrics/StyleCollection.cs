/*
 * Lists styles, tagged for persistence under the name "styles".
 */
using QUADATO.Harness.Common.Persistence;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics
{
	[SerializedClass("styles")]
	public class StyleCollection : List<Style>
	{
		private StyleCollection()
		{ }

		/// <summary>
		/// A null sequence throws, as it does for List itself.
		/// </summary>
		public StyleCollection(IEnumerable<Style> data) : base(data)
		{ }
	}
}
