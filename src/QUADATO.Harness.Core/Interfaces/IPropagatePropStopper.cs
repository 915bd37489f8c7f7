namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An object that stops some properties propagated from its parent from being set on it.
    /// </summary>
    public interface IPropagatePropStopper
    {
        /// <summary>Whether the propagated property <paramref name="propname"/> may be set on the object.</summary>
        bool CanSetProp(string propname);
    }
}
