/*
 * Control point that also carries an assembly member identifier, serialized under "amid" and
 * exposed through a plain get/set property.
 */
using QUADATO.Harness.Graphics.Renderables.CableDrawing.ControlPathPoints;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dcpin")]
    public class R2DCPin : R2DCControlPoint
    {
        [SerializedAttribute("amid")]
        protected string _assemblyMemberID;
        public string AssemblyMemberID
        {
            get { return _assemblyMemberID; }
            set { _assemblyMemberID = value; }
        }
        public R2DCPin() { }
    }
}
