namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Marks a user interface control that is created on demand by a <see cref="UIFactory.UserControlFactory"/>.
    /// </summary>
    public interface IFlexDynamicControl
    {
    }
}
