using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Common;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.NonInclude;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Base manipulator - show/hide</summary>
	public class BaseManipulator_NI : BaseTransformRenderable_NI, IManipulator
	{
		///<summary>Constructor without key.</summary>
		public BaseManipulator_NI()
		{
			// Without a key, Init and MakeNonScalable are deferred to the first Update.
			_nokey = true;
		}

		///<summary>Constructor with key.</summary>
		public BaseManipulator_NI(long key)
			: base(key)
		{
			Init();

			GraphicsLibrary.Instance.MakeNonScalable(this);
		}

		///<summary>Secondary constructor</summary>
		protected virtual void Init()
		{
			_Selectable = false;
			__raiseevents = false;
			_TreeNodeVisible = false;
			_CurrentContent = GRAPH_TYPE.DEFAULT;
		}

		bool _nokey;
		bool loaded;

		///<summary>Updates internal scene representation if dirty</summary>
		///<param name="recurse">Recurse upwards</param>
		///<param name="recurseChildren">Recurse down the tree</param>
		///<param name="doDirty">Attempt to do dirty-update on all the path up and down the tree</param>
		public override void Update(bool recurse, bool recurseChildren, bool doDirty)
		{
			base.Update(recurse, recurseChildren, doDirty);

			// Init runs only once for a keyless manipulator, because the loaded flag guards it.
			// MakeNonScalable is applied again on every update.
			if (_nokey)
			{
				if (!loaded)
				{
					loaded = true;
					Init();
				}

				GraphicsLibrary.Instance.MakeNonScalable(this);
			}
		}

		bool _Visible;
		///<summary>Visivility</summary>
		public bool Visible
		{
			// Visibility is only stored here; nothing in the scene is changed.
			get { return _Visible; }
			set
			{
				_Visible = value;
			}
		}
	}
}
