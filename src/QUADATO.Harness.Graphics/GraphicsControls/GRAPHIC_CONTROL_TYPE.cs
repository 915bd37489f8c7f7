/*
 * Kinds of graphics control, numbered implicitly from Type_3D_Lib = 0 to Type_2D_CableDrawing = 5.
 */
namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public enum GRAPHIC_CONTROL_TYPE
    {
        Type_3D_Lib,
        Type_2D_Lib,
        Type_2D_Nail,
        Type_3D_Workspace,
        Type_3D_Workdesk,
        Type_2D_CableDrawing
    }
}
