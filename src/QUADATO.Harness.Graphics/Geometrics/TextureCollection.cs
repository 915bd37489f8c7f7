/*
 * Lists textures, tagged for persistence under the name "textures".
 */
using QUADATO.Harness.Common.Persistence;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Geometrics
{
	[SerializedClass("textures")]
	public class TextureCollection : List<QUADATO.Harness.Graphics.Textures.Texture>
	{
		/// <summary>
		/// Private, so outside code cannot create an empty collection directly.
		/// </summary>
		private TextureCollection()
		{ }

		public TextureCollection(IEnumerable<QUADATO.Harness.Graphics.Textures.Texture> data) : base(data)
		{ }
	}
}
