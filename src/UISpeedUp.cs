/*
 * Holds a speed-up window that wires its button to SpeedUp in Awake, and a button component that
 * publishes itself as Current and raises OnShow or OnHide when it is enabled or disabled.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UISpeedUp : WindowBase
{
    [SerializeField] private Button speedUpButton;

    protected override void Awake()
    {
        speedUpButton.onClick.AddListener(SpeedUp);
        base.Awake();
    }

    private void SpeedUp()
    {
        
    }
}

public class UISpeedUpButton : MonoBehaviour
{
    public static Action OnShow;
    public static Action OnHide;

    public static UISpeedUpButton Current { get; private set; }

    private void OnEnable()
    {
        // The most recently enabled instance is Current; disabling any instance sets it to null.
        Current = this;
        OnShow.Execute();
    }

    private void OnDisable()
    {
        Current = null;
        OnHide.Execute();
    }
}
