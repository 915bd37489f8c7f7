namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// Access to the application settings: global, common and unit settings.
    /// </summary>
    public static class Settings
    {
        private static readonly GlobalSettings _global = new GlobalSettings();
        private static readonly CommonSettings _common = new CommonSettings();
        private static readonly UnitSettings _units = new UnitSettings();

        /// <summary>
        /// The global settings.
        /// </summary>
        public static GlobalSettings Global
        {
            get { return _global; }
        }

        /// <summary>
        /// The settings common to all views (manipulators, names, colours).
        /// </summary>
        public static CommonSettings Common
        {
            get { return _common; }
        }

        /// <summary>
        /// The units in which values are shown.
        /// </summary>
        public static UnitSettings GetUnits()
        {
            return _units;
        }
    }
}
