namespace QUADATO.Harness.Common.IoC
{
    /// <summary>
    /// How long an instance handed out by <see cref="SimpleIoCContainer"/> lives.
    /// </summary>
    public enum LifeDefinition
    {
        /// <summary>A new instance on every request.</summary>
        PerResolve,
        /// <summary>One instance, created on the first request and handed out again.</summary>
        Singleton
    }
}
