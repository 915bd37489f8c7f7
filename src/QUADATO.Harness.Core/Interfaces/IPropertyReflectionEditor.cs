namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An editor that shows and edits the properties of objects found by reflection (a property grid).
    /// </summary>
    public interface IPropertyReflectionEditor
    {
    }
}
