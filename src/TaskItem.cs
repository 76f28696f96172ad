/*
 * One queue slot cell with two modes: a purchase button with a price, or a waiting-job cell that
 * shows either a sprite or the empty text.
 */
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.UI;

public class TaskItem : GUIItem
{
    [SerializeField]
    private Text emptyText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Button OpenClotButton;

    public void Init(System.Action onClick, int price)
    {
        // Listeners are cleared first so a reused cell runs only the latest callback.
        OpenClotButton.onClick.RemoveAllListeners();
        OpenClotButton.onClick.AddListener(() =>
        {
            onClick();
        });
       
        OpenClotButton.gameObject.SetActive(true);
        priceText.text = price.ToString();
        emptyText.enabled = false;
        image.enabled = false;
    }

    public void Init(Sprite currentSprite = null)
    {
        OpenClotButton.gameObject.SetActive(false);
        // A null sprite shows the empty text in place of the image.
        bool isEmpty = currentSprite == null;
        emptyText.enabled = isEmpty;
        image.enabled = !isEmpty;
        if (!isEmpty)
        {
            image.sprite = currentSprite;
        }
    }

}
