/*
 * Extends the base symbol pin with three serialized values: an assembly member ID and flags
 * marking the pin as a super pin or a virtual pin. The properties only get and set their fields,
 * with no update requests, and both constructors just defer to the base.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serialized.SerializedClass("r2dasssmbpin")]
    public class R2DAssemblySymbolPin : R2DSymbolPin
    {
        [Serialized("cnnm")]
        protected string _assemblyMemberID;

        /// <summary>
        /// Neither constructor assigns these fields, so both flags start false and the ID starts
        /// null.
        /// </summary>
        [Serialized("issp")]
        protected bool _isSuperPin;

        [Serialized("isvp")]
        protected bool _isVirtualPin;

        public R2DAssemblySymbolPin()
        {
        }

        public R2DAssemblySymbolPin(string pinId, Point3 center, float size, float angle, float scale, bool register, Pin2DShape shape = Pin2DShape.Line1LShape)
            : base(pinId, center, size, angle, scale, register, shape)
        {
        }

        public string AssemblyMemberID
        {
            get => _assemblyMemberID;
            set => _assemblyMemberID = value;
        }

        public bool IsSuperPin
        {
            get => _isSuperPin;
            set => _isSuperPin = value;
        }

        public bool IsVirtualPin
        {
            get => _isVirtualPin;
            set => _isVirtualPin = value;
        }        
    }
}
