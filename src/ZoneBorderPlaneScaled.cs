/*
 * Insets the box by Spacing on x and z, then fits this RectTransform over it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneBorderPlaneScaled : ZoneBorderPlane
{
    public Image Img;

    public float Spacing;

    public override void SetSize(Vector3 _min, Vector3 _max)
    {
        _min += new Vector3(Spacing, 0, Spacing);
        _max -= new Vector3(Spacing, 0, Spacing);

        RectTransform trans = (RectTransform)this.transform;

        trans.position = _min;
        Vector3 sizeMinMax = _max - _min;
        // Divides by scale, so x and z extents of 8 and 4 at scale 0.5 give a size of 16 by 8.
        trans.sizeDelta = new Vector2(sizeMinMax.x / trans.localScale.x, sizeMinMax.z / trans.localScale.y);
    }
}
