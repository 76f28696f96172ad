using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps the image through Colors every timer seconds and plays the animation at random 5–29 s
/// gaps.
/// </summary>
public class ColorChanger : MonoBehaviour
{
    public Color[] Colors;
    public int timer;

    float tm;
    public Image image;
    public Animation animation;

    int cno;

    float tm2;

    void Update()
    {
        // tm starts at 0, so the first color change happens on the first frame.
        tm -= Time.deltaTime;
        if (tm < 0)
        {
            tm = timer;
            cno++;
            // Wraps back to the first color; an empty Colors array would throw here.
            if (cno >= Colors.Length)
                cno = 0;

            image.color = Colors[cno];
        }

        tm2 -= Time.deltaTime;
        if (tm2 < 0)
        {
            // The int overload excludes the top value, so the gap is 5 to 29 whole seconds.
            tm2 = Random.Range(5,30);
            animation.Play();
        }
    }
}
