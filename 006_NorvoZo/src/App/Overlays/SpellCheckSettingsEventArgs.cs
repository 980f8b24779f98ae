/*
 * Event data for DocumentExportSettings.SpellCheckSettingsChanged, carrying the SpellCheckSettings
 * instance that raised Changed, fixed at construction by a private setter.
 */
namespace App.Overlays
{
    internal class SpellCheckSettingsEventArgs : System.EventArgs
    {
        private SpellCheckSettings settings;

        public SpellCheckSettingsEventArgs(SpellCheckSettings settings)
        {
            this.Settings = settings;
        }

        public SpellCheckSettings Settings
        {
            get
            {
                return settings;
            }
            private set
            {
                settings = value;
            }
        }
    }
}
