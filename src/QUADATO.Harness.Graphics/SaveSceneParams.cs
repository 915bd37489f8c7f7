/*
 * Holds the parameters for saving a scene to a file. ByFilename picks the type from the path:
 * paths ending in "png" become SaveScreenshotParams, with an image size fitted to the global
 * maximum image width and the requested aspect ratio. Any other path only carries the file name.
 */
using System;
using System.Drawing;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Settings;

namespace QUADATO.Harness.Graphics
{
	public class SaveSceneParams
	{
		readonly string _filepath;

		public static SaveSceneParams ByFilename(string fpath, RenderMode renderMode, CameraBase camera = null)
		{
			// Size.Empty gives a ratio of 0f/0f, which is NaN, so a png path gets an empty
			// screenshot size.
			return ByFilename(fpath, Size.Empty, renderMode, camera);
		}

		public static SaveSceneParams ByFilename(string fpath, Size size, RenderMode renderMode, CameraBase camera = null)
		{
			// The match is case-insensitive and has no dot, so "a.PNG" matches and so does
			// "shotpng".
			if (!fpath.EndsWith("png", true, System.Globalization.CultureInfo.CurrentCulture))
			{
				return new SaveSceneParams(fpath);
			}
			else
			{
				return new SaveScreenshotParams(fpath, camera,
					(float)size.Width / (float)size.Height, renderMode);
			}
		}

		public SaveSceneParams(string filepath)
		{
			_filepath = filepath;
		}

		public string FileName
		{
			get
			{
				return _filepath;
			}
		}
	}

	public class SaveScreenshotParams : SaveSceneParams
	{
		readonly System.Drawing.Size _size;
		readonly CameraBase _cam;
		readonly RenderMode _renderMode;

		public SaveScreenshotParams(string filepath,
			CameraBase camera, float widthToHeightRatio, RenderMode renderMode) : base(filepath)
		{
			// Fits the longer side to MaxSize. With MaxSize 1000 and ratio 2, height is 500 and
			// width is 1000. With ratio 0.5, height 2000 is clamped to 1000 and width becomes 500.
			int maxSize = MaxSize;
			int sceneHeight = (int)(maxSize / widthToHeightRatio);
			if (sceneHeight > MaxSize)
			{
				sceneHeight = MaxSize;
			}

			int sceneWidth = (int)(sceneHeight * widthToHeightRatio);
			if (sceneWidth > MaxSize)
			{
				sceneWidth = MaxSize;
			}

			// A ratio that is zero, negative, NaN or infinite yields Size.Empty, and the
			// arithmetic above is discarded.
			_size = widthToHeightRatio > 0 && !float.IsInfinity(widthToHeightRatio) ? new System.Drawing.Size(sceneWidth, sceneHeight) : System.Drawing.Size.Empty;

			_cam = camera;
			_renderMode = renderMode;
		}

		/// <summary>
		/// Read from global settings on every access, so each construction uses the current value.
		/// </summary>
		private int MaxSize => QUADATO.Harness.Core.Settings.Settings.Global.MaxImageWidth;

		public System.Drawing.Size Size
		{
			get
			{
				return _size;
			}
		}

		public CameraBase Camera
		{
			get
			{
				return _cam;
			}
		}

		public RenderMode RenderMode
		{
			get
			{
				return _renderMode;
			}
		}
	}
}
