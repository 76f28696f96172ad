/*
 * Coin-style button bubble that overlays a shine while a festival multiplier is active, following
 * festival start and end events for as long as the bubble is enabled.
 */
using UnityEngine;

public class CoinsBubble : BubbleButton
{
    [SerializeField] Animator animator;

    /// <summary>
    /// The shine is created lazily on the first ShowShine and only toggled active afterwards, so
    /// each bubble keeps one copy.
    /// </summary>
    private Transform _shine;

    void HideShine()
    {
        if (_shine != null)
        {
            _shine.gameObject.SetActive(false);
        }
    }

    public void ShowShine()
    {
        if (_shine == null)
        {
            // Cloned from the shared shine prefab that Bubbles exposes, then pinned at the
            // bubble's origin with unit local scale.
            _shine = Instantiate(Bubbles.GetShine());
            _shine.SetParent(transform);
            _shine.localPosition = Vector3.zero;
            _shine.localScale = Vector3.one;
            _shine.rotation = new Quaternion(0,0,0,0);
        }
        else
        {
            _shine.gameObject.SetActive(true);
        }
    }

    void OnEnable()
    {
        CBQuestManager.OnFestivalStart += CBQuestManager_OnFestivalStart;
        CBQuestManager.OnFestivalEnd += CBQuestManager_OnFestivalEnd;

        // A multiplier above 1 when the bubble is enabled means a festival began before it
        // subscribed, so the shine is shown at once.
        if (CBQuestManager.currentFestivalMultiplier > 1.0f)
        {
            ShowShine();
        }
    }

    void CBQuestManager_OnFestivalEnd()
    {
        HideShine();
    }

    void CBQuestManager_OnFestivalStart()
    {
        ShowShine();
    }

    void OnDisable()
    {
        CBQuestManager.OnFestivalStart -= CBQuestManager_OnFestivalStart;
        CBQuestManager.OnFestivalEnd -= CBQuestManager_OnFestivalEnd;
    }
}
