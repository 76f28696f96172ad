/*
 * Every `timer` seconds, steps an image through `Colors`, wrapping back to the start, and
 * separately replays an Animation at random intervals. Both countdowns run in Update each frame,
 * so the first color applied is `Colors[1]` when the array has more than one entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChanger : MonoBehaviour
{
    public Color[] Colors;
    public int timer;

    float colorTimer;
    public Image image;
    public Animation animation;

    int colorIndex;

    float animationTimer;

    void Update()
    {
        // colorTimer starts at 0, so the first color change happens on the first frame.
        colorTimer -= Time.deltaTime;
        if (colorTimer < 0)
        {
            colorTimer = timer;
            colorIndex++;
            if (colorIndex >= Colors.Length)
                colorIndex = 0;

            image.color = Colors[colorIndex];
        }

        animationTimer -= Time.deltaTime;
        if (animationTimer < 0)
        {
            // The integer overload of Range excludes its upper bound, giving a wait of 5 to 29
            // seconds.
            animationTimer = Random.Range(5,30);
            animation.Play();
        }
    }
}
