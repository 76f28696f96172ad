/*
 * Tourist shop upgrade window. Awake binds the close button to Close and four option buttons
 * (tourist, coins, experience and service time) to their handlers, then runs WindowBase's Awake.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeTouristShopInterface : WindowBase {
    [SerializeField] Button closeButton;
    [SerializeField] Button touristButton;
    [SerializeField] Button coinsButton;
    [SerializeField] Button expirienceButton;
    [SerializeField] Button serviceTimeButton;
    protected override void Awake() {
        closeButton.onClick.AddListener(CloseWindow);
        touristButton.onClick.AddListener(AddTourist);
        coinsButton.onClick.AddListener(AddCoins);
        expirienceButton.onClick.AddListener(AddExpirience);
        serviceTimeButton.onClick.AddListener(ReduceServiceTime);
        base.Awake();
    }
    void CloseWindow() {
        Close();
    }
    void AddTourist() {
    }
    void AddCoins() {
    }
    void AddExpirience() {
    }
    void ReduceServiceTime() {
    }
}
