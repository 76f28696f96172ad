/*
 * Text bubble with an item picture used in two modes: a bonus percentage with panes shifted left,
 * or a count with panes raised. Only count mode hides its group on camera scroll.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemBubble : TextBubble
{
    [SerializeField]
    private Image icon;

    [SerializeField]
    private SpriteRenderer iconRnd;

    [SerializeField]
    Transform panesTransform;

    internal void Set(float bonus, Sprite sprite)
    {
        if (icon != null)
        {
            icon.sprite = sprite;
        }

        if (iconRnd != null)
        {
            iconRnd.sprite = sprite;
        }

        Set(bonus);

        panesTransform.localPosition = new Vector3(-1.5f, 0, 0);

        // Drops any scroll subscription left by an earlier SetReciept on this same bubble.
        GameCamera.OnScrollBegin -= GameCamera_OnScrollBegin;
    }

    public void SetReciept(int count, Sprite sprite)
    {
        panesTransform.localPosition = new Vector3(0, 0.5f, 0);

        if (icon!=null)
        {
            icon.sprite = sprite;
        }

        if (iconRnd != null)
        {
            iconRnd.sprite = sprite;
        }

        Set(count.ToString());
        // Removing before adding keeps repeated calls from subscribing twice.
        GameCamera.OnScrollBegin -= GameCamera_OnScrollBegin;
        GameCamera.OnScrollBegin += GameCamera_OnScrollBegin;
    }

    void GameCamera_OnScrollBegin()
    {
        // Unsubscribes first so the handler fires once, and this != null uses Unity's
        // destroyed-object comparison.
        GameCamera.OnScrollBegin -= GameCamera_OnScrollBegin;
        if (this!=null && transform.parent != null)
            Bubbles.Hide(transform.parent.GetComponent<BubbleGroup>());
    }
}
