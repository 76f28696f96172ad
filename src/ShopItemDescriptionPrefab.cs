/*
 * Describes one line of a shop item's description, made of an optional icon and a text. Each Init
 * overload fills it for one kind of value, such as a signed change, a plain count, free text, a
 * people count or a percent bonus. Only the people-count overload shows maxText.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK;

public class ShopItemDescriptionPrefab : ItemPrefab
{
    [SerializeField]
    protected Text maxText;

    public void Init(Sprite sprite, int count, bool up)
    {
        image.enabled = true;
        image.sprite = sprite;
        // up true shows "+5" and false shows "-5" for a count of 5.
        countText.text = up ? "+" + count : "-" + count;
        maxText.enabled = false;
    }

    public void Init(Sprite sprite, int count)
    {
        image.enabled = true;
        image.sprite = sprite;
        countText.text = count.ToString();
        maxText.enabled = false;
    }

    public void Init(Sprite sprite, string text)
    {
        image.enabled = true;
        image.sprite = sprite;
        countText.text = text;
        maxText.enabled = false;
    }

    public void Init(string text)
    {
        // Hides the icon. maxText keeps whatever state an earlier Init left.
        image.enabled = false;
        countText.text = text;
    }

    public void Init(int count, bool plus = false)
    {
        image.enabled = true;
        image.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
        maxText.enabled = true;
        // With plus false, a count of 3 shows "+3". With plus true, it shows just "3".
        countText.text = plus ? count.ToString() : "+" + count;
    }

    internal void Init(Icons icon, int showBonus)
    {
        image.enabled = true;
        image.sprite = icon.GetSprite();
        countText.text = "+" + showBonus + "%";
        maxText.enabled = false;
    }
    public void Init(Item component, bool showCount = true)
    {
        // Changes only the label's visibility, not its text, so the count shown is whatever was
        // set before.
        countText.enabled = showCount;
        image.enabled = true;
        image.sprite = component.Data.icon;
    }
}
