/*
 * Confirmation window for moving a building entity into storage. Show gets the window from the GUI
 * manager, and Init opens it and binds the buttons. OK resets the main interface's object, adds
 * the entity to storage and closes. No resets and closes. OnOpen also binds No to a reset that
 * passes true. OnClose strips every listener, so the next Init starts with fresh bindings.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using static Mimenia.SDK.Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIMoveBuildingsInStorage : WindowBase
{
    [SerializeField]
    protected Button okButton;
    [SerializeField]
    protected Button noButton;
    [SerializeField]
    protected Image houseIcon;

    public static void Show(EntityBase entity)
    {
        GUIManager.Instance.GetWindow<UIMoveBuildingsInStorage>().Init(entity);
    }

    public virtual void Init(EntityBase entity)
    {
        Open();
        // The lambda captures this call's entity, so each Init needs its own listener.
        okButton.onClick.AddListener(() => OkButtonClick(entity));
        noButton.onClick.AddListener(Cancel);
    }

    private void Cancel()
    {
        UIMainInterface.MainInterface.StartCoroutine(UIMainInterface.MainInterface.ResetObject(false));
        Close();
    }

    public virtual void OkButtonClick(EntityBase entity)
    {
        UIMainInterface.MainInterface.StartCoroutine(UIMainInterface.MainInterface.ResetObject(false));
        Current.Entities.AddEntityInStorage(entity, false);
        Close();
    }

    public override void OnClose()
    {
        // Removing the listeners matters because Init adds a new closure on each call. Without
        // this, a later OK click would also act on entities from earlier openings.
        noButton.onClick.RemoveAllListeners();
        okButton.onClick.RemoveAllListeners();
        base.OnClose();
    }

    public override void OnOpen()
    {
        noButton.onClick.AddListener(() =>
        {
            StartCoroutine(UIMainInterface.MainInterface.ResetObject(true));
            Close();
        });
        base.OnOpen();
    }
}
