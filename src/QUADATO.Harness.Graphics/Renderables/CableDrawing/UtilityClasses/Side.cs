/*
 * SIDE1 aliases Side1, so both equal 0 and cannot both label cases in one switch.
 */
namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses
{
    public enum Side { Side1, Side2, SIDE1 = Side1 }
}
