/*
 * Window type with no behaviour of its own; Awake only defers to WindowBase.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UITouristInShopInterface : WindowBase {
    protected override void Awake() {
        base.Awake();
    }
}
