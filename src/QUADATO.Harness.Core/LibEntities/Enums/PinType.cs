namespace QUADATO.Harness.Core.LibEntities.Enums
{
    /// <summary>
    /// Kind of a pin (connection point) of a library part.
    /// </summary>
    public enum PinType
    {
        Unknown,
        Pin,
        Plug,
        SubjectPoint,
        ContactCoilPin,
        Function,
        Plain
    }
}
