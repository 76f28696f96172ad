/*
 * Window that renames the city: OK sends the input field's text to CityBillboard and closes, while
 * the close button only closes.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

public class BillboardInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private InputField inputField;

    private void RenameCity()
    {
        var newName = inputField.text;
        CityBillboard.Instance.SetCityName(newName);
        Close();
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        okButton.onClick.AddListener(RenameCity);
        base.OnOpen();
    }

    public override void OnClose()
    {
        // OnOpen adds listeners on every open, so all are removed here, otherwise a reopened
        // window would run each handler twice.
        closeButton.onClick.RemoveAllListeners();
        okButton.onClick.RemoveAllListeners();
        base.OnClose();
    }

    internal static void Show()
    {
        GUIManager.Instance.GetWindow<BillboardInterface>().Open();
    }
}
