/*
 * Fills one row of an achievement list from an Achievement: localized title and description, a
 * reward preview, a progress bar or claim button, and medal icons. Init reads the achievement's
 * level, progress and RewardDone state and picks one of three layouts. TakeRewards claims the
 * reward through the achievement, runs Init again on the same data, then calls the callback passed
 * to Init so the owner can refresh. The claim button's listener is attached in OnEnable and
 * removed in OnDisable, and HideObj shows the row's panel only while its world y is strictly
 * between -4 and 4.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Utils;
using Mimenia.SDK.Advertising;
using Mimenia.SDK;
using System;
using Mimenia.SDK.Items;

public class AchievementLine : GUIItem {
    [SerializeField]
    private GameObject ActivePanel;

    [SerializeField]
    private Text achievementTitle;
    [SerializeField]
    private Image achievementIcon;
    [SerializeField]
    private Sprite achievementIconDefault;
    [SerializeField]
    private Text achievementDescription;
    [SerializeField]
    private Button takeRewardButton;
    [SerializeField]
    private ExpSlider progressSlider;
    [SerializeField]
    private ItemPrefab rewardItem;
    [SerializeField]
    private Text scoreCount;
    [SerializeField]
    private Image[] medals = new Image[3];
    [SerializeField]
    private Sprite[] medalsSprite = new Sprite[4];

    /// <summary>
    /// World position, stored at Init and at every HideObj call.
    /// </summary>
    public Vector3 myPos;

    /// <summary>
    /// Reads and sets ActivePanel's own active flag (activeSelf), not whether it is visible in the
    /// hierarchy.
    /// </summary>
    public bool Active
    {
        get
        {
            return ActivePanel.activeSelf;
        }
        set
        {
            ActivePanel.SetActive(value);
        }
    }

    private Achievement myAchieve;
    /// <summary>
    /// Owner's callback, run after a reward is claimed.
    /// </summary>
    private Action checkDone;

    /// <summary>
    /// Must run before TakeRewards, which reuses the achievement and callback stored here.
    /// </summary>
    public void Init(Achievement achieve, Action checkDone)
    {
        myPos = transform.position;
        this.checkDone = checkDone;
        myAchieve = achieve;
        

        achievementTitle.text = achieve.name.Localize();

        // The localized description is used as a format string with maxProgress as {0}; if
        // formatting throws, the raw localized text is shown instead.
        try
        {
            achievementDescription.text = string.Format(Language.Get(achieve.name + "_info"), achieve.maxProgress);
        }
        catch
        {
            achievementDescription.text = Language.Get(achieve.name + "_info");
        }

        int level = achieve.level;
        float progress = achieve.progress;
        float maxProgress = achieve.maxProgress;
        
        // Fully completed: no reward, a full bar labelled "Max", and no claim button.
        if (achieve.RewardDone)
        {
            rewardItem.gameObject.SetActive(false);
            progressSlider.transform.parent.gameObject.SetActive(true);
            scoreCount.text = "Max";
            progressSlider.value = 1;
            takeRewardButton.gameObject.SetActive(false);
        }
        else
        {
            // Reward of the current level; levels is indexed by level, so level must be below
            // levels.Count on this branch.
            Item rewardData = myAchieve.levels[achieve.level].reward;
            rewardItem.gameObject.SetActive(true);
            rewardItem.Init(rewardData.id, rewardData.Count.ToString());
            // Puts the reward icon over the medal of the current level, at a fixed local y of
            // 19.5.
            rewardItem.transform.localPosition = new Vector3(medals[level].transform.localPosition.x, 19.5f);


            // Target reached: the bar is swapped for the claim button.
            if (progress >= maxProgress)
            {
                progressSlider.transform.parent.gameObject.SetActive(false);
                takeRewardButton.gameObject.SetActive(true);
            }
            else
            {
                progressSlider.transform.parent.gameObject.SetActive(true);
                // E.g. progress 3 of maxProgress 10 shows "3/10" and a bar at 0.3; Clamp01 keeps
                // the ratio inside 0 to 1.
                scoreCount.text = (progress) + "/" + maxProgress;
                progressSlider.value = Mathf.Clamp01(progress / maxProgress);
                takeRewardButton.gameObject.SetActive(false);
            }
        }
        // Every medal is first reset to the fourth sprite, then the earned ones are overwritten.
        foreach (var medal in medals)
        {
            medal.sprite = medalsSprite[3];
        }

        // Earned medals are all levels when RewardDone, otherwise the first `level` ones, medal i
        // getting medalsSprite[i]; e.g. level 2 colours medals 0 and 1 and leaves medal 2 on
        // medalsSprite[3].
        for (int i = 0; i < (achieve.RewardDone ? achieve.levels.Count : achieve.level); i++)
        {
            medals[i].sprite = medalsSprite[i];
        }
    }

    private void TakeRewards()
    {
        myAchieve.GetReward();
        // Redraws this row from the updated achievement before the owner's callback runs.
        Init(myAchieve, checkDone);
        checkDone();
    }

    public void HideObj()
    {
        myPos = transform.position;
        // Non-short-circuit & on two bools; the result is the same as with &&.
        Active = (transform.position.y > -4 & transform.position.y < 4);
    }

    void OnEnable()
    {
        takeRewardButton.onClick.AddListener(TakeRewards);
    }

    void OnDisable()
    {
        // Removes every listener on the button, not only TakeRewards, so each enable adds exactly
        // one.
        takeRewardButton.onClick.RemoveAllListeners();
    }
}
