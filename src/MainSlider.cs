/*
 * Sets an image's width to a clamped fraction of the width it had at Start. Values set before
 * Start are stored and applied then; for example, 0.25 on a 200-wide image gives 50.
 */
using UnityEngine;

public class MainSlider : MonoBehaviour
{
    public RectTransform Image;

    private bool isInitialized;

    private float width;
    private float height;
    private float fillAmount;

    private void Start()
    {
        width = Image.rect.width;
        height = Image.rect.height;

        isInitialized = true;
        value = fillAmount;
    }

    public float value
    {
        set
        {
            fillAmount = Mathf.Clamp01(value);
            if (!isInitialized) return;
            Image.sizeDelta = new Vector2(width * fillAmount, height);
        }
    }
}
