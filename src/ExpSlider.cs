/*
 * Drives an Image's fill from a value clamped to 0..1, so 1.7 stores 1 and -0.2 stores 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpSlider : MonoBehaviour
{

    public Image fillImage;

    private float fillAmount;

    public float value
    {
        get { return  fillAmount; }
        set
        {
            fillAmount = value <= 0 ? 0 : (value > 1 ? 1 : value);
            fillImage.fillAmount = fillAmount;
        }
    }

}
