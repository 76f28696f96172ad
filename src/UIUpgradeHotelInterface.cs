/*
 * Upgrade window whose Awake binds the close button to Close and the upgrade button to
 * UpgradeHotel, then runs WindowBase's own Awake.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeHotelInterface : WindowBase {
    [SerializeField] Button closeButton;
    [SerializeField] Button upgradeButton;

    protected override void Awake() {
        closeButton.onClick.AddListener(CloseWindow);
        upgradeButton.onClick.AddListener(UpgradeHotel);
        base.Awake();
    }
    void CloseWindow() {
        Close();
    }
    void UpgradeHotel() {
    }
}
