/*
 * Tests whether a WindowSettings value has the NoCloseallOnOpen flag set.
 */
namespace Mimenia.SDK.GUI
{
    public static class _WindowSettingsHelper
    {
        public static bool IsNoCloseallOnOpen(WindowSettings _settings)
        {
            return (_settings & WindowSettings.NoCloseallOnOpen) != 0;
        }
    }
}
