/*
 * Shows a purchase prompt with a localized title and text and a set of items, and keeps the
 * payment callbacks. OkButtonClick closes the prompt and passes the stored items, tag, object and
 * callbacks to Payment.Pay.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;
using UnityEngine.UI;

public class UIDefaultNeedItem : UINeedBuyItem {

    public Text title;
    public Text text;
    private Payment.EventHandler onPayAccepted;
    private Payment.EventHandler onPayDeclined;
    IList<Item> items = new List<Item>();

    public void Set(IList<Item> _items, Payment.EventHandler _onPayAccepted, Payment.EventHandler _onPayDeclined, string titleTag, string textTag, StatisticTag pStatisticTag, GameObject pObj)
    {
        bool shown = IsOpened;
        Open();
        // myTag and myObj are inherited and are read again in OkButtonClick.
        myTag = pStatisticTag;
        myObj = pObj;
        title.text = Language.Get(titleTag);
        text.text = Language.Get(textTag);
        items = _items;
        onPayAccepted = _onPayAccepted;
        onPayDeclined = _onPayDeclined;

        // Added once a showing (OnClose removes it); it calls the latest Set's decline callback.
        if (!shown) closeButton.onClick.AddListener(() =>
        {
            if (onPayDeclined != null)
            {
                onPayDeclined();
            }
        });

        SetItems(items, pStatisticTag, pObj);
    }

    public override void OkButtonClick() {
        Close();
        // Close is called before Payment.Pay, and the callbacks are the ones from the most recent
        // Set.
        Payment.Pay(items, myTag, onPayAccepted, onPayDeclined, myObj);
    }
}
