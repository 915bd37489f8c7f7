/*
 * A bend highlighting switch, with a read-only physical and a settable required minimum bend
 * radius.
 */
namespace QUADATO.Harness.Graphics.Interfaces
{
    interface IBendCheckingRnd
    {
        bool BendHighlighting { get; set; }
        float MinBendRadiusPhysical { get; }
        float MinBendRadiusRequired { get; set; }

    }
}
