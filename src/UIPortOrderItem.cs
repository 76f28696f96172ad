/*
 * Port order slot with three visual states driven by two tweeners: pending, complete (check mark
 * played forward) and done (top faded in, contents hidden). Set picks the state, and `done`
 * persists across Set calls, so a slot that ran Done stays done on later unopened Set calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPortOrderItem : GUIItem {

    [SerializeField] Button button;
    [SerializeField] Text label;
    [SerializeField] Image icon;
    [SerializeField] Image box;
    [SerializeField] Image top;
    [SerializeField] Image list;
    [SerializeField] TweenAlpha topAlphaTweener;
    [SerializeField] TweenScale checkMarkScaleTweener;
    Action<int, UIPortOrderItem> onClick;
    public bool done;

    void Awake() {
        // The button forwards to whichever callback the latest Set stored, so the one listener
        // added in Awake serves every rebinding.
        button.onClick.AddListener(() => {
            if(onClick != null) {
                onClick(index, this);
            }
        });

        checkMarkScaleTweener.duration = .2f;
        checkMarkScaleTweener.method = UITweener.Method.BounceIn;
        topAlphaTweener.duration = .2f;

    }

    public void Set(bool active, bool opened = false, bool highlighted = false, Sprite icon = null, int amount = 1, Action<int, UIPortOrderItem> onClick = null) {
        // Inactive slots are hidden and keep their previous callback and icon.
        if(!active) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        label.text = amount.ToString();


        if(opened) {
            Complete();
        }
        else {
            if(done) {
                Done();
                // Returning here also skips the icon and callback updates below.
                return;
            }
            done = false;
            label.enabled = true;
            list.enabled = true;
            this.icon.enabled = true;
            topAlphaTweener.PlayReverse();
            checkMarkScaleTweener.PlayReverse();
        }

        this.icon.sprite = icon;
        this.onClick = onClick;
    }

    public void Complete() {
        label.enabled = true;
        list.enabled = true;
        icon.enabled = true;
        topAlphaTweener.PlayReverse();
        checkMarkScaleTweener.PlayForward();
    }

    public void Done() {
        done = true;
        topAlphaTweener.PlayForward();
        checkMarkScaleTweener.PlayReverse();
        label.enabled = false;
        list.enabled = false;
        icon.enabled = false;
    }

    public void Highlight() {

    }
}
