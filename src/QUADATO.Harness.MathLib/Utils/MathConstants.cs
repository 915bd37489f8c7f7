namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Fixed sizes of drawing elements (model units, meters).
    /// </summary>
    public static class MathConstants
    {
        /// <summary>How far extension lines of a dimension run past the dimension line.</summary>
        public const float DIM_PADDING = 0.002f;
        /// <summary>Length of a dimension arrow head.</summary>
        public const float DIM_ARROW_LENGTH = 0.003f;
        /// <summary>Half opening angle of a dimension arrow head (radians).</summary>
        public const float DIM_ARROW_HALF_ANGLE = 0.2618f;
    }
}
