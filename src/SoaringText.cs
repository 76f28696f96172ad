/*
 * Pops up a floating text, either a required-level message or any given string. It animates the
 * text away and then hides it. Init shows the text and arms the animation two ways: the camera's
 * next pre-click and a coroutine that waits delay seconds. AnimStart plays the color and scale
 * tweens and hides the text when the scale tween finishes. Opening any window hides it at once,
 * and Hide raises hideMessage for listeners.
 */
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class SoaringText : MonoBehaviour
{
	[SerializeField]
	private Text text;
    [SerializeField]
    private TweenColor colorTweener;
    [SerializeField]
    private TweenScale scaleTweener;
	/// <summary>
	/// Seconds WaitStart waits before animating if no click comes first.
	/// </summary>
	public float delay = 0;

	/// <summary>
	/// Init(string) never sets this, so it reuses the duration from the last Init(int) call, or 1.
	/// </summary>
	private float duration = 1f;

	const string needLevelKey = "Level_needed";
	/// <summary>
	/// Awake assigns this; other code, such as the main interface's friends button, calls Init
	/// through it.
	/// </summary>
	public static SoaringText instance;

	int prevLvl = 0;

    public delegate void HideMessage();

    public event HideMessage hideMessage;

	public void Init(int level, float duration = 1f)
	{
        // A call made while the text is visible is ignored, not queued; use UpdateText to change
        // the visible text.
        if (!text.gameObject.activeSelf)
        {
            // Removing the handler before adding it keeps a single AnimStart subscription across
            // repeated calls.
            GameCamera.instance.preClick -= AnimStart;
            GameCamera.instance.preClick += AnimStart;
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            // The localized string is used as a format, with the level filling placeholder {0}.
            text.text = string.Format(Language.Get(needLevelKey), level);
            this.duration = duration;
            // WaitStart is the only coroutine here; StopCoroutine with a new enumerator would not stop
            // a running one.
            StopAllCoroutines();
            StartCoroutine(WaitStart());
        }
	}

    public void Init(string pText)
    {
        if (!text.gameObject.activeSelf)
        {
            GameCamera.instance.preClick -= AnimStart;
            GameCamera.instance.preClick += AnimStart;
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            text.text = pText;
            StopAllCoroutines();
            StartCoroutine(WaitStart());
        }
	}

    /// <summary>
    /// Changes only the text and leaves the running animation as it is.
    /// </summary>
    public void UpdateText(string pText)
    {
        text.text = pText;
    }

    public bool IsActive()
    {
        return text.gameObject.activeSelf;
    }

    public void Hide()
    {
        if (hideMessage != null){
            hideMessage();
        }
        text.gameObject.SetActive(false);
        scaleTweener.enabled = false;
        colorTweener.enabled = false;
        StopAllCoroutines();
    }

    void OnEnable()
    {
        GUIManager.OnWindowOpened += GuiManagerOnOnWindowOpened;
    }

    void OnDisable()
    {
        GUIManager.OnWindowOpened -= GuiManagerOnOnWindowOpened;
    }

    /// <summary>
    /// Any window that opens while this component is enabled hides the text.
    /// </summary>
    private void GuiManagerOnOnWindowOpened(WindowBase windowBase)
    {
        Hide();
    }

    void Awake()
    {
        instance = this;
    }

    void AnimStart()
    {
        // Assigning the list replaces any earlier finish callbacks, so Hide is the only one.
        scaleTweener.onFinished = new System.Collections.Generic.List<EventDelegate> { new EventDelegate(Hide) };
        colorTweener.duration = duration;
        scaleTweener.duration = duration;
        // Both tweens are reset before playing so that each showing starts from the tweens' start
        // values.
        scaleTweener.ResetToBeginning();
        colorTweener.ResetToBeginning();
        colorTweener.PlayForward();
        scaleTweener.PlayForward();
        // Unsubscribing here stops a later click from restarting this showing through preClick.
        GameCamera.instance.preClick -= AnimStart;
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(delay);
        AnimStart();
    }
}
