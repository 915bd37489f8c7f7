/*
 * Abstract base for shell renderables that get an orientation vector when they are built. The
 * constructor writes the rotation to the scene node. The two read-only properties expose the base
 * Rotation and the scene node's current Orientation.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	/// <summary>
	/// A oriented shell to easily create shells.
	/// </summary>
	/// <version>1.5.0</version>
	[Serializable]
	[SerializedClass("r3_oshell")]
	public abstract class R3DOrientedShell : R3DBaseShell
	{
        #region ISerializable fields

        [Serialized("ori")] // not necessary but beacuse of serialization in HarnessDrawing_v1.5.x
        protected Vector3 _oorientation;

        #endregion ISerializable fields

        protected R3DOrientedShell() : base() { }
        protected R3DOrientedShell(Vector3 rotation, bool register, IRenderableParams param) : base(param)
        {
            _SceneNode.Orientation = rotation;

            // Registration comes after the orientation is set, so a registered shell already
            // carries its rotation.
            if (register)
                Register();
        }

        public Vector3 Orientation { get { return Rotation; } }
        protected Vector3 _orientation { get { return _SceneNode.Orientation; } }
    }
}
