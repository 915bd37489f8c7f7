namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Side from which a link hooks up onto a renderable.
    /// </summary>
    public enum HookUpOption
    {
        LeftInput,
        RightInput
    }
}
