/*
 * Completes when the current player's level reaches Level. Begin first checks directly through
 * OnLvlUp. If that does not complete the step, it waits on one signal, chosen in this priority:
 * the level-up window closing when WaitForWindow is set, the end of an experience slider animation
 * when WaitForAnimation is set, otherwise Player.OnLevelUp. End repeats the same branching to
 * unsubscribe, so the flags must keep their values between Begin and End.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

public class TutorialConditionOnLevel : TutorialCondition
{
    public const string Name = "Conditions/OnLevel";

    public bool WaitForWindow;
    public int Level = 1;
    public bool WaitForAnimation = true;

    protected override void Begin()
    {
        OnLvlUp(Player.Current);

        // The direct check may already have completed the step, in which case no handler is
        // attached.
        if(IsComplete)
        {
            return;
        }

        if(WaitForWindow)
        {
            GUIElement<WindowBase>.OnClosed += WindowBase_OnClosed;
        }
        else if(WaitForAnimation)
        {
            UIItemCountSlider.OnAnimationEnd += AnimWait;
        }
        else
        {
            Player.OnLevelUp += OnLvlUp;
        }
    }

    void WindowBase_OnClosed(WindowBase window)
    {
        if(window is UILevelUpInterface && Player.Current.level >= Level)
        {
            Complete();
        }
    }


    protected override void End()
    {
        if(WaitForWindow)
        {
            GUIElement<WindowBase>.OnClosed -= WindowBase_OnClosed;
        }
        else if(WaitForAnimation)
        {
            UIItemCountSlider.OnAnimationEnd -= AnimWait;
        }
        else
        {
            Player.OnLevelUp -= OnLvlUp;
        }
    }

    void OnLvlUp(Player _player)
    {
        if(_player.IsCurrent() && _player.level >= Level)
        {
            // When WaitForWindow is set, even the direct check in Begin also requires the main
            // interface's LvlUpWindowCompleted flag.
            if(!WaitForWindow || UIMainInterface.MainInterface.LvlUpWindowCompleted)
            {
                Complete();
            }
        }
    }

    void AnimWait(Item _item)
    {
        // Only animations of the item whose id equals expId count, and only when the level has
        // already been reached.
        if(_item.id == ItemDatabase.instance.expId && Player.Current.level >= Level)
        {
            Complete();
        }
    }
}
