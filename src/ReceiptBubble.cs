/*
 * Count bubble with a coin sprite plus a separate item sprite in ItemIcon.
 */
using UnityEngine;

public class ReceiptBubble : ItemBubble
{
    public SpriteRenderer ItemIcon;

    internal void Set(int bonus, Sprite coinSprite, Sprite iconSprite)
    {
        ItemIcon.sprite = iconSprite;
        SetReciept(bonus, coinSprite);
    }
}
