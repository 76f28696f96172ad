using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Purchase confirmation for a list of items with localized title and text.
/// </summary>
public class UIDefaultNeedItem : UINeedBuyItem {

    public Text title;
    public Text text;
    private Payment.EventHandler onPayAccepted;
    private Payment.EventHandler onPayDeclined;
    IList<Item> items = new List<Item>();

    public void Set(IList<Item> _items, Payment.EventHandler _onPayAccepted, Payment.EventHandler _onPayDeclined, string titleTag, string textTag, StatisticTag pStatisticTag, GameObject pObj)
    {
        Open();
        myTag = pStatisticTag;
        myObj = pObj;
        title.text = Language.Get(titleTag);
        text.text = Language.Get(textTag);
        items = _items;
        onPayAccepted = _onPayAccepted;
        onPayDeclined = _onPayDeclined;

        // Added on every Set call, so reopening stacks decline callbacks on the close button.
        closeButton.onClick.AddListener(() =>
        {
            if (_onPayDeclined != null)
            {
                _onPayDeclined();
            }
        });

        SetItems(items, pStatisticTag, pObj);
    }

    /// <summary>
    /// Closes first, then pays with the stored items and callbacks.
    /// </summary>
    public override void OkButtonClick() {
        Close();
        Payment.Pay(items, myTag, onPayAccepted, onPayDeclined, myObj);
    }
}
