using QUADATO.Harness.Core;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    /// <param name="OldHelper"><see cref="HELPER_TYPE"/>.</param>
    /// <param name="NewHelper"><see cref="HELPER_TYPE"/>.</param>
    public delegate void GrphCtrl2DHelperChanged(HELPER_TYPE OldHelper, HELPER_TYPE NewHelper);
}
