/*
 * Shows one required item as owned/required counts, coloured good or bad, and pops in a check mark
 * when the player owns enough.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOrderTaskItem : ClickableItemPrefab {

    [SerializeField] TweenScale checkMarkScaleTweener;

    void Awake() {
        checkMarkScaleTweener.duration = .4f;
        checkMarkScaleTweener.method = UITweener.Method.Linear;
    }

    public void Set(int index, int id, int availableAmount, int requiredAmount, Sprite icon) {
        bool isDone = availableAmount >= requiredAmount;

        myId = id;
        image.sprite = icon;
        countText.text = $"{availableAmount}/{requiredAmount}";
        countText.color = isDone ? GoodColor : BadColor;
        checkMarkScaleTweener.gameObject.SetActive(isDone);
        if(isDone) {
            // Stagger: index 0 starts after 0.15 s and index 2 after 0.35 s, so check marks appear
            // one by one.
            checkMarkScaleTweener.delay = .15f + index * .1f;
            checkMarkScaleTweener.ResetToBeginning();
            checkMarkScaleTweener.PlayForward();
        }
        showHint = true;
    }

}
