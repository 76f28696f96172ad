/*
 * Closes this panel as soon as any other window opens; the listener is added in OnOpen and removed
 * in OnClose, so only an open panel reacts.
 */
using Mimenia.SDK.GUI;
public class StoragePanel : WindowBase
{
    public override void OnOpen()
    {
        base.OnOpen();
        GUIManager.OnWindowOpened += GUIManager_OnWindowOpened;
    }
    private void GUIManager_OnWindowOpened(WindowBase obj)
    {
        if (obj != this)
            Close();
    }
    public override void OnClose()
    {
        base.OnClose();
        GUIManager.OnWindowOpened -= GUIManager_OnWindowOpened;
    }
}
