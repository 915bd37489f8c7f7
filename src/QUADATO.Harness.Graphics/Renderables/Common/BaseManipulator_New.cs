/*
 * Base for manipulators built from renderable params: the params go to the base constructor and
 * then to Init, which turns off selection, event raising and tree-node display, and every set of
 * Visible notifies the scene node.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Serialization;
using QUADATO.Harness.Common;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.Core.Serialization.Interfaces;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Base manipulator - show/hide</summary>
	public class BaseManipulator_New: BaseTransformRenderable_New, IManipulator
	{
		 bool _Visible;

		///<summary>Constructor.</summary>
		///<param name="param">Specification params</param>
		public BaseManipulator_New(IRenderableParams param)
			: base(param)
		{
			// Init is virtual and called here, so a derived override runs before the derived
			// constructor's own body.
			Init(param);
		}

		///<summary>Secondary constructor</summary>
		protected virtual void Init(IRenderableParams p)
		{
			_Selectable = false;
			__raiseevents = false;
			_TreeNodeVisible = false;
		}

		///<summary>Visivility</summary>
		public bool Visible
		{
			get { return _Visible; }
			set
			{
				_Visible = value;
				_SceneNode.RaisePropertyChanged("Visibility");
			}
		}
	}
}
