/*
 * Shows a countdown window for a timed task, with a progress slider and a button that pays gems to
 * finish at once. Init stores the times, the action and the title, then opens the window. OnOpen
 * binds the button and starts the timer coroutine, which closes the window when the end time
 * passes. OnClose unbinds the button and resets state for the next Init.
 */
using System;
using System.Collections;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
public class UITimer : WindowBase
{
    private long _endTime = -1;
    private long _startTime = -1;
    public Text ReturnText;

    public Button SpeedUpButton;
    public Text SpeedUpPriceText;
    public Text TitleText;

    public MainSlider Slider;
    private Action _action;
    private GameObject myObj;


    private void Click()
    {
        var action = _action;
        // The gem price is recomputed from _endTime at click time, matching the last shown price
        // only to within a second.
        Payment.Pay
            (new Item(Mimenia.SDK.Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(_endTime)),
            StatisticTag.SpendGems_SpeedUp,
            () =>
                    {
                        action.Execute();
                    },null, myObj);
        // Closes at once without waiting for payment; Close runs OnClose, which clears _action, so
        // the success callback runs the action kept above.
        Close();
    }

    public override void OnOpen()
    {
        SpeedUpButton.onClick.AddListener(Click);
        StartCoroutine(Timer());
        base.OnOpen();
    }

    public override void OnClose()
    {
        SpeedUpButton.onClick.RemoveAllListeners();
        _endTime = -1;
        _action = null;
        base.OnClose();
    }



    public void Init(long endTime, long startTime, Action action, string titleTag, GameObject pObj)
    {
        myObj = pObj;
        _endTime = endTime;
        _startTime = startTime;
        _action = action;
        // An empty tag leaves the title blank instead of localising it.
        TitleText.text = titleTag.Equals(string.Empty) ? string.Empty : titleTag.Localize();
        Open();
    }

    private IEnumerator Timer()
    {
        // Refreshes once a second while time remains. The slider shows the elapsed fraction: with
        // start 100, end 160 and now 130, it reads 1 - 30/60 = 0.5.
        while (_endTime - Clocks.time > 0)
        {
            var returnTime = (int)(_endTime - Clocks.time);
            SpeedUpPriceText.text = GamePricing.SpeedUpPrice(_endTime).ToString();
            ReturnText.text = Clocks.SecToTime(returnTime);

            Slider.value = 1f - (_endTime - Clocks.time) / (float) (_endTime - _startTime);
            yield return new WaitForSeconds(1f);
        }
        Close();
    }
}
