namespace QUADATO.Harness.Core.Commands.Recordable.Interfaces
{
    /// <summary>
    /// Marks a command that can be recorded (and replayed).
    /// </summary>
    public interface IRecordableCommand
    {
    }
}
