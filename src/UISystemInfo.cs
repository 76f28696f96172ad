/*
 * Window that shows a block of text. Show opens it and writes the given string into infoText, and
 * Awake binds the close button once.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UISystemInfo : WindowBase
{
    [SerializeField] private Button closeButton;
    [SerializeField] private Text infoText;

    void Awake()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
    }

    public void Show(string pInfo)
    {
        Open();
        infoText.text = pInfo;
    }
}
