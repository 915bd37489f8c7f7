using QUADATO.Harness.Graphics.LoadContext;

namespace QUADATO.Harness.Graphics.Renderables
{
    /// <summary>
    /// Creation parameters that hold only a loading context (the one of a loaded node).
    /// </summary>
    public class LoadingContextParams : IRenderableParams
    {
        /// <summary>Creates the parameters for the given context.</summary>
        public LoadingContextParams(LoadingContext context)
        {
            LoadingContext = context;
        }

        /// <summary>The loading context.</summary>
        public LoadingContext LoadingContext { get; }
    }
}
