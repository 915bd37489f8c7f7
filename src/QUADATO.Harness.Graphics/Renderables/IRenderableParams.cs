/*
 * A parameter object exposing a LoadingContext.
 */
namespace QUADATO.Harness.Graphics.Renderables
{
    public interface IRenderableParams
    {
        QUADATO.Harness.Graphics.LoadContext.LoadingContext LoadingContext { get; }
    }
}
