/*
 * Shows a reusable dialog with a title, a text, an optional list of items and any number of
 * configured buttons. Init fills these from pooled elements. Each dialog button clears the pending
 * close actions, runs its own action and then closes the window. Buttons flagged CallOnClose also
 * add their action to onClose, so closing by the corner button runs it too. Static Show opens the
 * window at once, and ShowQueued defers it through the GUI manager's queue.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UIDialog : WindowBase
{
    public Text TitleText;
    public Text DialogText;

    public GroupLayoutPool Buttons;
    [SerializeField]
    protected GUIList itemsList;

    [HideInInspector]
    public Sprite[] ButtonSprites;

    /// <summary>
    /// Holds the CallOnClose actions; OnClose runs it and then clears it.
    /// </summary>
    private Action onClose;
    [SerializeField]
    private Button closeButton;

    public struct ButtonInfo
    {
        public string Text;
        public UnityEngine.Events.UnityAction OnPressed;
        public ButtonType Type;
        /// <summary>
        /// When set, OnPressed also runs when the dialog closes by any route other than a dialog
        /// button.
        /// </summary>
        public bool CallOnClose;

        public ButtonInfo(string _text, UnityEngine.Events.UnityAction _onPressed = null, ButtonType _type = ButtonType.Default, bool _callOnClose = false)
        {
            Text = _text;
            OnPressed = _onPressed;
            Type = _type;
            CallOnClose = _callOnClose;
        }
    }

    /// <summary>
    /// The numeric value indexes ButtonSprites, so Red (2) needs at least three sprites.
    /// </summary>
    public enum ButtonType
    {
        Default = 0,
        Blue = 1,
        Red = 2,
    }

    private void Init(string _title, string _dialog, IList<Item> _items, params ButtonInfo[] _buttons)
    {
        TitleText.text = _title;
        DialogText.text = _dialog;
        // Pooled entries are cleared and then fetched by index for reuse; each fetched element is
        // cast to ItemPrefab, so the list's elements must be of that type.
        itemsList.Clear(0);

        if (_items != null)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                var _item = (ItemPrefab)itemsList.getElement(i);
                _item.Init(_items[i].id, _items[i].Count.ToString());
            }
        }

        Buttons.Clear();
        for (int i = 0; i < _buttons.Length; i++)
        {
            var _dialogButton = Buttons.getElement(i).GetComponent<UIDialogButton>();
            // info is a copy made on each loop pass, so each lambda captures its own button's
            // values.
            var info = _buttons[i];
            if (info.CallOnClose && info.OnPressed != null)
            {
                onClose += () => info.OnPressed();
            }
            // Pooled buttons keep listeners from earlier dialogs, so these are cleared first.
            _dialogButton.Button.onClick.RemoveAllListeners();
            // onClose is cleared first, so the Close added below does not run CallOnClose actions
            // again after this button's own action.
            _dialogButton.Button.onClick.AddListener(() => { onClose = null; });
            if (info.OnPressed != null)
            {
                _dialogButton.Button.onClick.AddListener(info.OnPressed);
            }

            _dialogButton.Button.onClick.AddListener(() => { Close(); });
            _dialogButton.Image.sprite = ButtonSprites[(int)info.Type];
            _dialogButton.Text.text = info.Text;
        }

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() => { Close(); });
    }

    public override void OnClose()
    {
        onClose.Execute();
        onClose = null;
        closeButton.onClick.RemoveAllListeners();
    }

    public static void Show(string _title, string _dialog, params ButtonInfo[] _buttons)
    {
        GUIManager.Instance.OpenWindow<UIDialog>().Init(_title, _dialog, null, _buttons);
    }

    public static void Show(string _title, string _dialog, IList<Item> _items, params ButtonInfo[] _buttons)
    {
        var _dialogWindow = GUIManager.Instance.OpenWindow<UIDialog>();
        // Unlike the overload without items, this one calls Init only if the window reports itself
        // open after OpenWindow.
        if (_dialogWindow.IsOpened)
        {
            _dialogWindow.Init(_title, _dialog, _items, _buttons);
        }
    }

    public static void ShowQueued(string _title, string _dialog, params ButtonInfo[] _buttons)
    {
        GUIManager.Instance.OpenWindowQueued<UIDialog>().Init(_title, _dialog, null, _buttons);
    }

    public static void ShowQueued(string _title, string _dialog, IList<Item> _items, params ButtonInfo[] _buttons)
    {
        // Unlike the other queued overload, this queues the whole Show call rather than using
        // OpenWindowQueued.
        GUIManager.Instance.CallInQueue(() => Show(_title, _dialog, _items, _buttons));
    }
}
