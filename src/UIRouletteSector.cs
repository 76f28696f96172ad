/*
 * Records in the shared static LastCollided the sector whose 2D collision ended most recently. It
 * colorizes the previous sector white and itself green.
 */
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UIRouletteSector : MonoBehaviour
{
    public static UIRouletteSector LastCollided;
    public Image icon;
    public Text text;
    public Item myItem;

    private void OnCollisionExit2D(Collision2D pCollision)
    {
        if (LastCollided != null)
        {
            LastCollided.Colorize(Color.white);
        }

        LastCollided = this;
        Colorize(Color.green);
    }

    private void Colorize(Color pColor)
    {
    }
}
