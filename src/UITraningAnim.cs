/*
 * Shows one tutorial animation picked by state: PlayAnim stores the state and opens the window,
 * OnOpen shows that state's Animator and localized title, and OnClose hides all animators.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;

public class UITraningAnim : WindowBase
{
    public Button okButton;
    public TraningAnimation[] Animators_list;
    public Text TitleText;
    public static UITraningAnim instance;

    private TraningAnimationEnum _currentState;

    /// <summary>
    /// Returns the Animator of the first entry whose State matches the current state.
    /// </summary>
    private Animator currentAnimator
    {
        get
        {
            foreach(var entry in Animators_list)
            {
                if(entry.State.Equals(_currentState))
                {
                    return entry.Animation;
                }
            }
            return null;
        }
    }

	protected override void Awake()
	{
		instance = this;
		base.Awake();
	}

	public override void OnClose()
	{
        foreach(var entry in Animators_list)
        {
            entry.Animation.gameObject.SetActive(false);
        }

		// This undoes the AddListener in OnOpen so that Close handlers don't pile up across
		// reopenings.
		okButton.onClick.RemoveAllListeners();
		
		base.OnClose();
	}
	
	public override void OnOpen()
	{
		okButton.onClick.AddListener(() =>
		                             {
			this.Close();
		});

        var anim = currentAnimator;
        anim.gameObject.SetActive(true);
        // A duration of 0 jumps straight to the animator state named after the enum value.
        anim.CrossFade(_currentState.ToString(), 0);
        
		TitleText.text = Language.Get(_currentState.ToString());
		
		base.OnOpen();		
	}

    public void PlayAnim(TraningAnimationEnum state)
    {
        // The state is set before Open because OnOpen reads it.
        _currentState = state;
        Open();
    }
}
