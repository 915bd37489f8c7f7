/*
 * Lists bitmap images, tagged for persistence under the name "images".
 */
using QUADATO.Harness.Common.Persistence;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics
{
	[SerializedClass("images")]
	public class ImageCollection : List<QUADATO.Harness.Graphics.Textures.BitmapImage>
	{
		private ImageCollection()
		{ }

		/// <summary>
		/// The only public way to build one; it copies the given sequence, keeping its order.
		/// </summary>
		public ImageCollection(IEnumerable<QUADATO.Harness.Graphics.Textures.BitmapImage> data) : base(data)
		{ }
	}
}
