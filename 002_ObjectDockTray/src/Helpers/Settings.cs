/*
 * Reads and writes tray settings through SettingsHelp. These are an Initialized flag under a
 * Settings subkey and the pending command parameters, stored both as a string array and as one
 * flat command-line string. Server reads the parameters when its custom messages arrive and then
 * clears them through these same setters.
 */
using System;
using Microsoft.Win32;

namespace ObjectDockTray.Helpers
{
    public static class Settings
    {
        public static Boolean Initialized

        {
            get { return SettingsHelp.LoadCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray\\Settings", "Initialized", false); }
            set { SettingsHelp.SaveCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray\\Settings", "Initialized", value); }
        }

		public static string[] PassedParameters

		{
            get { return SettingsHelp.LoadCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "PassedParameters", new string[0]); }
            set
            {
                // A null or empty value deletes the stored value instead of writing an empty one,
                // so the next read falls back to the empty-array default.
                if (value == null || value.Length == 0)
                    SettingsHelp.DeleteValueCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "PassedParameters");
                else
                    SettingsHelp.SaveCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "PassedParameters", value);
            }
		}

        public static string PassedParametersFlat

        {
            get { return SettingsHelp.LoadCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "PassedParametersFlat", ""); }
            set
            {
                // As with the array form, null or "" deletes the value, so the getter then returns
                // its "" default.
                if (value == null || value.Length == 0)
                    SettingsHelp.DeleteValueCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "PassedParametersFlat");
                else
                    SettingsHelp.SaveCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "PassedParametersFlat", value);
            }
        }
    }
}
