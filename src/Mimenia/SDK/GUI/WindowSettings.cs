using System;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// How a window shows. Without flags a window gets the dark backdrop under it.
    /// </summary>
    [Flags]
    public enum WindowSettings
    {
        None = 0,
        // A hint over the game rather than a window: no backdrop, left out of AnyWindowsOpened(true)
        // and CloseAllWindows(false).
        Popup = 1,
        // Opens over another window; the tutorial hint stays open for it.
        Secondary = 2,
        HideDarkBack = 4,
        UseTransparentBack = 8,
        UseVignetteBack = 16,
        AllowZoom = 32,
        HideMainUI = 64,
        // Its opening does not close or hide the rest of the interface (tutorial hint, quest list,
        // quest notification).
        NoCloseallOnOpen = 0x100
    }
}
