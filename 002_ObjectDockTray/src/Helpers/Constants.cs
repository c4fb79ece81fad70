/*
 * Registry key paths under HKEY-style SOFTWARE roots used by the tray for settings.
 */
namespace ObjectDockTray.Helpers
{
    public static class Constants
    {
        public static class Registry
        {
            public const string Jalmetro = @"SOFTWARE\Jalmetro";
            public const string ODTray = @"SOFTWARE\Jalmetro\ObjectDock\Tray";
        }
    }
}
