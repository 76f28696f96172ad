/*
 * A window listing the player's achievements, openable only once the player's level reaches the
 * achievements' appear level. Opening starts a coroutine that sorts a copy of the manager's list,
 * fills pooled AchievementLine rows one per step and totals earned medals into a done/total label;
 * only when it ends is the scroll listener attached, which hides rows scrolled out of range. Each
 * row gets ShowAll as its callback, so claiming a reward rebuilds the whole list. Closing hides
 * every row, resets the pool position and detaches the scroll listener.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Utils;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using System;

public class UIAchievementInterface : WindowBase {
    /// <summary>
    /// Rows filled by the last load, used for scroll culling and for hiding on close.
    /// </summary>
    private List<AchievementLine> allAchievments = new List<AchievementLine>();

    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Text doneCount;
    [SerializeField]
    private GUIList achievementsPool;
    [SerializeField]
    private ScrollRect scroller;
    private static UIAchievementInterface instance;
    /// <summary>
    /// Current and target vertical positions used by UpdateScroll.
    /// </summary>
    private float currentX;
    private float newval;

    private List<Achievement> achievmentsList
    {
        get
        {
            return AchievementManager.Instance.Achivements;
        }
    }

    private void ShowAll()
    {
        isLoading = true;
        // Culling is detached for the load and reattached by LoadAll.
        scroller.onValueChanged.RemoveAllListeners();
        allAchievments.Clear();
        // Stops a load still running, e.g. when a claim calls ShowAll mid-load.
        StopAllCoroutines();
        StartCoroutine(LoadItemCoroutine());
    }

    private System.Collections.IEnumerator LoadItemCoroutine()
    {
        // A copy, so sorting leaves the manager's list order untouched.
        List<Achievement> tempList = new List<Achievement>(achievmentsList);
        tempList.Sort(Achievement.compare);
        doneCount.text = string.Empty;

        int done = 0;
        int total = 0;
        for (int i = 0; i < tempList.Count; i++)
        {
            AchievementLine achieve = achievementsPool.getElement(i) as AchievementLine;
            allAchievments.Add(achieve);
            achieve.Init(tempList[i], ShowAll);
            
            // E.g. one achievement at level 1 of 3 and one completed with 3 levels give "4/6".
            done += tempList[i].RewardDone ? tempList[i].levels.Count : tempList[i].level;
            total += tempList[i].levels.Count;

            // Spreads the rows over AnimationTime: with 10 achievements and AnimationTime 1, each
            // row waits 0.1 s.
            yield return new WaitForSeconds(AnimationTime / achievmentsList.Count);
        }
        doneCount.text = done + "/" + total;
        StopAllCoroutines();
        LoadAll();
    }

    private void LoadAll()
    {
        scroller.onValueChanged.AddListener(CheckPosition);

        isLoading = false;
    }

    private void CheckPosition(Vector2 scrollPos)
    {
        foreach (AchievementLine l in allAchievments)
        {
            l.HideObj();
        }
    }

    /// <summary>
    /// Returns indices of achievements that are done, unclaimed and have levels left, and writes a
    /// done label whose total counts three per achievement.
    /// </summary>
    private List<int> FirstDone()
    {
        int done = 0;
        List<int> result = new List<int>();
        foreach (Achievement a in achievmentsList)
        {
            done += a.level;
            if (a.done && !a.RewardDone && a.level < a.levels.Count)
                result.Add(achievmentsList.IndexOf(a));
        }            

        doneCount.text = done + "/" + (achievmentsList.Count * 3);
        return result;
    }

    private IEnumerator UpdateScroll(RectTransform rect)
    {
        // Step per 0.05 s tick grows with distance; e.g. distance 500 moves 83 per tick and takes
        // 7 ticks, possibly overshooting newval by under one step.
        float duration = AnimationDurationByCount(Mathf.Abs(currentX - newval));
        Debug.Log(duration);
        while (currentX < newval)
        {
            currentX += duration;
            rect.localPosition = new Vector3(0, currentX, 0);
            if (currentX >= newval)
                StopAllCoroutines();
            yield return new WaitForSeconds(0.05f);
        }
    }

    private float AnimationDurationByCount(float countToUpdate)
    {
        if (countToUpdate < 200)
            return 42f;
        else if (countToUpdate < 800)
            return 83f;
        else
            return 124f;
    }

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }
        
    public override void OnOpen()
    {
        instance.gameObject.SetActive(true);       
        instance.ShowAll();
        closeButton.onClick.AddListener(CloseWindow);
    }

    public override void OnClose()
    {
        foreach(AchievementLine a in allAchievments)
        {
            a.Active = false;
        }
        
        RectTransform rect = achievementsPool.GetComponent<RectTransform>();
        // Moves the pool back to a fixed local y of 165 for the next opening.
        rect.localPosition = new Vector3(0, 165, 0);
        scroller.onValueChanged.RemoveAllListeners();        
    }

    private void CloseWindow()
    {
        Close();
    }

    protected override bool TryOpen()
    {
        // Otherwise shows a floating text with the required level and refuses to open.
        if (Player.Current.level >= Player.Current.Achievements.appearLevel)
        {
            return true;
        }
        else
        {
            SoaringText.instance.Init(Player.Current.Achievements.appearLevel);
            return false;
        }
    }
}
