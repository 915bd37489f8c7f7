/*
 * Textured surface renderable that ties its image name to the image library's reference counts.
 * Assigning ImageName drops the reference on the old name and takes one on the new. A loaded
 * object, whose name arrives through serialization, takes its reference in the first BeforeCreate
 * after AfterFullLoad. Create fetches the texture, and Dispose releases the reference.
 */
using System;
using System.Linq;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Graphics.Renderables.Common;

using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	/// <summary>
	/// Base textured surface renderable, uses an image from the image library
	/// </summary>
	public abstract class TexturedRenderable : BaseTransformRenderable_NI
	{
		///<summary>Name of the image used as texture</summary>
		[Serialized("imagename")]
		protected string _imageName;

		///<summary>The flag indicating we did increase RefCount in image library</summary>
		bool _isImgRegistred;

		///<summary>Constructor</summary>
		public TexturedRenderable()
		{
			_ContentType = GRAPH_TYPE.FACE;
		}

		///<summary>Dispose pattern</summary>
		public override void Dispose()
		{
			base.Dispose();

			// Releases only a reference this object took. When two renderables share an image, its
			// count goes from 2 to 1 on the first release and to 0 on the second, at which point
			// UnrefImage removes and disposes the image.
			if (!String.IsNullOrEmpty(_imageName) && GraphicsLibrary.Instance.ImageLibrary != null && _isImgRegistred)
			{
				GraphicsLibrary.Instance.ImageLibrary.UnrefImage(_imageName);
			}
		}

		///<summary>Gets and sets image name</summary>
		public string ImageName
		{
			get { return _imageName; }
			set
			{
				if (_imageName != value)
				{
					_Color = FlexColor.Invalid;

					if (!String.IsNullOrEmpty(_imageName) && GraphicsLibrary.Instance.ImageLibrary != null && _isImgRegistred)
					{
						GraphicsLibrary.Instance.ImageLibrary.UnrefImage(_imageName);
					}

					_imageName = value;

					_TryUpdate(RenderableUpdateType.Geometry);

					if (!String.IsNullOrEmpty(_imageName) && GraphicsLibrary.Instance.ImageLibrary != null)
					{
						// RefImage ignores names that are not in the library, yet the flag below
						// is still set.
						GraphicsLibrary.Instance.ImageLibrary.RefImage(_imageName);
						_isImgRegistred = true;
					}
				}
			}
		}

		///<summary>Create va</summary>
		protected override void Create()
		{
			base.Create();

			if (_Color.Texture == null)
			{
				_Color = GraphicsLibrary.Instance.InsertTexture(_imageName);
			}
		}

		///<summary>Before Create va</summary>
		protected override void BeforeCreate()
		{
			base.BeforeCreate();

			// __loaded is set only by AfterFullLoad, so this branch takes the reference once per
			// load; clearing it afterwards keeps later rebuilds from counting again.
			if (__loaded && !String.IsNullOrEmpty(_imageName) && GraphicsLibrary.Instance.ImageLibrary != null)
			{
				GraphicsLibrary.Instance.ImageLibrary.RefImage(_imageName);
				_isImgRegistred = true;
			}

			__loaded = false;
		}

		bool __loaded = false;

		///<summary>After full load hook</summary>
		public override void AfterFullLoad()
		{
			base.AfterFullLoad();
			__loaded = true;
		}
	}
}
