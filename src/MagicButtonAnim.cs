/*
 * Drives the look of a shop button. SetSprite uses sprites[0] when IsCurrent is true and
 * sprites[1] otherwise, and shows the star images only in the current state. PlayAnim plays one of
 * two named clips on the attached Animation. While the component is enabled, it listens to the GUI
 * manager's window-closed event and restarts the "magic" clip whenever a ShopWindow closes.
 * OnDisable removes the handler, so a disabled button gets no calls.
 */
using Facebook;
using Facebook.Unity;
using Mimenia.SDK.Analytic;
using Mimenia.SDK.BalanceControl;
using Mimenia.SDK.Connections;
using Mimenia.SDK.Data;
using Mimenia.SDK.DependenceInjection;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Localization;
using static Mimenia.SDK.Player;
using Mimenia.SDK.SocialPlatforms;
using Mimenia.SDK.Tools;
using Mimenia.SDK.UnityPurchasing;
using Mimenia.SDK.UnityPurchasing.Data;
using GameScripts.GUI.CloudsGallery;
using GameScripts.Tools.NativeGalery;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MagicButtonAnim : MonoBehaviour
{
    public Animation magicAnimation;
    public Image ShopImage;
    public Sprite[] sprites = new Sprite[2];
    public Image[] stars = new Image[4];
    public void SetSprite(bool IsCurrent)
    {
        // Both states need their sprite.
        if (sprites.Length < 2) return;
        ShopImage.sprite = IsCurrent ? sprites[0] : sprites[1];
        foreach (var star in stars)
        {
            star.enabled = IsCurrent;
        }
    }

    private void OnEnable()
    {
        GUIManager.OnWindowClosed += WindowClosed;
    }

    private void OnDisable()
    {
        GUIManager.OnWindowClosed -= WindowClosed;
    }

    private void WindowClosed(WindowBase wnd)
    {
        if (wnd is ShopWindow)
        {
            PlayAnim(true);
        }
    }

    public void PlayAnim(bool play)
    {
        // Passing false plays the clip named "stop", so the Animation needs clips with both names.
        magicAnimation.Play(play ? "magic" : "stop");
    }
}
