using System.Collections.Generic;
using System.Linq;

using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Core.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Configuration options</summary>
	public static class RenderableConfig
	{
		/// <summary>
		/// All switches in this class are static, so a change applies to every caller in the
		/// process.
		/// </summary>
		static bool _Generate_names = true;

		///<summary>True to Generate names</summary>
		public static bool Generate_names
		{
			get { return RenderableConfig._Generate_names; }
			set { _Generate_names = value; }
		}

		///<summary>True to Process_Dirty</summary>
		public static bool Process_Dirty = true;

		///<summary>True to Initial RegisterInHash</summary>
		public static bool InitialRegisterInHash = true;

		///<summary>True to Raise Global Events. RaiseGlobalEvents</summary>
		public static bool RaiseGlobalEvents = true;

		///<summary>True to Keep original load GUID. KeepOriginalLoadGUID</summary>
		public static bool KeepOriginalLoadGUID = false;

		///<summary>KeepOriginalLoadGUID using clause</summary>
		///<param name="val">Value to use</param>
		///<returns>Using guard</returns>
		public static UsingSetter<bool> KeepOriginalLoadGUID_Using(bool val)
		{
			// The getter and setter lambdas let UsingSetter read and write the static flag; use
			// the result in a using block.
			return UsingSetter<bool>.Set(val, () => { return KeepOriginalLoadGUID; }, b => { KeepOriginalLoadGUID = b; });
		}

		///<summary>Determines whether to raise RaiseUpdateEvent for each child on parent update</summary>
		///<remarks>Calling order of update events can be reversed. Do not TryUpdate when updating!</remarks>
		public static bool RaiseUpdateEvent = true;

		static bool _processBRep = true;

		///<summary>True to process brep. ProcessBRep</summary>
		public static bool ProcessBRep
		{
			get { return _processBRep; }
		}

		///<summary>Sets BRep precessing mode</summary>
		///<param name="newval">New mode</param>
		///<returns>Old mode</returns>
		public static bool SetBRepProcessing(bool newval)
		{
			// Returns the previous mode so a temporary change can be undone. For example,
			// SetBRepProcessing(false) returns true, and passing that value back restores the
			// mode.
			bool oldval = _processBRep;
			_processBRep = newval;
			return oldval;
		}

		///<summary>Cache for likely to be deserialized renderables (only pixel textures, so far)</summary>
		static RendDict _RenderableCache = new RendDict();

		///<summary>The renderable cache</summary>
		public static RendDict RenderableCache
		{
			get { return _RenderableCache; }
			// Assigning a new dictionary replaces the whole cache; later Find calls see only the
			// new one.
			set { _RenderableCache = value; }
		}

		///<summary>Finds renderable in the cache by id</summary>
		public static IRenderable Find(string p)
		{
			return _RenderableCache.Find(p);
		}

		///<summary>Restore parents from set of renderables</summary>
		public static void Restore(IRenderable parent, IEnumerable<IRenderable> enumerable, bool recursive)
		{
			foreach (IRenderable child in enumerable)
			{
				// The parent is set before recursing, so links are restored top-down. Recursion
				// depth follows tree depth.
				child.SetParent(parent);
				if (recursive)
					Restore(child, child.Children, true);
			}
		}
	}
}
