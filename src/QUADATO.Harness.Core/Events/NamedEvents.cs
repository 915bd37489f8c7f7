namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Names of the application-wide events of the <see cref="EventProvider"/>. Older and newer names
    /// of the same event have the same value.
    /// </summary>
    public enum NamedEvents
    {
        /// <summary>A renderable was removed.</summary>
        RENDERER_REMOVE = 1,
        /// <summary>A renderable was removed (newer name).</summary>
        RenderableRemoved = RENDERER_REMOVE,
        /// <summary>The settings changed.</summary>
        SETTINGS_CHANGED = 2,
        /// <summary>The settings changed (newer name).</summary>
        SettingsChanged = SETTINGS_CHANGED,
        /// <summary>A graphics control was resized.</summary>
        GRAPHICS_CONTROL_RESIZED = 3,
        /// <summary>A graphics control was resized (newer name).</summary>
        Resize = GRAPHICS_CONTROL_RESIZED,
        /// <summary>The library settings changed.</summary>
        LibrarySettingsChanged = 4,
        /// <summary>The position of an object changed.</summary>
        PositionChanged = 5,
        /// <summary>The size of a window changed.</summary>
        SizeChanged = 6,
        /// <summary>An object is added to a container; data: the added objects.</summary>
        CONTAINEROBJECTADDED = 7
    }
}
