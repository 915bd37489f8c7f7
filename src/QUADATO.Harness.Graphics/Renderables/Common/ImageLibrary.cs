using System.Collections.Generic;

using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	/// <summary>
	/// Image library. Container keeps all images and counts their references.
	/// </summary>
	public class ImageLibrary : BaseRenderable_NI
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key"></param>
		public ImageLibrary(long key): base(key)
		{
		}

		///<summary>Enumerates all image renderables</summary>
		IEnumerable<Image> Images
		{
			get
			{
				foreach (var r in Children)
				{
					// Children that are not an Image are yielded as null, since the cast uses
					// "as".
					yield return r as Image;
				}
			}
		}

		///<summary>Locates image according to its name.</summary>
		Image this[string name]
		{
			get
			{
				// Copies the children and scans them in order on every lookup. Gives the first
				// image with that name, or null when none matches.
				return new List<Image>(Images).Find(image => image.Name == name);
			}
		}

		///<summary>Adds new image (if it was not already in it)</summary>
		///<param name="image">New Image to contain</param>
		public void AddImage(Image image)
		{
			// A name already present is ignored, so the first image added under a name is kept.
			// Adding does not touch RefCount.
			if (image != null && this[image.Name] == null)
				Add(image);
		}

		///<summary>Ref image</summary>
		///<param name="name">Name of image to reference</param>
		public void RefImage(string name)
		{
			Image found = this[name];
			if(found != null)
			{
				// An unknown name is ignored without an error.
				found.RefCount++;
			}
		}

		///<summary>Unrefs and maybe remove image</summary>
		///<param name="name">Name of image to unreference</param>
		public void UnrefImage(string name)
		{
			Image found = this[name];
			if (found != null)
			{
				int r = --found.RefCount;
				if (r <= 0)
				{
					// Removed before it is disposed, so later lookups by name can no longer find
					// the disposed image.
					Remove(found);
					found.Dispose();
				}
			}
		}

		///<summary>Returns true, if renderable with specified name exists in image lib</summary>
		///<param name="name">Name of image to test</param>
		///<returns>True, if exists</returns>
		public bool ContainsImage(string name)
		{
			Image found = this[name];
			return found != null;
		}

		///<summary>Gets image width (by name)</summary>
		///<param name="name">Image name</param>
		///<returns>Width</returns>
		public int GetImageWidth(string name)
		{
			Image found = this[name];
			if (found != null)
				return found.Width;
			// An unknown name gives 0, so callers cannot tell a missing image from a zero-width
			// one.
			return 0;
		}

		///<summary>Gets image height (by name)</summary>
		///<param name="name">Image name</param>
		///<returns>Height</returns>
		public int GetImageHeight(string name)
		{
			Image found = this[name];
			if (found != null)
				return found.Height;
			return 0;
		}
	}
}
